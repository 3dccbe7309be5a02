/*
 * Defines the data for one half-time menu entry, which is a label, a callback taking input data
 * and a button kind. A button component carries the same callback and kind next to a localized
 * text object.
 */
using System;
using UnityEngine;

using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.Menu {
    public class HalfTimeMenuOptionData
    {
        public string Text;
        public System.Action<InputData> CallBack;

        public HalfTimeMenuButtonType Type;

        public enum HalfTimeMenuButtonType
        {
            RESUME, 
            SQUAD_MANAGEMENT,
            STATISTICS,
            SETTINGS,
            SELECT_SIDES,
            TUTORIAL,
            CONTROLS,
			RESTART_MATCH,
            QUIT
        }
    }

    public class HalfTimeMenuButton : MonoBehaviour 
    {	
        public LocalizedTextObject text;
        public System.Action<InputData> CallBack;

        public HalfTimeMenuOptionData.HalfTimeMenuButtonType Type;
    }
}
