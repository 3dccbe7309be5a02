namespace PELRILOR.Rugby
{
    using System.Collections.Generic;

    /// <summary>
    /// The font style table FontManager builds in GenerateDefaultFontStyleXML: one entry per style.
    /// </summary>
    public class FontData
    {
        public List<FontStyleData> fontStyles = new List<FontStyleData>();
    }
}
