namespace PELRILOR.Rugby.GameEvents
{
    /// <summary>
    /// A kick at goal missed and play goes on.
    /// </summary>
    public class KickAtGoalMissed : Event
    {
    }
}
