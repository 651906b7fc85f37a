// Part of the engine stand-in (UnityEngine): immediate-mode GUI (GUI, GUILayout, GUIStyle,
// GUIStyleState, RectOffset, GUILayoutOption). Nothing is drawn: the texts drawn in a frame are
// recorded in GUI.drawnText so the host can print the screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	[Serializable]
	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset padding = new RectOffset();
		public bool wordWrap;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; fontSize = other.fontSize; wordWrap = other.wordWrap;
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
		}
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		// Non-empty texts given to Label/Box/TextField (and GUILayout.Button) this frame, in draw order.
		public static readonly List<string> drawnText = new List<string>();
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static int depth;

		internal static void Record(string text) { if (!string.IsNullOrEmpty(text)) drawnText.Add(text); }
		// Unity starts every OnGUI call with the default colour.
		internal static void BeginScript() { color = Color.white; backgroundColor = Color.white; }
		internal static void Reset() { drawnText.Clear(); BeginScript(); depth = 0; }

		public static void Label(Rect position, string text) { Record(text); }
		public static void Label(Rect position, string text, GUIStyle style) { Record(text); }
		public static void Box(Rect position, string text) { Record(text); }
		public static void Box(Rect position, string text, GUIStyle style) { Record(text); }
		public static string TextField(Rect position, string text) { Record(text); return text; }
		public static string TextField(Rect position, string text, GUIStyle style) { Record(text); return text; }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		// Records its label; nothing is ever clicked.
		public static bool Button(string text, params GUILayoutOption[] options) { GUI.Record(text); return false; }
	}
}
