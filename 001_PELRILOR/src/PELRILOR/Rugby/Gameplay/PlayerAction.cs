/*
 * Pairs an enumerator-based action with an optional callback that Finalize runs for a given
 * player; the one-argument constructor leaves that callback null, so Finalize then does nothing.
 */
namespace PELRILOR.Rugby.Gameplay
{
    using System.Collections;

    public class PlayerAction
    {
        public delegate void ImmediateAction(Player player);
        public delegate void ImmediateActionArgs(Player player, WeightResult parameter);

        public PlayerAction(IEnumerator action)
        {
            Action = action;
            finalAction = null;
        }

        public PlayerAction(IEnumerator action, ImmediateAction final)
        {
            Action = action;
            finalAction = final;
        }

        public IEnumerator Action { get; set; }
        private ImmediateAction finalAction;


        /// <summary>
        /// Runs the completion callback only when one was supplied; Action is neither advanced nor
        /// reset here.
        /// </summary>
        public void Finalize(Player player)
        {
            if (finalAction != null)
            {
                finalAction.Invoke(player);
            }
        }
    }
}
