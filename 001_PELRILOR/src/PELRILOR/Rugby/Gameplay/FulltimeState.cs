namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// After full time, play restarts only with a kick-off, when the match is level and the
    /// tie-break plays on.
    /// </summary>
    public class FulltimeState : BaseGameState
    {
        public override bool IsStateChangeValid(Referee.GameState newState)
        {
            return newState == Referee.GameState.Kickoff;
        }
    }
}
