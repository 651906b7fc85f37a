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
		public int left, bottom;
		public RectOffset() { }
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	[Serializable]
	public class GUIStyle
	{
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset padding = new RectOffset();
		public GUIStyle() { }
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		// Non-empty texts given to Label/Box/TextField (and GUILayout.Button) this frame, in draw order.
		public static readonly List<string> drawnText = new List<string>();
		public static Color color = Color.white;
		public static int depth;

		internal static void Record(string text) { if (!string.IsNullOrEmpty(text)) drawnText.Add(text); }
		// Unity starts every OnGUI call with the default colour.
		internal static void BeginScript() { color = Color.white; }
		internal static void Reset() { drawnText.Clear(); BeginScript(); depth = 0; }

		public static void Label(Rect position, string text) { Record(text); }
		public static void Box(Rect position, string text, GUIStyle style) { Record(text); }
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
