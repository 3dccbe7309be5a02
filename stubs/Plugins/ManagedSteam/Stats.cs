// A plain stand-in for ManagedSteam's Stats interface, not the real one: achievements set on it
// are kept locally; StoreStats marks them stored, and nothing is sent anywhere.
using System.Collections.Generic;

namespace ManagedSteam
{
	public class Stats
	{
		readonly HashSet<string> mSet = new HashSet<string>();
		readonly HashSet<string> mStored = new HashSet<string>();

		public void SetAchievement(string name)
		{
			mSet.Add(name);
		}

		public void StoreStats()
		{
			mStored.UnionWith(mSet);
		}

		/// <summary>True once the achievement was set and stored.</summary>
		public bool IsAchievementStored(string name)
		{
			return mStored.Contains(name);
		}
	}
}
