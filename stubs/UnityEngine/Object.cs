// A plain stand-in for the Unity engine's Object, not the real one.
namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
	}
}
