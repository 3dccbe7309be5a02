// A plain stand-in for the Unity engine's Behaviour, not the real one.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		public bool enabled { get; set; }
	}
}
