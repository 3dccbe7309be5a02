/*
 * Event carrying a UI sound effect type and its playback volume.
 */
namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Audio;

    public class UISFXEvent : Event
    {
        public UiSfxManager.UIEventType SFXType { get; set; }
        public float Volume { get; set; }
    }
}
