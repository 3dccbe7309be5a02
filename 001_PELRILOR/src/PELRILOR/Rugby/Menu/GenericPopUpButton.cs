/*
 * Supplies the pieces of the generic pop-up: a highlightable text button that runs a parameterless
 * callback, and a call-out that pairs a controller button icon with localized text and an input
 * callback. Plain data classes describe a pop-up's buttons, call-outs, title and close behaviour.
 * Both the button and the call-out report a size computed from their child widgets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GenericPopUpButton : MonoBehaviour
{
    public UILabel ButtonTextLabel;
    public UILabel ButtonTextLabelHighlight;

    public UISprite[] ButtonImages;
    public UIWidget[] ButtonRollOvers;

    public delegate void ButtonCallBack();
    public ButtonCallBack Callback;

    public GenericPopUpButton()
    {
        EnableHighlight(false);
    }

    public void SetText(string text)
    {
        // The plain label and the highlight label always carry the same text.
        ButtonTextLabel.text = text;
        ButtonTextLabelHighlight.text = text;
    }

    public void EnableHighlight(bool enabled)
    {
        if(ButtonRollOvers != null)
        {
            // Highlighting is shown by enabling or disabling every rollover widget; the button
            // images are left untouched.
            for(int i = 0; i < ButtonRollOvers.Length; i++)
            {
                ButtonRollOvers[i].enabled = enabled;
            }
        }
    }

    public void Start()
    {
        //do nothing
    }

    public void Invoke()
    {
        // Does nothing when no callback is set.
        if(Callback != null)
        {
            Callback();
        }
    }

    /// <summary>
    /// Width and height are each the largest found across all images and rollovers, taken
    /// independently: an image of 120x40 and a rollover of 130x36 give 130x40. Both arrays must be
    /// non-null here, unlike in EnableHighlight.
    /// </summary>
    public Vector2 GetSize()
    {
        float width = 0;
        float height = 0;

        for (int i = 0; i < ButtonImages.Length; i++)
        {
            if(ButtonImages[i].width > width)
            {
                width = ButtonImages[i].width;
            }

            if(ButtonImages[i].height > height)
            {
                height = ButtonImages[i].height;
            }
        }

        for(int i = 0; i < ButtonRollOvers.Length; i++)
        {
            if(ButtonRollOvers[i].width > width)
            {
                width = ButtonRollOvers[i].width;
            }
            
            if(ButtonRollOvers[i].height > height)
            {
                height = ButtonRollOvers[i].height;
            }
        }
        
        return new Vector2(width, height);
    }
}

namespace PELRILOR.Rugby.Menu
{
    public class GenericPopUpCallOut : MonoBehaviour
    {
        [SerializeField]
        private UISprite Image;

        [SerializeField]
        private UILabel Text;

        public Action<InputData> Callback;

        public void SetText(string text)
        {
            // The text is a key passed to the LocalizedTextObject on the label, not the displayed
            // string.
            Text.GetComponent<LocalizedTextObject>().SetLocalizedString(text);
        }

        public void SetButton (InputType buttonType)
        {
            // Only A, B, Y and X change the icon; any other input type leaves the current sprite
            // as it is.
            switch (buttonType)
            {
                case InputType.aButton:
                    Image.spriteName = "button0";
                    break;
                case InputType.bButton:
                    Image.spriteName = "button1";
                    break;
                case InputType.yButton:
                    Image.spriteName = "button2";
                    break;
                case InputType.xButton:
                    Image.spriteName = "button3";
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the size of the box enclosing both icon and text in local space, where each left
        /// edge is x position minus pivot times width. For example, an icon at x 0 with width 40
        /// and pivot 0.5 spans -20 to 20, and text at x 30 with width 100 and pivot 0 spans 30 to
        /// 130, so the width is 150. Height is found the same way on y.
        /// </summary>
        public Vector2 GetSize()
        {
            float imageLeft = Image.transform.localPosition.x - Image.pivotOffset.x * Image.width;
			float imageRight = imageLeft + Image.width;
            float textLeft = Text.transform.localPosition.x - Text.pivotOffset.x * Text.width;
            float textRight = textLeft + Text.width;

            float imageBottom = Image.transform.localPosition.y - Image.pivotOffset.y * Image.height;
			float imageTop = imageBottom + Image.height;
            float textBottom = Text.transform.localPosition.y - Text.pivotOffset.y * Text.height;
            float textTop = textBottom + Text.height;

            float left = (imageLeft < textLeft) ? imageLeft : textLeft;
            float right = (imageRight > textRight) ? imageRight : textRight;
            float width = right - left;

            float bottom = (imageBottom < textBottom) ? imageBottom : textBottom;
            float top = (imageTop > textTop) ? imageTop : textTop;
            float height = top - bottom;
            
            return new Vector2(width, height);
        }
    }

	/// <summary>
	/// Describes a pop-up button whose callback takes no arguments, matching
	/// GenericPopUpButton.ButtonCallBack.
	/// </summary>
	public class PopUpButtonData
	{
		public string ButtonText;
		public GenericPopUpButton.ButtonCallBack ButtonCallback;
	}

    /// <summary>
    /// Pairs a controller button with its label and the action run when it is pressed;
    /// CustomCupViewController builds two of these for its leave confirmation.
    /// </summary>
    public class CallOutButtonData
    {
        public InputType InputButton;
        public string ButtonText;
        public Action<InputData> ButtonCallback;
    }

	public class GenericPopUpMessageData
	{
		public GenericPopUpViewController.GenericPopUpMode mode;

        public List<CallOutButtonData> calloutDefinitions;
		public List<PopUpButtonData> buttonDefinitions;
		public GenericPopUpViewController.ButtonAlignment alignment; 

		public string title;

		public string rawTitle;
		public List<string> titleParams;
		public bool localize;

        public bool hasCloseWindowAction;
        public Action onClose;
	}
}
