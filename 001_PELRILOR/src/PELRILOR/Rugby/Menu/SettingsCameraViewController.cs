
/*
 * Keeps a horizontal row of camera options in which exactly one box is checked and focused, like a
 * radio group. Horizontal d-pad input moves the choice with wrap-around and plays a toggle sound.
 * SetValue checks the bar whose Stat matches the setting, and SetActive later moves focus onto
 * that checked bar.
 */
using PELRILOR.Rugby.Audio;


using PELRILOR.Rugby.GameEvents;


using PELRILOR.Rugby.Menu;

using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
	public class SettingsCameraViewController : MonoBehaviour
	{	
		[SerializeField]	GameObject[]	buttons;
		
		private int buttonIndex			= 0;
		
		public void SetActive(bool active)
		{
			bool dirtyBit = true;
			for( int i = 0; i < buttons.Length; i++ )
			{
				// UpdateHighlight unchecks every other bar, so when several boxes start checked,
				// the first one found keeps the choice.
				if ( active && buttons[i].GetComponent<EditableBar>().BoxChecked )
				{
					buttonIndex = i;
					UpdateHighlight();
				}
				buttons[i].GetComponent<Button>().InFocus = (i == buttonIndex && active == dirtyBit);
				
			}
		}
		
		public void UpdateHighlight()
		{
			for( int i = 0; i < buttons.Length; i++ )
			{
				buttons[i].GetComponent<Button>().InFocus = ( i == buttonIndex );
				buttons[i].GetComponent<EditableBar>().BoxChecked = ( i == buttonIndex );
			}
		}
		
		public void OnDpad( InputData data )
		{
			if( Mathf.Abs( data.axis.y ) < Mathf.Abs( data.axis.x ) )
			{
				// Right input (x > 0) moves to the lower position and left input to the higher
				// one.
				if( data.axis.x > 0 )
				{
					--buttonIndex;
					if( buttonIndex < 0) buttonIndex = buttons.Length - 1;
					UpdateHighlight();
				}
				else if( data.axis.x < 0 )
				{
					++buttonIndex;
					if( buttonIndex >= buttons.Length ) buttonIndex = 0;
					UpdateHighlight();
				}
				GameEventManager.Instance.FireEvent<UISFXEvent>( new UISFXEvent{ SFXType = UiSfxManager.UIEventType.Toggle } );
			}
		}
		
		public bool GetValue( GameSettings.CameraSettings cameraSetting )
		{
			for( int i = 0; i < buttons.Length; ++i ) {
				if (buttons[i].GetComponent<EditableBar>().Stat == (int)cameraSetting){
					return buttons[i].GetComponent<EditableBar>().BoxChecked;						
				}
			}
			// False when no bar carries the requested Stat.
			return false;
		}
		
		public void SetValue( GameSettings.CameraSettings cameraSetting )
		{
			for( int i = 0; i < buttons.Length; ++i ) {
				if (buttons[i].GetComponent<EditableBar>().Stat == (int)cameraSetting){
					buttons[i].GetComponent<EditableBar>().BoxChecked = true;						
				}
				else {
					buttons[i].GetComponent<EditableBar>().BoxChecked = false;
				}
			}
		}
	}
}
