namespace PELRILOR.Rugby
{
    using System.Collections.Generic;

    /// <summary>
    /// A loaded font style: its font for each language.
    /// </summary>
    public class FontStyleDefinition
    {
        public FontManager.FontStyle Style;
        public List<FontDefinition> FontDefinitions;
    }
}
