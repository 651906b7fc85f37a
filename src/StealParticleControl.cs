/*
 * Each physics step adds a small random jitter to every live particle's velocity in
 * particleObject. After 0.3 s it also pulls each particle toward PlayerControl.headLocation. The
 * buffer holds 100 particles, so any beyond that are not read or written back.
 */
using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]public class StealParticleControl : MonoBehaviour {
	public ParticleSystem particleObject;
	private ParticleSystem.Particle[] particles;
	
	private ParticleSystem.Particle cPart;
	private Transform hero;
	private float attractTimer;
	public void  Start (){
		hero = GameObject.FindWithTag("Player").transform;
		particles = new ParticleSystem.Particle[100];
	}
	public void  FixedUpdate (){
		int i;
		int particleCount = particleObject.GetParticles(particles);
		// Time.deltaTime inside FixedUpdate returns the fixed step, so this timer counts physics
		// time.
		attractTimer += Time.deltaTime;
		Vector3 dir = new Vector3();
		for(i=0; i<particleCount; i++) {
			particles[i].velocity = particles[i].velocity + UnityEngine.Random.insideUnitSphere*0.2f;
			if(attractTimer>0.3f) {
				dir = PlayerControl.headLocation.position - particles[i].position;
				// The pull is 2.5 × distance × a random factor each step, so distant particles
				// speed up harder and the random factor spreads their arrival.
				particles[i].velocity += dir*2.5f*UnityEngine.Random.value + UnityEngine.Random.insideUnitSphere*0.2f;
			}
		} if(particleCount>0)
			particleObject.SetParticles(particles, particleCount);
	}
}
