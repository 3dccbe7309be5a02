using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// On a goal post object: a drop goal kicked in open play that passes between the uprights
    /// over the crossbar at this end is given to the Referee, once per kick, with the distance
    /// from where it was kicked to the goal.
    /// </summary>
    public class DetectDropGoal : MonoBehaviour
    {
        private Referee referee;
        private int end;
        private Vector3 lastBallPosition;
        private float lastTimeSinceKicked;
        private bool kickJudged;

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

            Ball ball = referee.Ball;
            if (ball.TimeSinceKicked < lastTimeSinceKicked)
            {
                kickJudged = false;
            }
            lastTimeSinceKicked = ball.TimeSinceKicked;

            Player kicker = ball.KickedBy;
            bool isGood;
            if (!kickJudged && kicker != null &&
                referee.State == Referee.GameState.OpenPlay &&
                referee.LastKickType == Kicking.KickType.DropGoal &&
                referee.AllowDropGoals &&
                kicker.TargetGoalDirection == end &&
                DetectGoalKick.CrossesGoalLine(lastBallPosition, ball.Position, end, out isGood))
            {
                kickJudged = true;
                if (isGood)
                {
                    float distance = Vector3.Distance(referee.BallKickedPosition, new Vector3(0.0f, 0.0f, FieldConstants.GoalLineZ * end));
                    referee.DropGoalDetected(kicker, distance);
                }
            }
            lastBallPosition = ball.Position;
        }
    }
}
