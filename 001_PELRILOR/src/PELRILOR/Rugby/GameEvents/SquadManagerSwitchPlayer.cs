/*
 * Event carrying the two team-player links being switched with each other.
 */
namespace PELRILOR.Rugby.GameEvents
{
	public class SquadManagerSwitchPlayer : Event
	{
		public TeamPlayerLink Player1 { get; set; }
		public TeamPlayerLink Player2 { get; set; }
	}
}
