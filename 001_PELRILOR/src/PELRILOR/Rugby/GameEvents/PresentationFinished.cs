/*
 * Event carrying the referee game state whose presentation has finished.
 */
namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;
    public class PresentationFinished : Event
    {
        public Referee.GameState GameState { get; set; }
    }
}
