namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// The Referee's object for a game state: it says which state the match may change to from
    /// it. The shared default lets every change through.
    /// </summary>
    public class BaseGameState
    {
        public virtual bool IsStateChangeValid(Referee.GameState newState)
        {
            return true;
        }
    }
}
