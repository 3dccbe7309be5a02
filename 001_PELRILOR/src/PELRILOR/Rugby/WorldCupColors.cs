/*
 * Supplies fixed Unity colors for pools A to D and the quarter, semi, bronze and final rounds in
 * base, highlight and glow shades, plus one friendly match color; only the four base pool colors
 * can be looked up by letter.
 */
using UnityEngine;

namespace PELRILOR.Rugby {
	public class WorldCupColors {
		/// <summary>
		/// Channels are 0–255 values divided by 255f to fit Color's 0..1 float range (98/255f ≈
		/// 0.384); alpha stays at the default of 1.
		/// </summary>
		public static readonly Color PoolAColor			= new Color(  98/255f,  181/255f,  229/255f);
		public static readonly Color PoolBColor			= new Color( 196/255f,  214/255f,  0/255f  );
		public static readonly Color PoolCColor			= new Color( 227/255f,  28/255f,   121/255f);
		public static readonly Color PoolDColor			= new Color( 246/255f,  190/255f,  0/255f  );
		/// <summary>
		/// Quarter and semi share one grey, so the two rounds look the same.
		/// </summary>
		public static readonly Color PoolQuarterColor	= new Color( 141/255f,  144/255f,  146/255f);
		public static readonly Color PoolSemiColor		= new Color( 141/255f,  144/255f,  146/255f);
		public static readonly Color PoolBronzeColor	= new Color( 149/255f,  105/255f,  76/255f );
		public static readonly Color PoolFinalColor		= new Color( 132/255f,  118/255f,  77/255f );

		/// <summary>
		/// Same values as PoolAColor.
		/// </summary>
		public static readonly Color FriendlyMatchColor	 = new Color( 98/255f, 181/255f, 229/255f);
		public static readonly Color PoolAHighlightColor = new Color( 0/255f, 87/255f, 184/255f);
		public static readonly Color PoolBHighlightColor = new Color( 0/255f, 150/255f, 57/255f );
		public static readonly Color PoolCHighlightColor = new Color( 246/255f, 158/255f, 176/255f );
		public static readonly Color PoolDHighlightColor = new Color( 248/255f, 152/255f, 29/255f );
		/// <summary>
		/// Knockout highlights repeat their base colors exactly; only pools A to D get distinct
		/// highlights.
		/// </summary>
		public static readonly Color PoolQuarterHighlightColor	= new Color( 141/255f,  144/255f,  146/255f);
		public static readonly Color PoolSemiHighlightColor		= new Color( 141/255f,  144/255f,  146/255f);
		public static readonly Color PoolBronzeHighlightColor	= new Color( 149/255f,  105/255f,  76/255f );
		public static readonly Color PoolFinalHighlightColor		= new Color( 132/255f,  118/255f,  77/255f );

		public static readonly Color PoolAGlowColor = new Color( 1/255f, 51f/255f, 95f/255f );
		public static readonly Color PoolBGlowColor = new Color( 0/255f, 127/255f, 61/255f );
		public static readonly Color PoolCGlowColor = new Color( 172/255f, 20/255f, 90/255f );
		public static readonly Color PoolDGlowColor = new Color( 192/255f, 118/255f, 23/255f );
		/// <summary>
		/// Knockout glows darken their base colors, e.g. the quarter grey drops from 141 to 111 per
		/// channel.
		/// </summary>
		public static readonly Color PoolQuarterGlowColor	= new Color( 111/255f, 114/255f, 116/255f);
		public static readonly Color PoolSemiGlowColor		= new Color( 111/255f, 114/255f, 116/255f);
		public static readonly Color PoolBronzeGlowColor	= new Color( 111/255f, 78/255f, 57/255f );
		public static readonly Color PoolFinalGlowColor		= new Color( 104/255f, 93/255f, 61/255f );

		/// <summary>
		/// Only uppercase 'A' to 'D' match; lowercase letters and any other char fall back to
		/// Color.white.
		/// </summary>
		public static Color GetColorFromPoolLetter( char poolLetter ) {
			switch( poolLetter ) {
			case 'A':
				return PoolAColor;
			case 'B':
				return PoolBColor;
			case 'C':
				return PoolCColor;
			case 'D':
				return PoolDColor;
			default:
				return Color.white;
			}
		}
	}
}
