namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// After half time, play restarts only with the second half's kick-off.
    /// </summary>
    public class HalftimeState : BaseGameState
    {
        public override bool IsStateChangeValid(Referee.GameState newState)
        {
            return newState == Referee.GameState.Kickoff;
        }
    }
}
