namespace PELRILOR.Rugby.GameEvents
{
    /// <summary>
    /// A gameplay transition finished.
    /// </summary>
    public class GameplayTransitionComplete : Event
    {
    }
}
