/*
 * On Awake, adds a random tilt on every axis to each window. The spread comes from the current
 * building, or is random in 0..4 when there is none.
 */
using System;
using UnityEngine;

[Serializable]
public class ExteriorWallControl : MonoBehaviour
{
	public UnityEngine.Transform[] windows;

	public float jitterStrength;

	public virtual void Awake()
	{
		if (LevelControl.cBuilding != null)
		{
			jitterStrength = LevelControl.cBuilding.windowJitter;
		}
		else
		{
			jitterStrength = UnityEngine.Random.Range(0f, 4f);
		}
		for (int i = 0; i < windows.Length; i++)
		{
			// The offset adds to the existing angles; a strength of 2 gives each axis an extra
			// value between -2 and 2 degrees.
			windows[i].localEulerAngles += new Vector3(UnityEngine.Random.Range(-jitterStrength, jitterStrength), UnityEngine.Random.Range(-jitterStrength, jitterStrength), UnityEngine.Random.Range(-jitterStrength, jitterStrength));
		}
	}
}
