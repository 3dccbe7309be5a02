namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;
    /// <summary>
    /// AnimationTag is a plain int whose values are chosen by the publisher.
    /// </summary>
    public class AudioAnimationEvent : Event
    {
        /// <summary>
        /// The tags the audio listens for (SpeechEventDispatcher matches TACKLE_IMPACT as 3).
        /// </summary>
        public enum AnimationTags
        {
            TACKLE = 1,
            GROUND = 2,
            TACKLE_IMPACT = 3,
        }

        public int AnimationTag { get; set; }
        public Player AnimationPlayer { get; set; }
    }
}
