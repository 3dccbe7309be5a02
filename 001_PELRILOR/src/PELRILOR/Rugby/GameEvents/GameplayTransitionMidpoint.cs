namespace PELRILOR.Rugby.GameEvents
{
    /// <summary>
    /// A gameplay transition reached its midpoint, where the screen is covered.
    /// </summary>
    public class GameplayTransitionMidpoint : Event
    {
    }
}
