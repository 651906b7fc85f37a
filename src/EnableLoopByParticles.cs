/*
 * Mutes an audio source while its particle system emits nothing, and otherwise restores the volume
 * it had at Start.
 */
using System;
using UnityEngine;

[Serializable]
public class EnableLoopByParticles : MonoBehaviour
{
	public AudioSource myAudioSource;

	public ParticleSystem myParticleSystem;

	private float startingVolume;

	public virtual void Start()
	{
		// Read once, so it must be set before Start runs.
		startingVolume = myAudioSource.volume;
	}

	public virtual void Update()
	{
		if (myParticleSystem.emissionRate == 0)
		{
			myAudioSource.volume = 0f;
		}
		else
		{
			myAudioSource.volume = startingVolume;
		}
	}
}
