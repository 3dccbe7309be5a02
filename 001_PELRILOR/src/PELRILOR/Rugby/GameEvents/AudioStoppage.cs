/*
 * Event bundling an audio stoppage type, a stoppage reason and the team involved, for audio
 * listeners.
 */
namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Audio;
    using PELRILOR.Rugby.Gameplay;
    public class AudioStoppage : Event
    {
        public AudioStoppageType StoppageType { get; set; }
        public AudioStoppageReason StoppageReason { get; set; }
        public Team Team { get; set; }
    }
}
