/*
 * Supplies yes/no checks for passive rugby commentary. Each check takes a SpeechContext and wraps
 * its bool in a ConditionPair. The field-position checks take the ball's z coordinate and multiply
 * it by a team's attacking direction, so one set of bands serves both ends; most of them return
 * false while the ball is loose. The time checks compare GameTime with minute counts times 60, and
 * two of them also use element 0 of the pair returned by the half checks. PassiveContext binds
 * these methods as condition delegates on the speech contexts it builds.
 */
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.Audio
{
    public class PassiveConditions : CommonConditions
    {


        #region Threshold Consts

        //Other time related constants
        private const double runRepetitionThreshold = 5.0;

        private const double scoreBanter = 300.0;

        #endregion

        #region Repetition Tables


        private string[] runRepetitionTable = new string[] { "M_RUN_GEN", "M_RUN_PLAYER", "M_BREAK_SECONDARY", "M_STARTING_OUT_GEN", "M_STARTING_OUT_PLAYER", "M_STARTING_OUT_TEAM", "M_BREAKAWAY_GEN", "M_BREAKAWAY_EXCITED", "M_BREAKAWAY_PLAYER" };
        private string[] tackleRepetitionTable = new string[] { "M_TACKLE_GEN", "M_IMPORTANT_TACKLE", "M_IMPORTANT_TACKLE_PLAYER", "M_TACKLE_NORMAL", "M_TACKLE_CLOSE_EZ", "M_TACKLE_BROKEN_GEN", "M_TACKLE_NEAR_GAINLINE", "C_TACKLE" };
        private string[] scoreRepetitionTable = new string[] { "C_SCORE_CLOSE", "C_SCORE_CLOSE_SECOND", "C_SCORE_BLOWOUT", "C_SCORE_BLOWOUT_SECOND" };
        #endregion


        public PassiveConditions(SpeechManager speechManager) : base(speechManager) { }

        /// <summary>
        ///   <para>Is ball going forward?</para>
        /// </summary>
        public ConditionPair IsOnRun(SpeechContext context)
        {
            bool cond = false;

            // This check reads the shared AudioHelpers.Instance and returns false when there is no
            // referee. The band checks below read audioHelpers.referee directly, so they need a
            // referee to exist.
            if (AudioHelpers.Instance.referee != null && AudioHelpers.Instance.referee.Ball.IsHeld)
            {
                Ball currentRoot = AudioHelpers.Instance.referee.Ball;
                // All three parts must hold. The holder must satisfy IsPastGainLine(2f) and have
                // LastDistanceWithBallGained above 2, and the ball's z along the holder's
                // TargetGoalDirection must exceed -28. For example, a ball at z -30 with direction
                // 1 gives -30 and fails.
                cond = currentRoot.HoldingPlayer.IsPastGainLine(2f) && (double)currentRoot.HoldingPlayer.LastDistanceWithBallGained > 2 && currentRoot.CurrentPositionCache.z * currentRoot.HoldingPlayer.TargetGoalDirection > -28f;
            }
            return new ConditionPair(cond);

        }

        public ConditionPair HasOpenSpace(SpeechContext context)
        {
            bool cond = false;

            return new ConditionPair((cond));
        }



        /// <summary>
        ///   <para>Team Dominates possession</para>
        /// </summary>
        public ConditionPair IsTeamDomPossession(SpeechContext context)
        {
            bool cond = false;

            return new ConditionPair((cond));
        }

        /// <summary>
        ///   <para>Stats are level</para>
        /// </summary>
        public ConditionPair IsStatsEvenPossession(SpeechContext context)
        {
            bool cond = false;
            return new ConditionPair((cond));
        }

        public ConditionPair IsTeamLessPossession(SpeechContext context)
        {
            bool cond = false;

            return new ConditionPair((cond));
        }

        /// <summary>
        ///   <para>Play Ball on 22</para>
        /// </summary>
        public ConditionPair IsBallOnOpp22(SpeechContext context)
        {
            bool cond = false;
            if (audioHelpers.referee.Ball.IsHeld)
            {
                // HoldingPlayer is read only after IsHeld is true. The position comes from
                // GetBallPosition, but the direction comes from the holder's team, so positive
                // ballZ means toward the goal that team is attacking.
                float ballZ = audioHelpers.GetBallPosition.z * audioHelpers.referee.Ball.HoldingPlayer.Team.TargetDirection;
                // The band is [26, 28). A ballZ of 27 passes here and also passes
                // IsBallMiddleField. A ballZ of 28 fails here and passes IsBallWithinOpp22.
                cond = (double)ballZ >= 26.0 && (double)ballZ < 28.0;
            }

            return new ConditionPair((cond));
        }
    


        /// <summary>
        ///   <para>Play Ball within the 22</para>
        /// </summary>
        public ConditionPair IsBallWithinOpp22(SpeechContext context)
        {
            bool cond = false;

            if (audioHelpers.referee.Ball.IsHeld)
            {
                float ballZ = audioHelpers.GetBallPosition.z * audioHelpers.referee.Ball.HoldingPlayer.Team.TargetDirection;
                // There is no upper bound, so a held ball at 48.82 or beyond passes both this
                // check and IsBallOnOpp1.
                cond = (double)ballZ >= 28.0;
            }

            return new ConditionPair((cond));
        }


        /// <summary>
        ///   <para>Play Ball ball in bounds</para>
        /// </summary>
        public ConditionPair IsBallInBounds(SpeechContext context)
        {
            bool cond = audioHelpers.IsBallInBounds();

            return new ConditionPair((cond));
        }


        /// <summary>
        ///   <para>Has ball travelled across half line since last frame?</para>
        /// </summary>
        public ConditionPair IsBallAcrossHalf(SpeechContext context)
        {
            bool cond = false;

            // Both this frame's z and LastFramePosition's z are projected onto the possession
            // team's direction. The result is true whenever the ball has moved toward that team's
            // target since the last frame, wherever the ball lies and whether or not it is held.
            cond = audioHelpers.GetBallPosition.z * audioHelpers.referee.PossessionTeam.TargetDirection > audioHelpers.referee.Ball.LastFramePosition.z * audioHelpers.referee.PossessionTeam.TargetDirection;


            return new ConditionPair((cond));
        }

        /// <summary>
        ///   <para>Play Ball on own 22</para>
        /// </summary>
        public ConditionPair IsBallOnOwn22(SpeechContext context)
        {
            bool cond = false;
            if (audioHelpers.referee.Ball.IsHeld)
            {
                float ballZ = audioHelpers.GetBallPosition.z * audioHelpers.referee.Ball.HoldingPlayer.Team.TargetDirection;
                // The band is (-30, -28]. A ballZ of -28 passes here but fails IsBallMiddleField,
                // which needs more than -28. A ballZ of -29.5 passes, and -30 fails.
                cond = (double)ballZ <= -28.0 && (double)ballZ > -30.0;
            }

            return new ConditionPair((cond));
        }

        /// <summary>
        ///   <para>Play Ball within between halfway lines</para>
        /// </summary>
        public ConditionPair IsBallMiddleField(SpeechContext context)
        {
            bool cond = false;
            if (audioHelpers.referee.Ball.IsHeld)
            {
                float ballZ = audioHelpers.GetBallPosition.z * audioHelpers.referee.Ball.HoldingPlayer.Team.TargetDirection;
                // The band is open at both ends, (-28, 28), so it overlaps IsBallOnOpp22 on [26,
                // 28).
                cond = (double)ballZ > -28.0 && (double)ballZ < 28.0;
            }

            return new ConditionPair((cond));
        }


        /// <summary>
        ///   <para>Play Ball on Opp 1</para>
        /// </summary>
        public ConditionPair IsBallOnOpp1(SpeechContext context)
        {
            bool cond = false;
            if (audioHelpers.referee.Ball.IsHeld)
            {
                float ballZ = audioHelpers.GetBallPosition.z * audioHelpers.referee.Ball.HoldingPlayer.Team.TargetDirection;
                // The 48.82 bound is inclusive and FieldConstants.GoalLineZ is exclusive, so a
                // ball exactly at GoalLineZ fails.
                cond = ballZ >= 48.82f && ballZ < FieldConstants.GoalLineZ;
            }

            return new ConditionPair((cond));
        }


        /// <summary>
        ///   <para>40 Minutes Gone</para>
        /// </summary>
        public ConditionPair TimeGone40Min(SpeechContext context)
        {
            // 60.0 * 40.0 = 2400. The comparison is strict, so GameTime 2400 itself fails, and the
            // first-half check must also return true.
            bool cond = (audioHelpers.GameTime > (60.0 * 40.0) && IsMatchStateFirstHalf(context)[0]);

            return new ConditionPair((cond));
        }

        public ConditionPair TimeLeftFirst5Min(SpeechContext context)
        {
            // The window is [2100, 2160) and includes no half check. For example, 2130 passes and
            // 2160 fails.
            bool cond = (audioHelpers.GameTime >= (60.0 * 35.0) && audioHelpers.GameTime < (60.0 * 36.0) );

            return new ConditionPair((cond));
        }

        public ConditionPair TimeLeftSecond5Min(SpeechContext context)
        {
            // The window is [4500, 4560), and the second-half check must also pass.
            bool cond = (audioHelpers.GameTime >= (60.0 * 75.0) && audioHelpers.GameTime < (60.0 * 76.0) && IsMatchStateSecondHalf(context)[0]);

            return new ConditionPair((cond));
        }

        /// <summary>
        ///   <para>When Over 35min</para>
        /// </summary>
        public ConditionPair IsOver35Min(SpeechContext context)
        {
            // The comparison is strict, so GameTime must be above 2100. GameTime 2100.0 fails.
            bool cond = audioHelpers.GameTime > (60.0 * 35.0);

            return new ConditionPair((cond));
        }

        /// <summary>
        ///   <para>When Over 70min</para>
        /// </summary>
        public ConditionPair IsOver70Min(SpeechContext context)
        {
            // The comparison is strict, so GameTime must be above 4200. GameTime 4200.5 passes.
            bool cond = audioHelpers.GameTime > (60.0 * 70.0);

            return new ConditionPair((cond));
        }
  

    }

}
