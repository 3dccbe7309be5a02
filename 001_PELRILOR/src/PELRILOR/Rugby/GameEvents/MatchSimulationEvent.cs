namespace PELRILOR.Rugby.GameEvents
{
    /// <summary>
    /// Progress of simulating matches instead of playing them.
    /// </summary>
    public class MatchSimulationEvent : Event
    {
        public enum SimulationState
        {
            Complete,
        }

        public SimulationState state;
    }
}
