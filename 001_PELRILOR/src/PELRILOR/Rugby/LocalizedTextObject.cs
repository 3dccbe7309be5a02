/*
 * Puts localized text and a style font on the UILabel of the same GameObject. The text is
 * Language.Get of a string ID, with each '%' filled in turn from a parameter list; the ID is the
 * label's own text captured at Start, or one given to SetLocalizedString. While enabled, the
 * object is registered with FontManager, whose UpdateLanguage resets its font and calls
 * RefreshText on a language change.
 */
namespace PELRILOR.Rugby {
	using UnityEngine;
	using System.Collections.Generic;
	
	/// <summary>
	/// Auto-localization based on the UILabel script.
	/// </summary>
	public class LocalizedTextObject : MonoBehaviour {		
		/// <summary>
		/// Substitute for characters the label's dynamic font cannot draw.
		/// </summary>
		public static char REPLACEMENT_CHARACTER = '_';
		
		public bool toUpperCase;
		public bool toLowerCase;
		public bool LocalizeOnStart = true;
		
		/// <summary>
		/// The style of the font.
		/// </summary>
		public FontManager.FontStyle fontStyle = FontManager.FontStyle.titleButton;
		
		/// <summary>
		/// Key passed to Language.Get on every refresh; null until Start captures it or
		/// SetLocalizedString sets it.
		/// </summary>
		private string stringID;
		
		private List<string> stringParams = new List<string>();
		
		private UILabel textLabel;

		/// <summary>
		/// Replaces only the first occurrence: ReplaceFirst("Score % to %", "%", "3") gives "Score
		/// 3 to %".
		/// </summary>
		static private string ReplaceFirst(string text, string search, string replace) {
			int pos = text.IndexOf(search);
			if (pos < 0) {
				return text;
			}
			return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
		}
		
		public void OnDisable() {
			// Unsubscribe from fontmanager language change update
			if (FontManager.DoesInstanceExist())
				FontManager.GetInstance().UnregisterTextObject(gameObject);
		}
		
		/// <summary>
		/// Subscribes to font manager language change updates while enabled.
		/// </summary>
		public void OnEnable() {
			if (FontManager.DoesInstanceExist())
				FontManager.GetInstance().RegisterTextObject(gameObject);
		}
		
		/// <summary>
		/// Applies the current font to the label.
		/// </summary>
		public void Awake() {
			// Without a manager textLabel stays null, and OnEnable has not registered this object,
			// so language switches will not refresh it.
			if (!FontManager.DoesInstanceExist()) {
				return;
			}
			UIFont font = FontManager.GetInstance().GetCurrentFont(fontStyle);
			
			textLabel = GetComponent<UILabel>();
			if (textLabel != null)
				textLabel.bitmapFont = font;
		}
		
		/// <summary>
		/// Only dynamic fonts are checked; each unsupported character is swapped everywhere at once
		/// because string.Replace replaces every occurrence, e.g. 'ñ' missing from the font turns
		/// "Año" into "A_o".
		/// </summary>
		public string ReplaceCharactersInString(string inputString) {
			string outputString = inputString;
			if (inputString == null || textLabel == null || textLabel.bitmapFont == null || !textLabel.bitmapFont.isDynamic)
				return outputString;
			
			CharacterInfo[] characterInfoArray = textLabel.bitmapFont.dynamicFont.characterInfo;
			for (int i = 0; i < outputString.Length; i++) {
				if (!UIFont.DoesFontContainCharacter(characterInfoArray,outputString[i]) || !IsValidCharacter(outputString[i])) {
					// Character not supported, replace with "_" character
					outputString = outputString.Replace(outputString[i],REPLACEMENT_CHARACTER);
				}
			}
			return outputString;
		}
		
		
		/// <summary>
		/// Accepts every character, so only the font's coverage decides what gets replaced.
		/// </summary>
		private bool IsValidCharacter(int ch) {
			return true;
		}

		
		public void Start() {
			if (LocalizeOnStart) {
				// textLabel is set only when Awake found a FontManager; without one, the authored
				// label text is not captured here.
				if (textLabel != null) {
					stringID = textLabel.text;
				}
				
				RefreshText();
			}
		}
		
		public static string GetLocalizedText(string stringID) {
			string text = Language.Get(stringID);
			return text;
		}

		public static string GetLocalizedText(string stringID, string userdata) {
			string text = Language.Get(stringID);
			text = ReplaceFirst(text, "%", userdata);
			return text;
		}
		
		/// <summary>
		/// Parameters fill the '%' marks from left to right, e.g. ["3", "7"] turns "Score % to %"
		/// into "Score 3 to 7"; extra parameters leave the text as it is, and too few leave '%' in
		/// place.
		/// </summary>
		public static string GetLocalizedText(string stringID, List<string> paramList) {
			string text = Language.Get(stringID);
			if (paramList != null)
				foreach (string item in paramList) {
					text = ReplaceFirst(text, "%", item);
				}
			return text;
		}
		
		public void SetLocalizedString(string stringID) {
			stringParams = new List<string>();
			this.stringID = stringID;
			RefreshText();
		}

		public void SetLocalizedString(string stringID, string stringParams) {
			this.stringParams = new List<string>();
			this.stringParams.Add(stringParams);
			this.stringID = stringID;
			RefreshText();
		}
		
		/// <summary>
		/// Keeps the caller's list itself, so later changes to that list show up at the next
		/// refresh.
		/// </summary>
		public void SetLocalizedString(string stringID, List<string> stringParams) {
			this.stringParams = stringParams;
			this.stringID = stringID;
			RefreshText();
		}
		
		public void RefreshText() {
			// Looks the label up again instead of using the field, so a refresh still works when
			// Awake returned early.
			UILabel textLabel = GetComponent<UILabel>();
			if (textLabel != null)
			{
				textLabel.text = GetLocalizedText(stringID,stringParams);
				
				// Upper case wins when both flags are set.
				if (toUpperCase) {
					textLabel.text = textLabel.text.ToUpper();
				}
				else if (toLowerCase) {
					textLabel.text = textLabel.text.ToLower();
				}
			}
		}
	}
}
