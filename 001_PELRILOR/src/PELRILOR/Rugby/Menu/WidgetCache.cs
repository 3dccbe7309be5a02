namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// Whether this platform keeps loaded screen prefabs in WidgetOverlayStack's widget cache. The
    /// Referee loads the minimal gameplay prefabs where it doesn't.
    /// </summary>
    public static class WidgetCache
    {
        public static bool IsSupported()
        {
            // The desktop build always keeps the cache (WidgetOverlayStack.widgetCache).
            return true;
        }
    }
}
