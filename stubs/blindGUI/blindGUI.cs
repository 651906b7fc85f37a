// Stand-in for the blindGUI asset (retained-mode GUI), not the original: this stand-in's own
// helper for the host, listing the texts that would be on the screen.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class blindGUI
{
	/// <summary>
	/// The live texts and text fields that would be seen, top to bottom (then left to right, then in
	/// creation order): m_text not empty, effective alpha above 0 (own alpha times every other
	/// blindGUI alpha on its object and above it), the component enabled on an active scene object,
	/// and the absolute position on the 1920x1080 virtual screen, edges included (see
	/// blindGUIParentElement for the layout rule). Sets their m_screenPosition.
	/// </summary>
	public static List<blindGUIParentElement> VisibleTextElements()
	{
		List<blindGUIParentElement> visible = new List<blindGUIParentElement>();
		foreach (Object found in Object.FindObjectsOfType(typeof(blindGUIParentElement)))
		{
			blindGUIParentElement element = (blindGUIParentElement)found;
			if (string.IsNullOrEmpty(element.ShownText()) || !element.enabled || element.EffectiveAlpha() <= 0)
			{
				continue;
			}
			Vector2 position = element.ScreenPosition();
			element.m_screenPosition = position;
			if (position.x < 0 || position.x > blindGUIParentElement.screenWidth || position.y < 0 || position.y > blindGUIParentElement.screenHeight)
			{
				continue;
			}
			visible.Add(element);
		}
		// OrderBy is stable, so equal positions keep creation order.
		return visible.OrderBy(e => e.m_screenPosition.y).ThenBy(e => e.m_screenPosition.x).ToList();
	}
}
