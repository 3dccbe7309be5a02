
/*
 * Drives a vertical list of volume bars for commentary, sound effects and music from d-pad input.
 * Vertical input moves focus between the bars with wrap-around and plays a menu sound. Horizontal
 * input goes to the focused EditableBar, and that bar's category volume is then pushed to
 * AudioController. GetValue and SetValue find bars by their Stat number rather than by their
 * position in the array.
 */
using PELRILOR.Rugby.Audio;


using PELRILOR.Rugby.GameEvents;


using PELRILOR.Rugby.Menu;

using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
	public class SettingsAudioViewController : MonoBehaviour
	{	
        /// <summary>
        /// Values match the EditableBar.Stat numbers that GetValue and SetValue search for.
        /// </summary>
        public enum AudioSettings
        {
            COMMENTARY = 0,
            SFX = 1,
            MUSIC = 2
        }

		[SerializeField]	GameObject[]	buttons;
		
		/// <summary>
		/// Position in buttons of the focused bar; OnDpad keeps it within 0 to buttons.Length - 1.
		/// </summary>
		private int buttonIndex			= 0;
		
		public void SetActive(bool active)
		{
			// Only the bar at buttonIndex gets focus, and only when active is true; passing false
			// clears focus from every bar.
			bool dirtyBit = true;
			for( int i = 0; i < buttons.Length; i++ )
			{
				buttons[i].GetComponent<Button>().InFocus = (i == buttonIndex && active == dirtyBit);
			}
		}
		
		public void UpdateHighlight()
		{
			for( int i = 0; i < buttons.Length; i++ )
			{
				buttons[i].GetComponent<Button>().InFocus = (i == buttonIndex);
			}
		}
		
		public void OnDpad( InputData data )
		{
			if (Mathf.Abs(data.axis.y) > Mathf.Abs(data.axis.x))
			{
				if( data.axis.y > 0 )
				{
					--buttonIndex;
					if( buttonIndex < 0) buttonIndex = buttons.Length - 1;
					GameEventManager.Instance.FireEvent<UISFXEvent>( new UISFXEvent{ SFXType = UiSfxManager.UIEventType.MenuUp } );
					UpdateHighlight();
				}
				else if( data.axis.y < 0 )
				{
					++buttonIndex;
					if( buttonIndex >= buttons.Length ) buttonIndex = 0;
					GameEventManager.Instance.FireEvent<UISFXEvent>( new UISFXEvent{ SFXType = UiSfxManager.UIEventType.MenuDown } );
					UpdateHighlight();
				}
			}
			else {
				// Positions 0, 1 and 2 choose the commentary, effects and music categories, while
				// the value itself is read back through the Stat lookup in GetValue.
				buttons[buttonIndex].GetComponent<EditableBar>().OnDPAD( data );
				if (buttonIndex == 0)
				{
					AudioController.SetCategoryVolume(AudioCategories.USER_SPEECH.ToString(), GetValue(AudioSettings.COMMENTARY));
				}
				else if (buttonIndex == 1)
				{
					AudioController.SetCategoryVolume(AudioCategories.USER_SFX.ToString(), GetValue(AudioSettings.SFX));
				}
				else if (buttonIndex == 2)
				{
                    float value = GetValue(AudioSettings.MUSIC);
					AudioController.SetCategoryVolume(AudioCategories.USER_MUSIC.ToString(), value);

				    // Any positive music volume fires MusicStart on each adjustment, and exactly
				    // zero fires MusicStop; a negative value fires neither.
				    if (value > 0f)
				    {
                        GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MusicStart });
				    }
                    else if (value == 0f)
				    {
                        GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MusicStop });
				    }
					
				}
			}
		}
		
		public float GetValue( AudioSettings audioSettings )
		{
			for( int i = 0; i < buttons.Length; ++i ) {
				if (buttons[i].GetComponent<EditableBar>().Stat == (int)audioSettings){
					return buttons[i].GetComponent<EditableBar>().Percentage;						
				}
			}
			// Zero when no bar carries the requested Stat.
			return 0;
		}
		
		public void SetValue( AudioSettings audioSettings, float value )
		{
			for( int i = 0; i < buttons.Length; ++i ) {
				if (buttons[i].GetComponent<EditableBar>().Stat == (int)audioSettings){
					buttons[i].GetComponent<EditableBar>().Percentage = value;						
				}
			}
		}
	}
}
