/*
 * Each frame, turns the listener to match the main camera and sets the master volume: silent while
 * paused, otherwise fading with screen transitions.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioListenerControl : MonoBehaviour
{
	public AudioListener myAudioListener;

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		transform.rotation = Camera.main.transform.rotation;
		if (GodControl.paused)
		{
			AudioListener.volume = 0f;
		}
		else
		{
			// With transitionAlpha 0.2 and soundsVolume 1, the volume is 0.8 × 0.5 = 0.4.
			AudioListener.volume = Mathf.Clamp01(1f - TransitionControl.transitionAlpha) * 0.5f * AudioOptionsControl.soundsVolume;
		}
	}
}
