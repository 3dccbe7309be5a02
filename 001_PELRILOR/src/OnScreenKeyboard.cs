/*
 * A single shared instance keeps the parameters given to Show. The private KeyboardComplete later
 * passes the validity flag and text to the stored callback, then drops those parameters.
 */
using System;
using UnityEngine;

  public class OnScreenKeyboard
  {
    public delegate void OnKeyBoardResult(bool isValid, string text);

    public class KeyboardParams
    {
      public OnKeyBoardResult KeyboardResult { get; set; }

      public uint ControllerIndex { get; set; }
     
			public uint CharacterLimit { get; set; }
			
			public string DefaultText { get; set; }
      
			public string TitleText { get; set; }

      public string DescriptionText { get; set; }
    }

    private KeyboardParams keyboardParams;

    private OnScreenKeyboard() { }
    private static readonly OnScreenKeyboard instance = new OnScreenKeyboard();

    public static OnScreenKeyboard GetInstance()
    {
      return instance;
    }

    public void Show(KeyboardParams keyboardParameters)
    {
      this.keyboardParams = keyboardParameters;
    }
    
    private void KeyboardComplete(bool isValid, String text)
    {
      if (keyboardParams.KeyboardResult != null)
      {
        //call delegate with results
        keyboardParams.KeyboardResult(isValid, text);
        // Clearing happens only inside this branch, so parameters without a callback stay stored
        // until the next Show replaces them.
        keyboardParams = null;
      }
    }
  }
