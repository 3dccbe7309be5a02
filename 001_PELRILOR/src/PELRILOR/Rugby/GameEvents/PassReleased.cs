namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;

    /// <summary>
    /// Event triggered when a pass is released.
    /// </summary>
    public class PassReleased : Event
    {
        /// <summary>
        /// Player IDs and PlayerRole positions are set separately; nothing here checks they match.
        /// </summary>
        public int PasserPlayerId { get; set; }
        public PlayerRole PasserPositionId { get; set; }
        public int IntendedReceiverPlayerId { get; set; }
        public PlayerRole IntendedReceiverPositionId { get; set; }
    }
}
