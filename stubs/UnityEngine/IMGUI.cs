// A plain stand-in for the Unity engine, not the real one: the immediate-mode GUI lays out and draws nothing; buttons are never pressed, sliders and fields hand back their values, and the text of labels and boxes is kept for the host to print.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleLeft = 3,
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle()
		{
			normal = new GUIStyleState();
		}

		public GUIStyle(GUIStyle other)
		{
			normal = new GUIStyleState { textColor = other.normal.textColor };
			alignment = other.alignment;
		}

		public GUIStyleState normal { get; set; }
		public TextAnchor alignment { get; set; }

		/// <summary>The skin's style of that name; the skin here has no named styles, so a plain one.</summary>
		public static implicit operator GUIStyle(string styleName) { return new GUIStyle(); }
	}

	public class GUISkin : Object
	{
		public GUIStyle box { get; set; } = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
	}

	/// <summary>What the renderer would draw as text: the labels and boxes of the latest frame's repaint pass.</summary>
	public static class DrawnText
	{
		static readonly List<string> lines = new List<string>();
		static Event pass;

		public static IList<string> LastFrame { get { return lines.AsReadOnly(); } }

		internal static void Draw(string text)
		{
			if (Event.current == null || Event.current.type != EventType.Repaint)
				return;
			if (pass != Event.current)
			{
				lines.Clear();
				pass = Event.current;
			}
			lines.Add(text);
		}
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static GUISkin skin { get; set; } = new GUISkin();

		public static void Label(Rect position, string text) { DrawnText.Draw(text); }
		public static void Label(Rect position, string text, GUIStyle style) { DrawnText.Draw(text); }
		public static void Box(Rect position, string text) { DrawnText.Draw(text); }
		public static bool Button(Rect position, string text) { return false; }

		/// <summary>Places a window; its contents are not drawn, so func is not called.</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
	}

	public static class GUILayout
	{
		static readonly GUILayoutOption option = new GUILayoutOption();

		public static GUILayoutOption Width(float width) { return option; }
		public static GUILayoutOption Height(float height) { return option; }
		public static GUILayoutOption ExpandWidth(bool expand) { return option; }

		public static void Label(string text, params GUILayoutOption[] options) { DrawnText.Draw(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { DrawnText.Draw(text); }
		public static void Label(Texture image, params GUILayoutOption[] options) { }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { DrawnText.Draw(text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }

		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return selected; }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }

		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public static class GUILayoutUtility
	{
		/// <summary>The rectangle of the last laid-out control: none is laid out, so an empty one.</summary>
		public static Rect GetLastRect() { return default(Rect); }
	}
}
