using System;
using UnityEngine;

[Serializable]
public class HeightFogControl : MonoBehaviour
{
	public UnityEngine.Transform myFog;

	public float fogHeight;

	public virtual void Start()
	{
		// Dividing by the parent's y scale converts the world fog height into local scale.
		float localFogHeight = 1f / transform.localScale.y * fogHeight;
		Vector3 v3 = myFog.localScale;
		v3.y = localFogHeight;
		myFog.localScale = v3;
		float yOffset = -0.5f;
		Vector3 v3_2 = myFog.localPosition;
		v3_2.y = yOffset;
		myFog.localPosition = v3_2;
		// The fog is then lifted by half its world height so its base sits where the offset placed
		// it.
		float newFogHeight = myFog.position.y + (myFog.localScale.y * transform.localScale.y / 2f);
		Vector3 v3_3 = myFog.position;
		v3_3.y = newFogHeight;
		myFog.position = v3_3;
	}
}
