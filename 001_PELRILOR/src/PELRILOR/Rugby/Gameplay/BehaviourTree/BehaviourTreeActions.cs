/*
 * Adapts player actions to the node Action shape, taking a Context and a WeightResult and
 * returning an IEnumerator. Each wrapper unpacks arguments from the WeightResult and forwards them
 * to the acting player's pass or movement logic.
 */
using System.Collections;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
    public static class BehaviourTreeActions
    {
        public static IEnumerator PassBallActionWrapper(Context ctxt, WeightResult parameters)
        {
            Player player = parameters.GetPlayer();
            if (player == null)
            {
                // With no target player there is nothing to run, so null is returned instead of an
                // action.
                return null;
            }

            PassCatchLogic.PassType type = parameters.GetPassType();
            PassCatchLogic.PassDirection direction = parameters.GetPassDirection();
            bool longPassAndPop = parameters.GetBool();

            // The last two arguments are fixed at false and null for passes started from the tree.
            return ctxt.Player.PassCatchLogic.PassBallAction(player, type, direction, longPassAndPop, false, null);
        }

        public static IEnumerator MoveToPointWrapper(Context ctxt, WeightResult parameters)
        {
            if (parameters != null)
            {
                return ctxt.Player.MovementLogic.MoveToPointAction(parameters.GetVector());
            }

            return null;
        }

        public static IEnumerator MoveToActionFaceActionPos(Context ctxt, WeightResult parameters)
        {
            if (parameters != null)
            {
                // The destination comes from the WeightResult, and the facing target comes from
                // the referee's next action position.
                return ctxt.Player.MovementLogic.MoveToPointThenFaceTarget(parameters.GetVector(), ctxt.Referee.NextActionPosition);
            }

            return null;
        }
    }
}
