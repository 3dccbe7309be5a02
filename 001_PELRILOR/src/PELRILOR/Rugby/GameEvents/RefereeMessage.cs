/*
 * Event for a HUD referee message: side, title, body, title bar color, and a Timer used when
 * UseTimer is set.
 */
using UnityEngine;

namespace PELRILOR.Rugby.GameEvents
{
    public class RefereeMessage : Event
    {
        public Rugby.Menu.GameHudViewController.Side Side { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public bool UseTimer { get; set; }
        public float Timer { get; set; }
        public Color TitleBarColor { get; set; }
    }
}
