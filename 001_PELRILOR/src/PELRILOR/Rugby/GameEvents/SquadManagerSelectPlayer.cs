/*
 * Event carrying a player count, two team-player links and a role string.
 */
namespace PELRILOR.Rugby.GameEvents
{
	public class SquadManagerSelectPlayer : Event
	{
		public int NumPlayers { get; set; }
		public TeamPlayerLink Player1 { get; set; }
		public TeamPlayerLink Player2 { get; set; }
		public string Role { get; set; }
	}
}
