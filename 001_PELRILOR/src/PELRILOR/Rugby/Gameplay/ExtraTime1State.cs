namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// After the first period of extra time, play restarts only with the second one's kick-off.
    /// </summary>
    public class ExtraTime1State : BaseGameState
    {
        public override bool IsStateChangeValid(Referee.GameState newState)
        {
            return newState == Referee.GameState.Kickoff;
        }
    }
}
