// Stand-in for the blindGUI asset (retained-mode GUI), not the original: an element with a
// background texture and an alpha that fades it and everything below it.
using UnityEngine;

[System.Serializable]
public class blindGUITexturedContainer : blindGUIParentElement
{
	public float m_alpha = 1;
	public Texture m_backgroundTexture;

	public override float OwnAlpha()
	{
		return m_alpha;
	}
}
