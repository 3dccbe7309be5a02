namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;
    /// <summary>
    /// AnimationTag is a plain int whose values are chosen by the publisher.
    /// </summary>
    public class AudioAnimationEvent : Event
    {
        public int AnimationTag { get; set; }
        public Player AnimationPlayer { get; set; }
    }
}
