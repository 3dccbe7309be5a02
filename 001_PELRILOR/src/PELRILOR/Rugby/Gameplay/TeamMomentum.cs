/*
 * Each Calculate rebuilds all four category values from the referee's score, suspensions,
 * possession and ball position, and Momentum blends them with the tunable worths on every read.
 * gainLineRun is the only state that carries over between calls, and it lasts until Reset. A team
 * without the ball takes the mirror of the opponent's current yardage, so the opponent's Calculate
 * must already have run in the same round.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// One team's momentum, 0 to 100 with 50 even, from four categories weighted by
    /// TeamMomentumTunables: base (home advantage, the score and cards), possession, yardage
    /// (ground and gain line made in this possession) and field position.
    /// </summary>
    public class TeamMomentum
    {
        private const float Neutral = 50.0f;

        private float baseMomentum = Neutral;
        private float possession = Neutral;
        private float yardage = Neutral;
        private float fieldPosition = Neutral;

        // Positive: gain lines made in a row in this possession; negative: gain lines failed.
        private int gainLineRun;

        /// <summary>
        /// This is a weighted sum of four 0 to 100 values, so it stays within 0 to 100 when the
        /// worths are non-negative and add up to 1.
        /// </summary>
        public float Momentum
        {
            get
            {
                TeamMomentumTunables tunables = TeamMomentumTunables.GetInstance();
                return baseMomentum * tunables.BaseMomentumCategoryWorth +
                    possession * tunables.PossessionMomentumCategoryWorth +
                    yardage * tunables.YardageMomentumCategoryWorth +
                    fieldPosition * tunables.FieldPositionMomentumCategoryWorth;
            }
        }

        public void Reset()
        {
            baseMomentum = possession = yardage = fieldPosition = Neutral;
            gainLineRun = 0;
        }

        /// <summary>
        /// Without the ball a team's yardage mirrors the opponent's, so the team in possession is
        /// calculated first.
        /// </summary>
        public void Calculate(Referee referee, Team team, TeamMomentum opponent)
        {
            TeamMomentumTunables tunables = TeamMomentumTunables.GetInstance();
            bool isHome = referee.IsHomeTeam(team);

            int scoreDifference = isHome ? referee.HomeTeamScore - referee.AwayTeamScore : referee.AwayTeamScore - referee.HomeTeamScore;
            // This is positive when the opponents have more players suspended; for example, one
            // opponent sent off against none adds CardsImpactOnMomentum × 50.
            int cardDifference = CountSuspended(team.OtherTeam) - CountSuspended(team);
            // Mathf.Sign returns 1 for zero, so the explicit zero check keeps a level score from
            // adding the first band. For example, the home side leading 10 to 3 has a lead of 7,
            // which falls in the 7 to 13 band: 50 + home advantage + band × 50.
            baseMomentum = Neutral + (isHome ? tunables.BaseHomeAdvantageMomentum : 0.0f) +
                Mathf.Sign(scoreDifference) * (scoreDifference == 0 ? 0.0f : ScoreBand(tunables, Mathf.Abs(scoreDifference))) * Neutral +
                cardDifference * tunables.CardsImpactOnMomentum * Neutral;
            baseMomentum = Mathf.Clamp(baseMomentum, 0.0f, 100.0f);

            bool hasBall = referee.PossessionTeam == team;
            possession = hasBall ? 100.0f : 0.0f;

            if (hasBall)
            {
                // Multiplying by TargetDirection makes ground gained towards the opponents' line
                // positive for either team.
                float gained = (referee.Ball.Position.z - referee.PossessionPosition.z) * team.TargetDirection;
                yardage = Mathf.Clamp(Neutral + YardageBonus(tunables, gained), 0.0f, 100.0f);
            }
            else
            {
                // The opponent's yardage must already be from this round, which is why the manager
                // calculates the possessing team first.
                yardage = 100.0f - opponent.yardage;
            }

            // With the ball on the halfway line this gives 50. Where z × TargetDirection equals
            // GoalLineZ it gives 100, and at the opposite goal line it gives 0.
            fieldPosition = Mathf.Clamp(Neutral + Neutral * referee.Ball.Position.z * team.TargetDirection / FieldConstants.GoalLineZ, 0.0f, 100.0f);
        }

        private float YardageBonus(TeamMomentumTunables tunables, float gained)
        {
            float bonus = 0.0f;
            if (gained >= tunables.YardageGainLineDistance)
            {
                // Making the line after a failure restarts the run at 1, so the third gain line in
                // a row adds 2 × the consecutive bonus.
                gainLineRun = Mathf.Max(gainLineRun, 0) + 1;
                bonus += tunables.YardageGainLineBonus + tunables.YardageConsecutiveGainLineBonus * (gainLineRun - 1);
            }
            else
            {
                gainLineRun = Mathf.Min(gainLineRun, 0) - 1;
                bonus -= tunables.YardageFailedGainLineBonus + tunables.YardageConsecutiveFailedGainLineBonus * (-gainLineRun - 1);
            }

            // The bands are checked from the biggest gain down, so only one ground bonus or
            // penalty applies.
            if (gained >= tunables.YardageBigGroundGain)
            {
                bonus += tunables.YardageBigGainBonus;
            }
            else if (gained >= tunables.YardageSmallGroundGain)
            {
                bonus += tunables.YardageSmallGainBonus;
            }
            else if (gained <= tunables.YardageBigGroundLost)
            {
                bonus -= tunables.YardageBigLostBonus;
            }
            else if (gained <= tunables.YardageSmallGroundLost)
            {
                bonus -= tunables.YardageSmallLostBonus;
            }
            return bonus;
        }

        private static float ScoreBand(TeamMomentumTunables tunables, int lead)
        {
            // The upper bounds are inclusive, so a lead of exactly 6 still counts in the first
            // band.
            if (lead <= 6) return tunables.Score0To6OnMomentum;
            if (lead <= 13) return tunables.Score7To13OnMomentum;
            if (lead <= 20) return tunables.Score14To20OnMomentum;
            if (lead <= 30) return tunables.Score21To30OnMomentum;
            if (lead <= 40) return tunables.Score31To40OnMomentum;
            if (lead <= 50) return tunables.Score41To50OnMomentum;
            return tunables.ScoreOver50nMomentum;
        }

        private static int CountSuspended(Team team)
        {
            int count = 0;
            foreach (Player player in team.Players)
            {
                // Empty slots are skipped.
                if (player != null && player.IsSuspended)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
