// Stand-in for the blindGUI asset (retained-mode GUI), not the original: a button. A click (or
// the keyboard navigation's Press) calls m_buttonClickDelegate with the button as sender; a
// toggle button (a checkbox) also flips m_pushed first. Its label is a blindGUIText on its
// object or below it.
using UnityEngine;

[System.Serializable]
public class blindGUIButton : blindGUITexturedContainer
{
	public delegate void ButtonClickDelegate(blindGUIButton sender);

	public ButtonClickDelegate m_buttonClickDelegate;
	/// <summary>A disabled button ignores presses.</summary>
	public bool m_enabled = true;
	/// <summary>The checkbox state of a toggle button.</summary>
	public bool m_pushed;
	/// <summary>A toggle (checkbox) button flips m_pushed when pressed.</summary>
	public bool m_toggle;
	/// <summary>Depth order; src also uses it as a marker (777).</summary>
	public int z;

	/// <summary>What a click does: nothing when disabled; else flips m_pushed on a toggle button and calls the delegate.</summary>
	public void Press()
	{
		if (!m_enabled)
		{
			return;
		}
		if (m_toggle)
		{
			m_pushed = !m_pushed;
		}
		if (m_buttonClickDelegate != null)
		{
			m_buttonClickDelegate(this);
		}
	}
}
