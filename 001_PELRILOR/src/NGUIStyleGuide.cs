/*
 * Maps each ColorGuide value to a fixed UI color built from packed hex values, and keeps a
 * parallel array of display names ordered like the enum.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NGUIStyleGuide {
    /// <summary>
    /// Holds one name per ColorGuide member in declaration order, twelve each, so index
    /// (int)ColorGuide.Guide3, which is 3, gives "Tile Grey 1".
    /// </summary>
    public static readonly string[] ColorGuideNames = new string[] { "Disabled", "Black", "White", "Tile Grey 1", "Tile Grey 2", "Tile Grey 3", "Body Grey", "Green", "Glow Green", "Unused1", "Unused2", "GuideMax" };

    public enum ColorGuide {
        Disabled,
        Guide1,
        Guide2,
        Guide3,
        Guide4,
        Guide5,
        Guide6,
        Guide7,
        Guide8,
        Guide9,
        Guide10,
        GuideMax
    };
    
    public static Color GetColor(ColorGuide lookup) {

        // Every enum member has an entry, so only a value cast from an undefined integer throws
        // KeyNotFoundException.
        return ColorMap[lookup];
    }

    /// <summary>
    /// All entries except Disabled and GuideMax are passed through .linear; those two keep the
    /// unconverted HexToColor result.
    /// </summary>
    private static readonly Dictionary<ColorGuide, Color> ColorMap = new Dictionary<ColorGuide, Color> {
        {ColorGuide.Disabled, NGUIMath.HexToColor(0x0000FF00u)},
        {ColorGuide.Guide1, NGUIMath.HexToColor(0x000000FFu).linear},
        {ColorGuide.Guide2, NGUIMath.HexToColor(0xFFFFFFFFu).linear},
        {ColorGuide.Guide3, NGUIMath.HexToColor(0x363636FFu).linear},
        {ColorGuide.Guide4, NGUIMath.HexToColor(0x525252FFu).linear},
        {ColorGuide.Guide5, NGUIMath.HexToColor(0x6C6C6CFFu).linear},
        {ColorGuide.Guide6, NGUIMath.HexToColor(0xC3C3C3FFu).linear},
        {ColorGuide.Guide7, NGUIMath.HexToColor(0x6BCB24FFu).linear},
        {ColorGuide.Guide8, NGUIMath.HexToColor(0xADF379FFu).linear},
        {ColorGuide.Guide9, NGUIMath.HexToColor(0xFF0000FFu).linear},
        {ColorGuide.Guide10, NGUIMath.HexToColor(0xFF0000FFu).linear},
        {ColorGuide.GuideMax, NGUIMath.HexToColor(0x0000FF00u)},
    };
}
