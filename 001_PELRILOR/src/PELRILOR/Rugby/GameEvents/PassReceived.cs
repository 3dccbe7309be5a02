namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;
    /// <summary>
    /// Event triggered when a pass is received.
    /// </summary>
    public class PassReceived : Event
    {
        /// <summary>
        /// Same fields as PassReleased but a distinct type, needing its own subscription.
        /// </summary>
        public int PasserPlayerId { get; set; }
        public PlayerRole PasserPositionId { get; set; }
        public int ReceiverPlayerId { get; set; }
        public PlayerRole ReceiverPositionId { get; set; }
    }
}
