/*
 * Drives a pad's light beam through the "green", "red" and "off" modes set in the public mode
 * field. Each frame it scrolls the beam texture and detects a mode change that starts a flicker.
 * Then, unless the game is paused, it sets the light color, intensity, beam tint, spin and stretch
 * for the current mode. The activation effect prefab is loaded once and shared by every pad.
 */
using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]public class SequencePadControl : MonoBehaviour {
	public string mode;
	public Renderer lightRenderer;
	public Color redLight;
	public Color greenLight;
	public Light myLight;
	
	/// <summary>
	/// Starting as "green" means a pad that begins green doesn't flicker, while one that begins red
	/// or off reacts on its first frame.
	/// </summary>
	private string oldMode = "green";
	private float flickerTimer;
	
	[System.NonSerialized]
	public static GameObject activateEffect;
	public void  Start (){
		if(activateEffect==null)
			activateEffect = Resources.Load("Sequence Particles") as GameObject;
	}
	public void  Update (){
		Color newColor = new Color();
		
		Vector2 offset = lightRenderer.material.mainTextureOffset;
		offset.y = lightRenderer.material.mainTextureOffset.y - Time.deltaTime*0.5f;
		lightRenderer.material.mainTextureOffset = offset;
		// Wraps the offset back into 0..1, for example -0.02 becomes 0.98.
		while(lightRenderer.material.mainTextureOffset.y<0) {
			offset = lightRenderer.material.mainTextureOffset;
			offset.y = lightRenderer.material.mainTextureOffset.y+1;
			lightRenderer.material.mainTextureOffset = offset;
		}
		
		if(mode != oldMode) {
			// Red starts the flicker at 1 and off at 0.5. The timer drops by 0.5 per second, so
			// these last 2 s and 1 s.
			oldMode = mode;
			
			if(mode=="red")
				flickerTimer = 1;
			else if(mode=="off") {
				// Switching off also spawns the effect 0.2 above the pad, rotated -90 degrees
				// about x.
				flickerTimer = 0.5f;
				Instantiate(activateEffect, transform.position+Vector3.up*0.2f, Quaternion.Euler(-90, 0, 0));
			}
		} if(flickerTimer>0) {
			flickerTimer -= Time.deltaTime*0.5f;
			if(flickerTimer<0)
				flickerTimer=0;
		}
		newColor = new Color();
		// Only these three modes change anything; any other value leaves the light and beam as
		// they were. After the mode branch, the chance of hiding the beam this frame equals
		// flickerTimer, so it starts fully hidden and settles as the timer runs out.
		if(!GodControl.paused) {
			if(mode=="green") {
				myLight.color = greenLight;
				lightRenderer.enabled = true;
				
				// The tint eases toward the mode color while its alpha jitters randomly each
				// frame. Intensity is three times the alpha: 0.15–0.45 in green and 0.3–2.7 in
				// red.
				newColor = Color.Lerp(lightRenderer.material.GetColor("_TintColor"), greenLight, 3*Time.deltaTime);
				newColor.a = UnityEngine.Random.Range(0.05f, 0.15f);
				myLight.intensity = (newColor.a*3);
				
				lightRenderer.material.SetColor("_TintColor", newColor);
				
				Vector3 angles = lightRenderer.transform.eulerAngles;
				angles.y += Time.deltaTime*100;
				lightRenderer.transform.eulerAngles = angles;
				Vector3 scale = lightRenderer.transform.localScale;
				// The green beam stretches its z scale toward 40.
				scale.z = Mathf.Lerp(lightRenderer.transform.localScale.z, 40, 3*Time.deltaTime);
				lightRenderer.transform.localScale = scale;
			} else if(mode=="red") {
				myLight.color = redLight;
				lightRenderer.enabled = true;
				
				newColor = Color.Lerp(lightRenderer.material.GetColor("_TintColor"), redLight, 3*Time.deltaTime);
				newColor.a = UnityEngine.Random.Range(0.1f, 0.9f);
				myLight.intensity = newColor.a*3;
				
				lightRenderer.material.SetColor("_TintColor", newColor);
				
				Vector3 angles = lightRenderer.transform.eulerAngles;
				// Red spins at 500 degrees per second, against 100 in green.
				angles.y += Time.deltaTime*500;
				lightRenderer.transform.eulerAngles = angles;
			} else if(mode=="off") {
				myLight.intensity = 0;
				myLight.color = Color.black;
				lightRenderer.enabled = false;
			} if(UnityEngine.Random.value<flickerTimer)
				lightRenderer.enabled = false;
		}
	}
}
