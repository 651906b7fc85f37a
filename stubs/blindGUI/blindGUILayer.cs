// Stand-in for the blindGUI asset (retained-mode GUI), not the original: a layer, a screen-sized
// container whose children are placed relative to it (see blindGUIParentElement for the rule).
using UnityEngine;

[System.Serializable]
public class blindGUILayer : blindGUITexturedContainer
{
	/// <summary>Lays out the layer and every element below it: sets each one's m_screenPosition from its parent chain.</summary>
	public void UpdateLayout()
	{
		foreach (Component component in GetComponentsInChildren(typeof(blindGUIParentElement)))
		{
			blindGUIParentElement element = component as blindGUIParentElement;
			if (element != null)
			{
				element.m_screenPosition = element.ScreenPosition();
			}
		}
	}

	/// <summary>The layer's 1920x1080 frame on the virtual screen; its anchor point is at ScreenPosition().</summary>
	public Rect Frame()
	{
		Vector2 position = ScreenPosition();
		return new Rect(position.x - AnchorX(m_anchor) * screenWidth, position.y - AnchorY(m_anchor) * screenHeight, screenWidth, screenHeight);
	}
}
