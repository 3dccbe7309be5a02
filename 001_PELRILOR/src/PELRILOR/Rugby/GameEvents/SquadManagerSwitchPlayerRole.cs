/*
 * Event carrying a team-player link and the role to switch it to.
 */
namespace PELRILOR.Rugby.GameEvents
{
	public class SquadManagerSwitchPlayerRole : Event
	{
		public TeamPlayerLink Player { get; set; }
		public TeamData.PlayerRole Role { get; set; }
	}
}
