// Stand-in for the blindGUI asset (retained-mode GUI), not the original: a text label.
using UnityEngine;

[System.Serializable]
public class blindGUIText : blindGUIParentElement
{
	public string m_text = string.Empty;
	public Color m_fontColor = Color.white;
	public float m_alpha = 1;
	public float m_scale = 1;

	public override float OwnAlpha()
	{
		return m_alpha;
	}

	public override string ShownText()
	{
		return m_text;
	}
}
