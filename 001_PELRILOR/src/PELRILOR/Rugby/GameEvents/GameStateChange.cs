/*
 * Event carrying the referee game state before and after a change.
 */
namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;
	public class GameStateChange : Event
	{
        public Referee.GameState CurrentState { get; set; }
        public Referee.GameState NewState { get; set; }
	}
}
