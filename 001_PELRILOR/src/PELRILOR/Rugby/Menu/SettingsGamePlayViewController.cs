/*
 * Presents the gameplay option bars, each switching between two localized strings, and maps them
 * to on/off values. Start fills in each bar's strings. Vertical d-pad input moves focus with
 * wrap-around and a menu sound, and horizontal input is handed to the focused EditableBar.
 * GetValue and SetValue locate a bar by its Stat number and read or write its Index as ON or OFF.
 */
using System;
using System.Collections.Generic;


using PELRILOR.Rugby.Audio;


using PELRILOR.Rugby.GameEvents;


using PELRILOR.Rugby.Menu;

using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
	public class SettingsGamePlayViewController : MonoBehaviour
	{
        public enum GameplaySettings
        {
            KNOCK_ONS = 0,
            FORWARD_PASSING = 1,
            OFFSIDES = 2,
            FATIGUE = 3,
            INJURIES = 4,
            CLASSIC_CONTROLS = 5
        }
	
        /// <summary>
        /// Indexes into the string list given to each bar: 0 is its first string and 1 its second.
        /// </summary>
        private const int ON = 0;
        private const int OFF = 1;
        
		[SerializeField]	GameObject[] buttons;
		
		private int buttonIndex = 0;

		private void Start()
        {
            var valueStrings = new List<string>
            {
                LocalizedTextObject.GetLocalizedText("STR_ON"),
                LocalizedTextObject.GetLocalizedText("STR_OFF")
            };

            var controlValueStrings = new List<string>
            {
                LocalizedTextObject.GetLocalizedText("STR_SETTINGS_GAMEPLAY_DIRECTIONAL"),
                LocalizedTextObject.GetLocalizedText("STR_SETTINGS_GAMEPLAY_CLASSIC")
            };

            for( int i = 0; i < buttons.Length; i++ )
			{
				// The bar at array position 5 receives the two control-scheme strings instead of
				// on/off, so its index 0 shows the first of those; this goes by position, not by
				// Stat.
				if (i == 5)
				{
                    buttons[i].GetComponent<EditableBar>().SetStrings(controlValueStrings);
				}
				else{
                    buttons[i].GetComponent<EditableBar>().SetStrings(valueStrings);
				}
			}
		}
		
		public void SetActive(bool active)
		{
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
				buttons[i].GetComponent<Button>().InFocus = ( i == buttonIndex );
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
				buttons[buttonIndex].GetComponent<EditableBar>().OnDPAD( data );
			}
		}
		
		public bool GetValue( GameplaySettings gameplaySetting )
		{
			for( int i = 0; i < buttons.Length; ++i ) {
				if (buttons[i].GetComponent<EditableBar>().Stat == (int)gameplaySetting){
					// True only when the bar's Index is 0; any other index, or no bar with that
					// Stat, gives false.
					return buttons[i].GetComponent<EditableBar>().Index == ON;						
				}
			}
			return false;
		}
		
		public void SetValue( GameplaySettings gameplaySetting, bool enabled )
		{
			// Every bar with a matching Stat is written, not just the first.
			for( int i = 0; i < buttons.Length; ++i ) 
			{
				if (buttons[i].GetComponent<EditableBar>().Stat == (int)gameplaySetting)
				{
					if (enabled)
					{
						buttons[i].GetComponent<EditableBar>().Index = ON;
					}
					else
					{
						buttons[i].GetComponent<EditableBar>().Index = OFF;
					}
				}
			}
		}
	}
}
