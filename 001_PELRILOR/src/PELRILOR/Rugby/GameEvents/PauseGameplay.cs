namespace PELRILOR.Rugby.GameEvents
{
	public class PauseGameplay : Event
	{
        public bool ShowPauseMenu = false;
        public bool ShowSquadMenu = false;
        public bool ShowSideSelect = false;

        // Ideally we'd prefer a different approach to the close menu
        // mechanism so we can always close our menu, but for now this is sufficient when
        // want to resume gameplay w/o a specific menu.
        public bool ForceNewMenu = false;

		public PauseGameplay()
        {
        }
        /// <summary>
        /// Copies the three menu flags from other but takes ForceNewMenu from force, ignoring the
        /// value in other.
        /// </summary>
        public PauseGameplay(PauseGameplay other, bool force)
        {
            ShowPauseMenu = other.ShowPauseMenu;
            ShowSquadMenu = other.ShowSquadMenu;
            ShowSideSelect = other.ShowSideSelect;
            ForceNewMenu = force;
        }

	}
}
