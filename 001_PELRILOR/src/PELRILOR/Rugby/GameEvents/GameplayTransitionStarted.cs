namespace PELRILOR.Rugby.GameEvents
{
    /// <summary>
    /// A gameplay transition (the wipe between phases of play) began.
    /// </summary>
    public class GameplayTransitionStarted : Event
    {
    }
}
