/*
 * Works out where the fullback stands at a lineout and builds the action that turns the fullback
 * toward the ball and moves there.
 */
using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
    public static class FullbackActions
    {
        public static Vector3 GetFullbackLineoutPosition(Vector3 outOfBoundsPosition, Player fullback)
        {
            Vector3 pos = outOfBoundsPosition;
            pos.y = fullback.Position.y;
            // The offset is scaled by TargetGoalDirection so it shifts z the same way relative to
            // each team's attack; z is then kept between the goal lines and x within ±30.82.
            pos.z += DefensiveTunables.GetInstance().FullbackDefenseOffset * fullback.TargetGoalDirection;
            pos.z = Mathf.Clamp(pos.z, -FieldConstants.GoalLineZ, FieldConstants.GoalLineZ);
            pos.x = Mathf.Clamp(pos.x, -30.82f, 30.82f);
            return pos;
        }

        public static IEnumerator MoveToFullbackLineoutPositionAction(Context ctxt, object parameters)
        {
            Vector3 pos = GetFullbackLineoutPosition(ctxt.Referee.RulesManager.OutOfBoundsHelper.OutOfBoundsPosition, ctxt.Player);
            return ctxt.Player.MovementLogic.FaceTargetThenMoveToPoint(pos, ctxt.Ball.Position);
        }
    }
}
