/*
 * Shows or hides one button callout: it is hidden when the key is empty or localizes to empty, and
 * otherwise the linked LocalizedTextObject displays it.
 */
namespace PELRILOR.Rugby.Menu
{
	using UnityEngine;

	public class ControlsScreenButtonCallout : MonoBehaviour 
	{
		public InputType ButtonType;	
		
		[SerializeField]
		private LocalizedTextObject textLabel;
		
		public void SetText(string text)
		{
			if (string.IsNullOrEmpty (text) || string.IsNullOrEmpty(LocalizedTextObject.GetLocalizedText(text)))
			{
				gameObject.SetActive(false);
			}
			else 
			{
				gameObject.SetActive(true);
				textLabel.SetLocalizedString(text);	
			}
		}
	}
}
