/*
 * On Awake, gives the audio source one random pitch between minPitch and maxPitch.
 */
using System;
using UnityEngine;

[Serializable]
public class RandomPitchControl : MonoBehaviour
{
	public AudioSource myAudioSource;

	public float minPitch;

	public float maxPitch;

	public virtual void Awake()
	{
		myAudioSource.pitch = UnityEngine.Random.Range(minPitch, maxPitch);
	}
}
