using UnityEngine;

/// <summary>
/// The gate across the middle of the first ending floor. Gadgets do not work on that floor: using one
/// sets doFlash, and the gate answers with a flash of its light and a flicker of its renderers.
/// </summary>
[System.Serializable]
public class EndingGateControl : MonoBehaviour {
	public Light flashLight;
	public float flashIntensity = 4;
	
	[System.NonSerialized]
	public static bool doFlash;
	
	private float flashTimer;
	private Renderer[] renderers;
	
	public virtual void Awake() {
		doFlash = false;
		flashTimer = 0;
		renderers = GetComponentsInChildren<Renderer>();
		if (flashLight != null)
			flashLight.intensity = 0;
	}
	
	public virtual void Update() {
		if (doFlash) {
			doFlash = false;
			flashTimer = 1;
		}
		if (flashTimer > 0) {
			// A flash lasts half a second.
			flashTimer -= Time.deltaTime*2;
			if (flashTimer < 0)
				flashTimer = 0;
		}
		if (flashLight != null)
			flashLight.intensity = flashIntensity*flashTimer;
		for (int i = 0; i < renderers.Length; i++)
			renderers[i].enabled = !(Random.value < flashTimer*0.5f);
	}
}
