namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// After a sudden death period, play restarts only with the next one's kick-off.
    /// </summary>
    public class SuddenDeathState : BaseGameState
    {
        public override bool IsStateChangeValid(Referee.GameState newState)
        {
            return newState == Referee.GameState.Kickoff;
        }
    }
}
