namespace PELRILOR.Rugby
{
    /// <summary>
    /// The languages the game has text and fonts for.
    /// </summary>
    public enum LanguageCode
    {
        EN,
        FR,
        IT,
        ES,
        DE,
    }
}
