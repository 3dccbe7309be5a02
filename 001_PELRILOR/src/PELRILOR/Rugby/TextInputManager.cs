using UnityEngine;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby
{
	public class TextInputManager : MonoBehaviour 
	{
		public UIInput TextInput; //the prefab reference to the input component in the scene
		public string Text; //the resulting text
		public UILabel[] uiLabels;

		EventDelegate textChangedDelegate;
		int characterLimit;

		/// <summary>
		/// Showing hooks textChanged and sets the limit. Hiding unhooks it, runs the close handling
		/// on the current text, then clears the field.
		/// </summary>
		public void ShowTextInput(bool show, int controllerIndex, string titleText, string descriptionText, int charLimit, EventDelegate textChanged = null)
		{
			characterLimit = charLimit;

			TextInput.isSelected = show;
			gameObject.SetActive(show);

			if(show)
			{
				// Setup the delegate for when the text changed.
				textChangedDelegate = textChanged;
				if (textChangedDelegate != null) {
					TextInput.onChange.Add(textChangedDelegate);
				}
				//Set the characterlimit
				TextInput.characterLimit = charLimit;
			}
			else
			{
				// Remove the events.
				TextInput.onChange.Remove(textChangedDelegate);
				textChangedDelegate = null;

				// Clean up the process as if we decided to close the input
				OnKeyboardClosed(true, TextInput.value);

				// Clear out the text
				TextInput.value = string.Empty;
			}
		}

		public void ShowTextInputPositionTextfield(bool show, int controllerIndex, string titleText, string descriptionText, int charLimit, EventDelegate textChanged, Vector3 position)
		{
			ShowTextInput( show,  controllerIndex,  titleText, descriptionText,  charLimit,textChanged);
			TextInput.gameObject.transform.position = position;
		}

		public string GetText()
		{
			return TextInput.value;
		}

		void OnKeyboardClosed(bool isValid, string text)
		{
			if(isValid)
			{
				// Make sure the text is at max length
				if(text.Length > characterLimit)
				{
					text = text.Substring(0, characterLimit);
				}

				// Clean up the string
				int i = 0;
				while(i < text.Length)
				{
					if(IsValidCharacter(text[i]))
					{
						i++;
					}
					else
					{
						// i is not advanced, because the next character slides into this position.
						text = text.Remove(i, 1);
					}
				}

				// Clean the string
				text = text.Replace('"', ' ');
				text = text.Replace('\'', ' ');
				text = text.Replace(';', ' ');
				text = text.Replace(':', ' ');
				text = text.Replace('%', ' ');
				text = text.Replace('_', '-');
				text = text.Replace('^', ' ');
				text = text.Replace('!', ' ');

				// Make sure it isn't empty.
				if (string.IsNullOrEmpty(text))
					isValid = false;
				else
				{
					// Store the text.
					TextInput.value = text;

					// Set the team copy to the same name
					for (int x = 0 ; x < uiLabels.Length ; x++)
						uiLabels[x].text = text;
				}
				
			}

			// Fire off the event informing listeners of the completion
			GameEventManager.Instance.FireEvent<TextInputComplete>(new TextInputComplete { IsValid = isValid, ResultText = text });

		}

		bool IsValidCharacter(char c)
		{
			// Keep only Latin letters (including accented ones), digits and spaces
			int value = (int)c;
			// 65-122 covers 'A' to 'z', including the six symbols between them. 192-383 are
			// accented Latin letters, with 247 excluded. 48-57 are the digits and 32 the space, so
			// "Team 7" stays "Team 7".
			return ((value >= 65 && value <= 122) || (value >= 192 && value <= 383) || (value >= 48 && value <= 57) || value == 32) && value != 247;
		}
	}
}
