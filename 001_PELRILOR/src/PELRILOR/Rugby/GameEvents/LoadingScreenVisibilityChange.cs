/*
 * Event carrying the loading screen's visibility, false unless set.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class LoadingScreenVisibilityChange : Event
    {
        public bool IsVisible = false;
    }
}
