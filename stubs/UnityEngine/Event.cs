// A plain stand-in for the Unity engine, not the real one: the IMGUI event that OnGUI reads, set by the host loop.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		Repaint = 7,
		Layout = 8,
		mouseDown = 0,
		layout = 8,
	}

	public class Event
	{
		public static Event current { get; internal set; }

		public EventType type { get; internal set; }
		// There is no mouse: no event has a button or a position.
		public int button { get; }
		public Vector2 mousePosition { get; }
		public bool isMouse { get { return type == EventType.MouseDown; } }
	}
}
