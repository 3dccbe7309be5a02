namespace PELRILOR.Rugby
{
    /// <summary>
    /// The font one language uses for a style; Font is null when its prefab was not found.
    /// </summary>
    public class FontDefinition
    {
        public LanguageCode Language;
        public UIFont Font;
    }
}
