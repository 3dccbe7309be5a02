// A plain stand-in for the Unity engine's GameObject, not the real one.
namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		public Transform transform { get; private set; }
		public T GetComponent<T>() { return default(T); }
	}
}
