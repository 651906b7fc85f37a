// Stand-in for the blindGUI asset (retained-mode GUI), not the original: a one-line text field
// (the custom level's title box). m_text is what it holds. A click on it (Mouse0 with the pointer
// in the m_size box below its position, while it is seen) gives it the keys, a click elsewhere
// takes them away. While it has them (focused), each frame's key presses type into it: letters
// (upper case with a shift key held), digits, space and . , - ' ; Backspace deletes the last
// character; Return, KeypadEnter or Escape ends the typing.
using UnityEngine;

[System.Serializable]
public class blindGUITextField : blindGUIParentElement
{
	public string m_text = string.Empty;
	public float m_alpha = 1;
	/// <summary>This stand-in's own field: the size of the box a click falls in.</summary>
	public Vector2 m_size = new Vector2(400, 50);
	/// <summary>The field that has the keys, or null.</summary>
	public static blindGUITextField focused;

	public override float OwnAlpha()
	{
		return m_alpha;
	}

	public override string ShownText()
	{
		return m_text;
	}

	public virtual void Update()
	{
		if (Input.GetKeyDown(KeyCode.Mouse0))
		{
			// The pointer in the 1920x1080 virtual screen, y down.
			float x = Input.mousePosition.x * screenWidth / Screen.width;
			float y = screenHeight - Input.mousePosition.y * screenHeight / Screen.height;
			Vector2 position = ScreenPosition();
			if (enabled && EffectiveAlpha() > 0 && x >= position.x && x <= position.x + m_size.x && y >= position.y && y <= position.y + m_size.y)
			{
				focused = this;
			}
			else if (focused == this)
			{
				focused = null;
			}
		}
		if (focused != this)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Escape))
		{
			focused = null;
			return;
		}
		bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
		for (KeyCode key = KeyCode.Backspace; key <= KeyCode.Keypad9; key++)
		{
			if (!Input.GetKeyDown(key))
			{
				continue;
			}
			if (key == KeyCode.Backspace)
			{
				if (m_text.Length > 0)
				{
					m_text = m_text.Substring(0, m_text.Length - 1);
				}
			}
			else if (key >= KeyCode.A && key <= KeyCode.Z)
			{
				char c = (char)('a' + (key - KeyCode.A));
				m_text += shift ? char.ToUpperInvariant(c) : c;
			}
			else if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9)
			{
				m_text += (char)('0' + (key - KeyCode.Alpha0));
			}
			else if (key >= KeyCode.Keypad0 && key <= KeyCode.Keypad9)
			{
				m_text += (char)('0' + (key - KeyCode.Keypad0));
			}
			else if (key == KeyCode.Space || key == KeyCode.Period || key == KeyCode.Comma || key == KeyCode.Minus || key == KeyCode.Quote)
			{
				m_text += (char)key;
			}
		}
	}
}
