using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.AnimationTagging
{
	/// <summary>
	/// The scene's tags, grouped by category. The tags are the AnimationTag objects under this one
	/// when it wakes; instance is the collection that woke last.
	/// </summary>
	public class AnimationTagCollection : MonoBehaviour
	{
		public static AnimationTagCollection instance { get; private set; }

		private readonly Dictionary<int, List<IAnimationTag>> tagLists = new Dictionary<int, List<IAnimationTag>>();

		private void Awake()
		{
			instance = this;
			foreach (AnimationTag tag in GetComponentsInChildren<AnimationTag>())
			{
				List<IAnimationTag> list;
				if (!tagLists.TryGetValue(tag.CategoryHash, out list))
				{
					list = new List<IAnimationTag>();
					tagLists[tag.CategoryHash] = list;
				}
				list.Add(tag);
			}
		}

		private void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		/// <summary>
		/// The tags of a category (for example PlayerAnimator.KickBall), in the order they stand
		/// under the collection; null when the category has none.
		/// </summary>
		public List<IAnimationTag> GetTagList(int categoryHash)
		{
			List<IAnimationTag> list;
			return tagLists.TryGetValue(categoryHash, out list) ? list : null;
		}
	}
}
