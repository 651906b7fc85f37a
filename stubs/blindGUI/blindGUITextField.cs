// Stand-in for the blindGUI asset (retained-mode GUI), not the original: a one-line text field
// (the custom level's title box). m_text is what it holds. While m_focused is set (a click on it,
// in the original; here the host sets it), each frame's key presses type into it: letters (upper
// case with a shift key held), digits, space and . , - ' ; Backspace deletes the last character;
// Return, KeypadEnter or Escape ends the typing.
using UnityEngine;

[System.Serializable]
public class blindGUITextField : blindGUIParentElement
{
	public string m_text = string.Empty;
	public float m_alpha = 1;
	/// <summary>This stand-in's own field: key presses type into the field while it is set.</summary>
	public bool m_focused;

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
		if (!m_focused)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Escape))
		{
			m_focused = false;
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
