/*
 * Event with pause and temporary-pause flags plus the affected update group, defaulting to
 * GAMEPLAY_UPDATE.
 */
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
	public class GamePauseChange : Event
	{
		public bool Paused;
        public bool TemporaryPause;
        public FrameUpdateManager.FrameUpdateGroup Group = FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE;
	}
}
