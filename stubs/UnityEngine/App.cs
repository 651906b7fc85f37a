// Part of the engine stand-in (UnityEngine): time, input, screen and application services
// (Time, Input, KeyCode, Screen, Resolution, Application, PlayerPrefs, Debug, Resources, AsyncOperation).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// Each frame lasts 1/60 s of real time; scaled time is that times timeScale.
	public static class Time
	{
		internal const float s_frameTime = 1f / 60f;
		internal static float s_deltaTime = s_frameTime;
		internal static bool s_inFixedStep;
		static float s_realtime, s_timeScale = 1;
		static int s_frameCount;

		public static float deltaTime { get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; } }
		public static float fixedDeltaTime = 0.02f;
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = Math.Max(0, value); } }

		internal static void EndFrame()
		{
			s_realtime += s_frameTime;
			s_frameCount++;
			s_deltaTime = s_frameTime * s_timeScale;
		}
		internal static void Reset()
		{
			s_realtime = 0; s_frameCount = 0; s_timeScale = 1;
			s_deltaTime = s_frameTime; fixedDeltaTime = 0.02f; s_inFixedStep = false;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39,
		LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304,
		RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}

	// The host says which keys are held (from the next frame on) and how far the mouse moves;
	// Down/Up come from the edges between frames.
	public static class Input
	{
		static HashSet<KeyCode> s_requested = new HashSet<KeyCode>(), s_held = new HashSet<KeyCode>(), s_prev = new HashSet<KeyCode>();
		static Vector2 s_pendingMove, s_move;
		static Vector3 s_mouse = new Vector3(960, 540, 0);

		public static void SetHeldKeys(IEnumerable<KeyCode> keys) { s_requested = new HashSet<KeyCode>(keys ?? new KeyCode[0]); }
		public static void MoveMouse(float dx, float dy) { s_pendingMove += new Vector2(dx, dy); }

		internal static void BeginFrame()
		{
			s_prev = s_held;
			s_held = new HashSet<KeyCode>(s_requested);
			s_move = s_pendingMove;
			s_pendingMove = Vector2.zero;
			s_mouse = new Vector3(Mathf.Clamp(s_mouse.x + s_move.x, 0, Screen.width), Mathf.Clamp(s_mouse.y + s_move.y, 0, Screen.height), 0);
		}
		internal static void Reset()
		{
			s_requested = new HashSet<KeyCode>(); s_held = new HashSet<KeyCode>(); s_prev = new HashSet<KeyCode>();
			s_pendingMove = s_move = Vector2.zero;
			s_mouse = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		}

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_held.Contains(key) && !s_prev.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_held.Contains(key) && s_prev.Contains(key); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool anyKeyDown { get { foreach (KeyCode k in s_held) if (!s_prev.Contains(k)) return true; return false; } }
		public static Vector3 mousePosition { get { return s_mouse; } }
		// "Mouse X"/"Mouse Y": the movement the host gave for this frame; other axes are 0.
		public static float GetAxis(string axisName)
		{
			// Horizontal and Vertical also give 0 here, unlike Unity's default input settings,
			// where they follow the arrow and WASD keys.
			if (axisName == "Mouse X") return s_move.x;
			if (axisName == "Mouse Y") return s_move.y;
			return 0;
		}
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		static int s_width = 1920, s_height = 1080;
		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static bool fullScreen = true;
		public static bool lockCursor;
		public static Resolution[] resolutions
		{
			get
			{
				// Always these three sizes, unlike Unity, which lists the modes the display
				// supports.
				return new[] {
					new Resolution { width = 1280, height = 720 },
					new Resolution { width = 1600, height = 900 },
					new Resolution { width = 1920, height = 1080 } };
			}
		}
		/// <summary>
		/// Takes effect at once, while in Unity the new size is applied only when the current frame
		/// ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool full) { s_width = width; s_height = height; fullScreen = full; }
		internal static void Reset() { s_width = 1920; s_height = 1080; fullScreen = true; lockCursor = false; }
	}

	public static class Application
	{
		internal static string s_loadedLevelName = "";
		internal static int s_loadedLevel = -1;
		static string s_dataPath;

		public static string loadedLevelName { get { return s_loadedLevelName; } }
		// Loads at the end of the current frame (Engine.Frame).
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static string dataPath
		{
			// Falls back to the working directory, while Unity points this at the game's data
			// folder.
			get { return s_dataPath ?? Directory.GetCurrentDirectory(); }
			set { s_dataPath = value; }
		}
		/// <summary>
		/// isEditor and isWebPlayer are always false here, whereas Unity reports the platform the
		/// game runs on.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		/// <summary>
		/// Only sets Engine.quit for the host to read, while Unity shuts the player down.
		/// </summary>
		public static void Quit() { Engine.quit = true; }
		// No web page and no browser: these print what they were asked.
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
		public static void ExternalEval(string script) { Console.Out.WriteLine("ExternalEval: " + script); }
		public static void ExternalCall(string functionName, params object[] args)
		{
			Console.Out.WriteLine("ExternalCall: " + functionName + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
		}
	}

	// Kept in Application.dataPath/playerprefs.txt (one "type key value" line each, tab-separated),
	// read at the first use, written on Save.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;
		static string s_loadedFrom;
		const string FileName = "playerprefs.txt";

		static Dictionary<string, object> Values
		{
			get
			{
				string path = Path.Combine(Application.dataPath, FileName);
				if (s_values != null && s_loadedFrom == path) return s_values;
				s_values = new Dictionary<string, object>();
				s_loadedFrom = path;
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Unescape(p[1]), v = Unescape(p[2]);
						if (p[0] == "i") s_values[key] = int.Parse(v, CultureInfo.InvariantCulture);
						else if (p[0] == "f") s_values[key] = float.Parse(v, CultureInfo.InvariantCulture);
						else s_values[key] = v;
					}
				return s_values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else b.Append(s[i]);
			}
			return b.ToString();
		}
		internal static void Reset() { s_values = null; s_loadedFrom = null; }

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				b.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(s_loadedFrom));
			File.WriteAllText(s_loadedFrom, b.ToString(), new UTF8Encoding(false));
		}
	}

	// Log lines go to standard output at once.
	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// Printed like Log with no error marking, unlike Unity, which records it as an error.
		/// </summary>
		public static void LogError(object message) { Log(message); }
		/// <summary>
		/// Draws nothing, while Unity draws the ray as a line in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public class AsyncOperation
	{
	}

	// Load(name) returns what the host registered under that name.
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
		public static void Register(string name, Object asset) { s_assets[name] = asset; }
		public static Object Load(string path) { return s_assets.TryGetValue(path, out Object o) && o != null ? o : null; }
		/// <summary>
		/// Unloads nothing and returns an empty AsyncOperation, while Unity frees the assets that
		/// are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}
}
