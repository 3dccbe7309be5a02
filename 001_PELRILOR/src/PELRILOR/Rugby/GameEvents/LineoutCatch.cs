namespace PELRILOR.Rugby.GameEvents
{
    /// <summary>
    /// A jumper caught the throw. IsSteal when he caught the other team's throw.
    /// </summary>
    public class LineoutCatch : Event
    {
        public int PasserPlayerId { get; set; }
        public int ReceiverPlayerId { get; set; }
        public bool IsSteal { get; set; }
    }
}
