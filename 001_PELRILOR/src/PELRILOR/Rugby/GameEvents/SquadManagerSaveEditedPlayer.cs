/*
 * Event carrying the edited team-player link that is to be saved.
 */
namespace PELRILOR.Rugby.GameEvents
{
	public class SquadManagerSaveEditedPlayer : Event
	{
		public TeamPlayerLink Player { get; set; }
	}
}
