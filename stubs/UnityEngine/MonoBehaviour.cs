// A plain stand-in for the Unity engine's MonoBehaviour, not the real one.
namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
	}
}
