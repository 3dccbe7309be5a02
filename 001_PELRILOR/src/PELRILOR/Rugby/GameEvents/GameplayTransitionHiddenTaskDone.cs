namespace PELRILOR.Rugby.GameEvents
{
    /// <summary>
    /// The work hidden behind a gameplay transition (moving players, loading) is done.
    /// </summary>
    public class GameplayTransitionHiddenTaskDone : Event
    {
    }
}
