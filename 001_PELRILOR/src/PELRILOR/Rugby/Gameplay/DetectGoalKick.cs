using System;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// On a goal post object: judges a conversion or penalty kick at this end. The kick is good
    /// when the ball crosses the goal line between the uprights and over the crossbar, and
    /// missed when it crosses anywhere else or comes down short. The verdict goes to
    /// KickAtGoalDecided.
    /// </summary>
    public class DetectGoalKick : MonoBehaviour
    {
        public static event Action<bool> KickAtGoalDecided;

        private Referee referee;
        private int end;
        private Vector3 lastBallPosition;

        public void Init()
        {
            referee = RugbyGame.GetInstance().Referee;
            end = (int)Mathf.Sign(transform.position.z);
            lastBallPosition = referee.Ball.Position;
        }

        private void Update()
        {
            if (referee == null || referee.Ball == null)
            {
                return;
            }

            Vector3 ballPosition = referee.Ball.Position;
            if ((referee.State == Referee.GameState.Conversion || referee.State == Referee.GameState.PenaltyKickForGoal) &&
                referee.ConversionKickState == Referee.ConversionState.BallIsKicked &&
                referee.PossessionTeam.TargetDirection == end)
            {
                bool isGood;
                if (CrossesGoalLine(lastBallPosition, ballPosition, end, out isGood))
                {
                    Decide(isGood);
                }
                else if (ballPosition.y < Ball.OnGroundHeight && referee.Ball.TimeSinceKicked > 0.5f)
                {
                    Decide(false);
                }
            }
            lastBallPosition = ballPosition;
        }

        private static void Decide(bool isGood)
        {
            if (KickAtGoalDecided != null)
            {
                KickAtGoalDecided(isGood);
            }
        }

        /// <summary>
        /// True when the ball went over the goal line at this end between the two positions;
        /// isGood tells whether it passed between the uprights above the crossbar.
        /// </summary>
        public static bool CrossesGoalLine(Vector3 from, Vector3 to, int end, out bool isGood)
        {
            isGood = false;
            float goalLine = FieldConstants.GoalLineZ * end;
            if ((from.z - goalLine) * end >= 0.0f || (to.z - goalLine) * end < 0.0f)
            {
                return false;
            }
            float t = (goalLine - from.z) / (to.z - from.z);
            Vector3 crossing = Vector3.Lerp(from, to, t);
            isGood = Mathf.Abs(crossing.x) < FieldConstants.GoalPostX && crossing.y > FieldConstants.CrossbarHeight;
            return true;
        }
    }
}
