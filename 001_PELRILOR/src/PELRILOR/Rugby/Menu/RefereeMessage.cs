/*
 * Holds one referee HUD message: screen side, title, body, display time and a colour choice, all
 * fixed at construction. The constructor maps the MessageColor value to one of the static
 * title-bar colours.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    public class RefereeMessage
    {
		public enum MessageColor
		{
			DEFAULT=0,
			ADVANTAGE,
			RED_CARD,
			YELLOW_CARD,
			SUBSTITUTION
		}
		/// <summary>
		/// Unity colours with components from 0 to 1; this constructor sets alpha to 1.
		/// </summary>
		public static readonly Color AdvantageTitleBarColor = new Color(0.9f, 0.69f, 0.05f);
		public static readonly Color DefaultTitleBarColor = new Color (0.89f, 0.109f, 0.474f);
		public static readonly Color RedCardTitleBarColor = new Color (1f, 0f, 0f);
		public static readonly Color YellowTitleBarColor = new Color (1f, 1f, 0f);
		public static readonly Color SubstitutionTitleBarColor = new Color (0.5f, 1f, 0f);
		/// <summary>
		/// Default display time when none is given.
		/// </summary>
		public const float NO_TIMER_VALUE = -1f;

        public GameHudViewController.Side Side { get; private set; }
        public string Title { get; private set; }
        public string Body { get; private set; }
        public float DisplayTime { get; private set; }
		public Color TitleBarColor { get; private set; }
		/// <summary>
		/// The enum value as passed, kept alongside the colour it maps to.
		/// </summary>
		public MessageColor MessageStumpColor { get; private set; }

        public RefereeMessage(GameHudViewController.Side side, string title, string body, float displayTime=NO_TIMER_VALUE, MessageColor messageColor=MessageColor.DEFAULT)
        {
            Side = side;
            Title = title;
            Body = body;
            DisplayTime = displayTime;
			MessageStumpColor = messageColor;
			// Every named MessageColor has a case here; any other cast value leaves TitleBarColor
			// as default(Color), with all components zero.
			switch (MessageStumpColor) {
			case MessageColor.DEFAULT:
				TitleBarColor = DefaultTitleBarColor;
				break;
			case MessageColor.ADVANTAGE:
				TitleBarColor = AdvantageTitleBarColor;
				break;
			case MessageColor.RED_CARD:
				TitleBarColor = RedCardTitleBarColor;
				break;
			case MessageColor.YELLOW_CARD:
				TitleBarColor = YellowTitleBarColor;
				break;
			case MessageColor.SUBSTITUTION:
				TitleBarColor = SubstitutionTitleBarColor;
				break;
			}
        }
    }
}
