/*
 * Draws a full-screen box whose alpha is the static flashAlpha; other code raises flashAlpha, and
 * Update fades it out at fadeSpeed per second.
 */
using UnityEngine;

[System.Serializable]
public class TeleportFlashControl : MonoBehaviour {
	public float fadeSpeed;
	
	public GUIStyle flashStyle;
	
	[System.NonSerializedAttribute]
	public static float flashAlpha;
	
	public void Start() {
		flashAlpha = 0;
	}
	
	public void Update() {
		// Clamped at 0 so that OnGUI stops drawing; for example, alpha 1 with fadeSpeed 2 is gone
		// after half a second.
		if ( flashAlpha > 0 ) {
			flashAlpha -= Time.deltaTime*fadeSpeed;
			if ( flashAlpha < 0 ) flashAlpha = 0;
		}
	}
	
	public void OnGUI() {
		if ( flashAlpha > 0 ) {
			GUI.depth = 1;
			GUI.color = new Color( GUI.color.r, GUI.color.g, GUI.color.b, flashAlpha );
			GUI.Box( new Rect( 0, 0, Screen.width, Screen.height ), "", flashStyle );
		}
	}
}
