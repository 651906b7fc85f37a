/*
 * Drives a spark light's intensity and the particle emission rate from one curve over time, and
 * keeps the light off whenever the lighting option is below 3.
 */
using UnityEngine;

[System.Serializable]
public class SparkLightControl : MonoBehaviour {
	public Light myLight;
	public ParticleSystem mySparks;
	public AnimationCurve lightCurve;
	private float timer;
	
	public void Start() {
		if ( VideoOptionsControl.GetValue("lighting") < 3 ) myLight.enabled = false;
	}
	
	public void Update() {
		if ( VideoOptionsControl.GetValue("lighting") < 3 ) myLight.enabled = false; else myLight.enabled = true;
		
		// Curve time advances one unit every 7 seconds, and emission is the curve value times 60
		// particles per second.
		timer += Time.deltaTime/7.0f;
		
		myLight.intensity = lightCurve.Evaluate(timer);
		mySparks.emissionRate = lightCurve.Evaluate(timer)*60;
	}
}
