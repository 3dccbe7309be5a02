// A plain stand-in for ManagedSteam's Friends interface, not the real one: it records the rich
// presence set on it and sends it nowhere.
using System.Collections.Generic;

namespace ManagedSteam
{
	public class Friends
	{
		readonly Dictionary<string, string> mRichPresence = new Dictionary<string, string>();

		public void SetRichPresence(string key, string value)
		{
			mRichPresence[key] = value;
		}

		/// <summary>The value last set for key, or null.</summary>
		public string GetRichPresence(string key)
		{
			string value;
			return mRichPresence.TryGetValue(key, out value) ? value : null;
		}
	}
}
