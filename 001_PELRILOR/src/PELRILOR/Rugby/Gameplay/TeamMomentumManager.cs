/*
 * Two TeamMomentum objects are kept for the life of the singleton. A calculation runs both teams'
 * Calculate with the possessing team first, then folds the two into one integer held by
 * HomeMomentum.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// The two teams' momentum as one share of 100: HomeMomentum + AwayMomentum = 100, and the
    /// home team has the momentum from 50 up. Worked out at the set pieces
    /// (CalculateTeamsMomentum) and back to even when possession changes (ResetTeamsMomentum).
    /// </summary>
    public class TeamMomentumManager
    {
        private static TeamMomentumManager instance;

        private readonly TeamMomentum home = new TeamMomentum();
        private readonly TeamMomentum away = new TeamMomentum();

        public int HomeMomentum { get; private set; }

        public int AwayMomentum
        {
            get { return 100 - HomeMomentum; }
        }

        public bool HomeTeamHasMomentum
        {
            get { return HomeMomentum >= 50; }
        }

        private TeamMomentumManager()
        {
            HomeMomentum = 50;
        }

        public static TeamMomentumManager GetInstance()
        {
            if (instance == null)
            {
                instance = new TeamMomentumManager();
            }
            return instance;
        }

        public void ResetTeamsMomentum()
        {
            home.Reset();
            away.Reset();
            HomeMomentum = 50;
        }

        public void CalculateTeamsMomentum()
        {
            if (!RugbyGame.Exists() || RugbyGame.GetInstance().Referee == null)
            {
                return;
            }
            Referee referee = RugbyGame.GetInstance().Referee;

            // Possession order matters because the team without the ball copies the mirror of the
            // possessor's freshly computed yardage.
            if (referee.PossessionTeam == referee.AwayTeam)
            {
                away.Calculate(referee, referee.AwayTeam, home);
                home.Calculate(referee, referee.HomeTeam, away);
            }
            else
            {
                home.Calculate(referee, referee.HomeTeam, away);
                away.Calculate(referee, referee.AwayTeam, home);
            }
            // For example, home 70 and away 40 give 50 + 30 / 2 = 65, so the away side gets 35.
            HomeMomentum = Mathf.RoundToInt(Mathf.Clamp(50.0f + (home.Momentum - away.Momentum) / 2.0f, 0.0f, 100.0f));
        }
    }
}
