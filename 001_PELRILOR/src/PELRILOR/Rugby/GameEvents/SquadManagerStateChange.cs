/*
 * Event carrying the new squad management view state for subscribers.
 */
using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.GameEvents
{
	public class SquadManagerStateChange : Event
	{
		public SquadManagementViewController.SquadManagementState State { get; set; }
	}
}
