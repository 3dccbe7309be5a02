namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Once a period has ended, play can no longer restart: the match only goes on to the break
    /// the clock signals.
    /// </summary>
    public class EndOfHalfState : BaseGameState
    {
        public override bool IsStateChangeValid(Referee.GameState newState)
        {
            return newState == Referee.GameState.Halftime ||
                newState == Referee.GameState.Fulltime ||
                newState == Referee.GameState.ExtraTime1 ||
                newState == Referee.GameState.ExtraTime2 ||
                newState == Referee.GameState.SuddenDeath;
        }
    }
}
