using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
    /// <summary>
    /// A conversion or kick at goal moved from CurrentState to NewState.
    /// </summary>
    public class ConversionStateChange : Event
    {
        public Referee.ConversionState CurrentState { get; set; }
        public Referee.ConversionState NewState { get; set; }
    }
}
