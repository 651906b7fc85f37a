/*
 * At Start, scales and moves the fog transform so that it is fogHeight world units tall and its
 * bottom sits at this object's lower edge.
 */
using System;
using UnityEngine;

[Serializable]
public class HeightFogControl : MonoBehaviour
{
	public UnityEngine.Transform myFog;

	public float fogHeight;

	public virtual void Start()
	{
		// Divides out this object's y scale: a scale of 10 and a fogHeight of 4 give a local scale
		// of 0.4, which is 4 world units.
		float localFogHeight = 1f / transform.localScale.y * fogHeight;
		Vector3 fogScale = myFog.localScale;
		fogScale.y = localFogHeight;
		myFog.localScale = fogScale;
		float yOffset = -0.5f;
		Vector3 fogLocalPosition = myFog.localPosition;
		fogLocalPosition.y = yOffset;
		myFog.localPosition = fogLocalPosition;
		// Raises the fog by half its world height, 0.4 × 10 / 2 = 2, so its base rests on the
		// point set above.
		float newFogHeight = myFog.position.y + (myFog.localScale.y * transform.localScale.y / 2f);
		Vector3 fogPosition = myFog.position;
		fogPosition.y = newFogHeight;
		myFog.position = fogPosition;
	}
}
