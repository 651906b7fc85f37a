// Stand-in for the cInput asset (keys bound to named actions), not the original: actions bound to
// one key each by KeyCode name, axes made of two actions, and rebinding by scanning for the next
// key pressed. Keys are read through UnityEngine.Input (KeyCode names; "Mouse0" is the left
// mouse button). Keys the player binds with ChangeKey are kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class cInput
{
	class Axis
	{
		public string negative;
		public string positive;
	}

	/// <summary>Analog dead zone; kept, not used (only raw axes are read).</summary>
	public static float deadzone;

	static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>();
	static readonly Dictionary<string, Axis> axes = new Dictionary<string, Axis>();
	static readonly HashSet<KeyCode> forbidden = new HashSet<KeyCode>();
	static readonly HashSet<string> reported = new HashSet<string>();
	static KeyCode[] allKeys;
	const string PrefsKey = "cInput_";
	static string scanAction;        // the action ChangeKey is finding a key for; null when not scanning
	static int scanStartFrame;
	static int scanEndFrame = -1;    // the frame whose key ended the last scan

	/// <summary>
	/// True from ChangeKey until the frame in which the new key was pressed has ended (so code that
	/// checks it skips that key press), or until the scan was cancelled.
	/// </summary>
	public static bool scanning
	{
		get
		{
			Poll();
			return scanAction != null || scanEndFrame == Time.frameCount;
		}
	}

	/// <summary>The key can't be bound by ChangeKey (the number keys pick inventory slots).</summary>
	public static void ForbidKey(KeyCode key)
	{
		forbidden.Add(key);
	}

	/// <summary>
	/// Binds the action to the key of that KeyCode name ("A", "Space", "Mouse0"...) as its default:
	/// a key the player chose with ChangeKey (kept in PlayerPrefs) wins over it.
	/// </summary>
	public static void SetKey(string action, string key)
	{
		KeyCode code;
		if (PlayerPrefs.HasKey(PrefsKey + action))
		{
			key = PlayerPrefs.GetString(PrefsKey + action);
		}
		if (!Enum.TryParse<KeyCode>(key, true, out code))
		{
			Debug.LogError("cInput.SetKey: no key is named " + key);
			code = KeyCode.None;
		}
		keys[action] = code;
	}

	/// <summary>An axis that is -1 while negativeAction is held and 1 while positiveAction is.</summary>
	public static void SetAxis(string axis, string negativeAction, string positiveAction)
	{
		SetAxis(axis, negativeAction, positiveAction, 3);
	}

	public static void SetAxis(string axis, string negativeAction, string positiveAction, float sensitivity)
	{
		Axis a = new Axis();
		a.negative = negativeAction;
		a.positive = positiveAction;
		axes[axis] = a;
	}

	public static bool IsKeyDefined(string action)
	{
		Poll();
		return keys.ContainsKey(action);
	}

	/// <summary>The action's key is held.</summary>
	public static bool GetKey(string action)
	{
		KeyCode code;
		return Lookup(action, out code) && Input.GetKey(code);
	}

	/// <summary>The action's key went down this frame.</summary>
	public static bool GetKeyDown(string action)
	{
		KeyCode code;
		return Lookup(action, out code) && Input.GetKeyDown(code);
	}

	public static bool GetButton(string action)
	{
		return GetKey(action);
	}

	public static bool GetButtonDown(string action)
	{
		return GetKeyDown(action);
	}

	/// <summary>-1, 0 or 1: positive action held minus negative action held.</summary>
	public static float GetAxisRaw(string axis)
	{
		Axis a;
		if (!axes.TryGetValue(axis, out a))
		{
			Report("cInput: no axis is named " + axis);
			return 0;
		}
		float value = 0;
		if (GetKey(a.positive))
		{
			value += 1;
		}
		if (GetKey(a.negative))
		{
			value -= 1;
		}
		return value;
	}

	/// <summary>
	/// index 1: the name of the action's key (KeyCode name, e.g. "Space", "Mouse0"); index 0: the
	/// action's own name; any other index: "None" (there are no second keys here). "" for an
	/// action that is not defined.
	/// </summary>
	public static string GetText(string action, int index)
	{
		Poll();
		KeyCode code;
		if (!keys.TryGetValue(action, out code))
		{
			return string.Empty;
		}
		if (index == 0)
		{
			return action;
		}
		if (index == 1)
		{
			return code.ToString();
		}
		return KeyCode.None.ToString();
	}

	/// <summary>
	/// Starts scanning for the action's new key: `scanning` is true until a key goes down in a
	/// later frame, which is then bound to the action (the action that had it gets the old key) and
	/// kept in PlayerPrefs.
	/// Forbidden keys are ignored; Escape cancels. The scan advances whenever cInput is asked
	/// anything (`scanning` included), once a frame.
	/// </summary>
	public static void ChangeKey(string action)
	{
		scanAction = action;
		scanStartFrame = Time.frameCount;
	}

	static void Poll()
	{
		if (scanAction == null || Time.frameCount == scanStartFrame)
		{
			return;
		}
		if (allKeys == null)
		{
			allKeys = (KeyCode[])Enum.GetValues(typeof(KeyCode));
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			scanAction = null;
			scanEndFrame = Time.frameCount;
			return;
		}
		foreach (KeyCode code in allKeys)
		{
			if (code == KeyCode.None || forbidden.Contains(code) || !Input.GetKeyDown(code))
			{
				continue;
			}
			KeyCode old;
			if (!keys.TryGetValue(scanAction, out old))
			{
				old = KeyCode.None;
			}
			foreach (string other in new List<string>(keys.Keys))
			{
				if (other != scanAction && keys[other] == code)
				{
					keys[other] = old;
					PlayerPrefs.SetString(PrefsKey + other, old.ToString());
				}
			}
			keys[scanAction] = code;
			PlayerPrefs.SetString(PrefsKey + scanAction, code.ToString());
			PlayerPrefs.Save();
			scanAction = null;
			scanEndFrame = Time.frameCount;
			return;
		}
	}

	static bool Lookup(string action, out KeyCode code)
	{
		Poll();
		if (keys.TryGetValue(action, out code))
		{
			return true;
		}
		Report("cInput: no action is named " + action);
		return false;
	}

	static void Report(string message)
	{
		if (reported.Add(message))
		{
			Debug.LogError(message);
		}
	}
}
