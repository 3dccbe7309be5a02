namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;
    using static PELRILOR.Rugby.Gameplay.Kicking;

    /// <summary>
    /// Event which holds details of the kick which has just been taken.
    /// </summary>
    public class BallKicked : Event
    {
        public KickType KickType { get; set; }
        /// <summary>
        /// Kicker and TargetPlayer are ints, separate from KickingPlayer; nothing here links them.
        /// </summary>
        public int Kicker { get; set; }
        public Player KickingPlayer { get; set; }
        public int TargetPlayer { get; set; }
    }
}
