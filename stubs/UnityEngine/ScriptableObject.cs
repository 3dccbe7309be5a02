// A plain stand-in for the Unity engine, not the real one: a data object that lives outside any GameObject.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		/// <summary>For a host that sets up what a scene would hold (such assets come from the inspector).</summary>
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}
}
