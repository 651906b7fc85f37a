// Stand-in for the blindGUI asset (retained-mode GUI), not the original: the base of every
// element. Elements nest by Transform parenting; an element's parent element is the first blindGUI
// element on the nearest ancestor object that has one. Nothing is drawn: positions and alphas are
// worked out so that the host can list the texts that would be seen (blindGUI.VisibleTextElements).
//
// Layout (this stand-in's own rule): the virtual screen is 1920x1080, x to the right, y down.
// An element sits at m_offset from an anchor point of its parent's frame. The frame of a layer
// is a 1920x1080 rectangle (the screen, for a layer with no parent element, moved by the
// layer's offset); the frame of any other element is the point it sits at. m_anchor picks the
// anchor point (a corner, an edge's middle or the centre) and offsets count inward from it: a
// right anchor counts x to the left, a bottom anchor counts y upward. So with a Bottom anchor,
// y = -150 is below the screen; with a Top anchor, y = -200 is above it.
using UnityEngine;

public enum blindGUIAnchor
{
	TopLeft,
	Top,
	TopRight,
	Left,
	Center,
	Right,
	BottomLeft,
	Bottom,
	BottomRight
}

[System.Serializable]
public class blindGUIParentElement : MonoBehaviour
{
	public const float screenWidth = 1920;
	public const float screenHeight = 1080;

	public Vector2 m_offset;

	/// <summary>This stand-in's own field: where m_offset is measured from (see the top of the file).</summary>
	public blindGUIAnchor m_anchor = blindGUIAnchor.TopLeft;

	/// <summary>Absolute position on the virtual screen, as last laid out (UpdateLayout, VisibleTextElements).</summary>
	[System.NonSerialized]
	public Vector2 m_screenPosition;

	/// <summary>The element's own alpha (1 for elements that have none).</summary>
	public virtual float OwnAlpha()
	{
		return 1;
	}

	/// <summary>The text the element shows (null for elements that show none).</summary>
	public virtual string ShownText()
	{
		return null;
	}

	/// <summary>The first blindGUI element on the nearest ancestor object that has one, or null.</summary>
	public blindGUIParentElement ParentElement()
	{
		Transform t = transform.parent;
		while (t != null)
		{
			blindGUIParentElement element = (blindGUIParentElement)t.GetComponent(typeof(blindGUIParentElement));
			if (element != null)
			{
				return element;
			}
			t = t.parent;
		}
		return null;
	}

	/// <summary>The absolute position on the virtual screen, worked out now from the parent chain.</summary>
	public Vector2 ScreenPosition()
	{
		Rect frame = ParentFrame();
		float ax = AnchorX(m_anchor);
		float ay = AnchorY(m_anchor);
		float x = frame.x + ax * frame.width + (ax == 1 ? -m_offset.x : m_offset.x);
		float y = frame.y + ay * frame.height + (ay == 1 ? -m_offset.y : m_offset.y);
		return new Vector2(x, y);
	}

	/// <summary>
	/// Own alpha times the alpha of every other blindGUI element on this object and on its ancestor
	/// objects, each alpha taken as 0..1.
	/// </summary>
	public float EffectiveAlpha()
	{
		float alpha = Clamp01(OwnAlpha());
		Transform t = transform;
		while (t != null && alpha > 0)
		{
			foreach (Component component in t.GetComponents(typeof(blindGUIParentElement)))
			{
				blindGUIParentElement element = component as blindGUIParentElement;
				if (element != null && !ReferenceEquals(element, this))
				{
					alpha *= Clamp01(element.OwnAlpha());
				}
			}
			t = t.parent;
		}
		return alpha;
	}

	/// <summary>
	/// Whether text is this element's label: a blindGUI text on this element's object or below it
	/// (the host uses it to mark the selected button).
	/// </summary>
	public bool IsLabelledBy(blindGUIParentElement text)
	{
		if (text == null)
		{
			return false;
		}
		Transform t = text.transform;
		while (t != null)
		{
			if (t == transform)
			{
				return true;
			}
			t = t.parent;
		}
		return false;
	}

	internal Rect ParentFrame()
	{
		blindGUIParentElement parent = ParentElement();
		if (parent == null)
		{
			return new Rect(0, 0, screenWidth, screenHeight);
		}
		blindGUILayer layer = parent as blindGUILayer;
		if (layer != null)
		{
			return layer.Frame();
		}
		Vector2 point = parent.ScreenPosition();
		return new Rect(point.x, point.y, 0, 0);
	}

	internal static float AnchorX(blindGUIAnchor anchor)
	{
		switch (anchor)
		{
			case blindGUIAnchor.Top:
			case blindGUIAnchor.Center:
			case blindGUIAnchor.Bottom:
				return 0.5f;
			case blindGUIAnchor.TopRight:
			case blindGUIAnchor.Right:
			case blindGUIAnchor.BottomRight:
				return 1;
			default:
				return 0;
		}
	}

	internal static float AnchorY(blindGUIAnchor anchor)
	{
		switch (anchor)
		{
			case blindGUIAnchor.Left:
			case blindGUIAnchor.Center:
			case blindGUIAnchor.Right:
				return 0.5f;
			case blindGUIAnchor.BottomLeft:
			case blindGUIAnchor.Bottom:
			case blindGUIAnchor.BottomRight:
				return 1;
			default:
				return 0;
		}
	}

	static float Clamp01(float value)
	{
		return value < 0 ? 0 : (value > 1 ? 1 : value);
	}
}
