// A plain stand-in for the Unity engine's Transform, not the real one.
namespace UnityEngine
{
	public class Transform : Component
	{
	}
}
