namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
	public partial class BehaviourTreeData
	{
		/// <summary>
		/// How near a player must be to a spot to count as there. A move ends once a stopped player
		/// is within MovementLogic.CloseEnoughStopped, so the tree accepts the same distance.
		/// </summary>
		private const float CloseEnough = MovementLogic.CloseEnoughStopped;

		/// <summary>
		/// The weight of the node's best child: the node competes at that child's value. Children
		/// that are null or have no Weight count for nothing; no children weigh 0.
		/// </summary>
		private static float HighestWeightedChild(BehaviourNode node, Context ctxt)
		{
			float best = 0f;
			if (node.Children != null)
			{
				foreach (BehaviourNode child in node.Children())
				{
					if (child != null && child.Weight != null)
					{
						best = UnityEngine.Mathf.Max(best, child.Weight(ctxt).Weight);
					}
				}
			}
			return best;
		}

		/// <summary>
		/// Picks a choice by a roll in 0..1: each gets the share of the roll that its weight has
		/// of the total, in order, so weights need not add up to 1. A roll of 1 gives the last
		/// choice with any weight; with no weight at all the first choice is given.
		/// </summary>
		private BehaviourNode MakeWeightedChoice(float roll, BehaviourNode[] choices, float[] weights)
		{
			float total = 0f;
			for (int i = 0; i < weights.Length; i++)
			{
				total += weights[i];
			}
			float point = roll * total;
			BehaviourNode choice = choices[0];
			for (int i = 0; i < weights.Length; i++)
			{
				if (weights[i] <= 0f)
				{
					continue;
				}
				choice = choices[i];
				if (point < weights[i])
				{
					break;
				}
				point -= weights[i];
			}
			return choice;
		}

		private BehaviourNode MakeWeightedChoice(float roll, BehaviourNode a, BehaviourNode b, float weightA, float weightB)
		{
			return MakeWeightedChoice(roll, new[] { a, b }, new[] { weightA, weightB });
		}

		private BehaviourNode MakeWeightedChoice(float roll, BehaviourNode a, BehaviourNode b, BehaviourNode c,
			float weightA, float weightB, float weightC)
		{
			return MakeWeightedChoice(roll, new[] { a, b, c }, new[] { weightA, weightB, weightC });
		}

		private BehaviourNode MakeWeightedChoice(float roll, BehaviourNode a, BehaviourNode b, BehaviourNode c, BehaviourNode d,
			float weightA, float weightB, float weightC, float weightD)
		{
			return MakeWeightedChoice(roll, new[] { a, b, c, d }, new[] { weightA, weightB, weightC, weightD });
		}
	}
}
