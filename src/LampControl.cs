/*
 * Sets the light's color once at start, either to a random palette color or to the carpet color.
 * It then blends that color toward white by lerpFactor, so 0.6 means 60% white.
 */
using UnityEngine;

using Boo.Lang;

[System.Serializable]public class LampControl : MonoBehaviour {
	public float lerpFactor = 0.6f;
	public bool matchCarpet;
	
	[HideInInspector]
	public Color myColor;
	public void  Start (){
		if(!matchCarpet)
			myColor = GodControl.paletteColors[UnityEngine.Random.Range(0, GodControl.paletteColors.Length)];
		else
			myColor = GodControl.carpetColor;
		myColor = Color.Lerp(myColor, Color.white, lerpFactor);
		this.light.color = myColor;
	}
}
