namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// After the second period of extra time, play restarts only with sudden death's kick-off.
    /// </summary>
    public class ExtraTime2State : BaseGameState
    {
        public override bool IsStateChangeValid(Referee.GameState newState)
        {
            return newState == Referee.GameState.Kickoff;
        }
    }
}
