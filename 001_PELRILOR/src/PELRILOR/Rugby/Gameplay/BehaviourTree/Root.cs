using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{

    //
    // This is the recursive weight algorithm.
    // Search through the weights from the root, all the way to a leaf. Keep track of the best
    // weights at each node.
    // Once we find a leaf, the best leaf from the best children (keeping track of the max weights)
   
    public class Root
    {
        /// <summary>
        /// Only initial capacities; the lists grow past them.
        /// </summary>
        const int DefaultBehaviourListSize = 5;
        const int DefaultNodeListSize = 32;

        public Root(BehaviourNode tree, Context context)
        {
            Tree = tree;
            Context = context;
            Chosen = new System.Collections.Generic.List<BehaviourNode>( DefaultNodeListSize );
            ChosenLeaf = null;
            Recent = new System.Collections.Generic.List<BehaviourNode>( DefaultNodeListSize );
            RecentLogEntry = null;
            BestBehaviours = new System.Collections.Generic.List<BehaviourNode>( DefaultBehaviourListSize );
        }

        public void ReleaseReferences()
        {
            if(Chosen != null) {
                Chosen.Clear();
            }
            Chosen = null;
            if(Recent != null) {
                Recent.Clear();
            }
            Recent = null;
            if(BestBehaviours != null) {
                BestBehaviours.Clear();
            }
            BestBehaviours = null;
            Tree = null;
            if(Context != null) {
                Context.ReleaseReferences();
            }
            Context = null;
            ChosenLeaf = null;
            RecentLogEntry = null;
        }

        public BehaviourNode Tree { get; set; }
        public Context Context { get; set; }

        public List<BehaviourNode> Chosen { get; set; }
        public BehaviourNode ChosenLeaf { get; set; }
        public List<BehaviourNode> Recent { get; set; }
        public BehaviourSearch RecentLogEntry { get; set; }
        public List<BehaviourNode> BestBehaviours { get; set; }

        /// <summary>
        /// Copies the path from the last search. ChosenLeaf becomes the last node on the path whose
        /// Children delegate is null.
        /// </summary>
        public void StoreChosen()
        {
            Chosen.Clear();
            for (int i = 0; i < Recent.Count; ++i)
            {                
                BehaviourNode node = Recent[i];
                Chosen.Add(node);
                if (node.Children == null)
                {
                    ChosenLeaf = node;
                }
            }
        }
        
        public void ClearChosen()
        {
            Chosen.Clear();
            ChosenLeaf = null;
            Recent.Clear();
        }

        // Recursively find the best behaviour (tree leaf)
        public BehaviourNode FindBestBehaviour()
        {
            if (Tree != null && Context != null)
            {
                // Recent holds only the nodes picked during this search. The root itself is never
                // added.
                Recent.Clear();
                return FindBestBehaviour(Tree, Context);
            }
            return null;
        }

        public BehaviourNode FindBestBehaviour(BehaviourNode behaviour, Context context)
        {
            // A node with no children, action, selector or start action is returned as it is.
            if (behaviour.Children == null && 
                behaviour.Action == null && 
                behaviour.Selector == null &&
                behaviour.StartAction == null)
            {
                return behaviour;
            }

            // BestBehaviours is shared across levels and cleared here, so its contents are only
            // valid until the recursive call. It starts with the parent at weight 0, so when no
            // child scores above 0 the parent itself is returned below.
            BestBehaviours.Clear();
            float bestWeight = 0.0f;
            BestBehaviours.Add(behaviour);

            BehaviourNode bestBehaviour = behaviour;
            if (behaviour.Children != null)
            {
                // Evaluate the children and choose the best        
                foreach (BehaviourNode child in behaviour.Children())
                {
                    // Null children and children without a Weight delegate are skipped, never
                    // chosen.
                    if(child == null) {
						continue;
					} else if(child.Weight == null) {
						continue;
					}
					WeightResult weightRes = child.Weight(context);
                    float childWeight = weightRes.Weight;
                    // A strictly higher weight replaces the list, and equal positive weights join
                    // it. Ties are broken uniformly below. Example: child weights 3, 3 and 2 give
                    // each 3 a 50% chance.
                    if (childWeight > bestWeight)
                    {
                        // New best behaviour (there may be more than one)
                        BestBehaviours.Clear();
                        BestBehaviours.Add(child);
                        bestWeight = childWeight;
                    }
                    else if (childWeight > 0 && Extensions.EqualsFloat(childWeight, bestWeight))
                    {
                        // Same weighting, add it to the list
                        BestBehaviours.Add(child);
                    }
                }

                int r = UnityEngine.Random.Range(0, BestBehaviours.Count);
                bestBehaviour = BestBehaviours[r];
                if (bestBehaviour == behaviour)
                {
                    // This is a leaf (no preferred look up of children): return it
                    return bestBehaviour;
                }

                // The action is performed on the bestBehaviour leaf or Selected leaf (Down the tree)
                Recent.Add(bestBehaviour);
                return FindBestBehaviour(bestBehaviour, context);
            }
            else if (behaviour.Selector != null)
            {
                // 
                // Allow the logic to look ahead, and make the best choice. This is useful for
                // opponents, where the opponent has the chance to say predict what is 
                // going to happen higher up the tree.
                // The weight doesn't say which one is better (and as long as the child is  
                // a member of the best behaviours, does not matter. The selector can look ahead
                // For example, a run behaviour here would look at the positions of the players
                // around them and make a decision to kick or to pass as an evasion.
                bestBehaviour = behaviour.Selector(context);
                // A selector that returns its own node ends the search there.
                if (bestBehaviour == behaviour)
                {
                    // Oops...this is a leaf
                    return bestBehaviour;
                }

                // The action is performed on the bestBehaviour leaf or Selected leaf (Down the tree)
                Recent.Add(bestBehaviour);
                return FindBestBehaviour(bestBehaviour, context);
            }
            // Reached for nodes that have an action or start action but no children or selector.
            return bestBehaviour;
        }
    }
}
namespace PELRILOR.Rugby.Gameplay
{
    public class TailCall
    {
        public TailCall(System.Collections.IEnumerator action)
        {
            PlayerAction = new PlayerAction(action, null);
        }

        public TailCall(PlayerAction action)
        {
            PlayerAction = action;
        }

        public PlayerAction PlayerAction { get; set; }
    }
}
