/*
 * Breaks an object into particles shaped and colored like its mesh, then shrinks it into the hero.
 * Start caches the mesh and emits 100 hidden particles. On the second frame Update places each
 * particle on a random point of a random triangle and colors it from the texture, the same way
 * ObstacleSmash does. After 0.2 s the object drifts toward a point one unit above the hero,
 * shrinks, and darkens. Its lights lose range every frame, and it destroys itself once its scale
 * is near zero.
 */
using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]public class ObstacleSteal : MonoBehaviour {
	public Transform hero;
	public Light[] myLights;
	public float startingIntensity;
	
	public ParticleSystem particleEffect;
	public Texture2D paletteTexture;
	private MeshFilter meshFilter;
	private Vector3 [] verts;
	private Vector2[] uvs;
	private int[] triangles;
	private float sizeTimer;
	private Vector3 originalScale;
	private ParticleSystem myParticle;
	private int spawned;
	private ParticleSystem.Particle[] particles;
	
	public void  Start (){
		int i;
		
		originalScale = this.transform.localScale;
		
		meshFilter = this.gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
		if(meshFilter==null) {
			MeshFilter[] allMFs = null;
			allMFs = this.gameObject.GetComponentsInChildren<MeshFilter>();
			// Skips children whose name contains "Shine", so the highlight overlay isn't the mesh
			// that gets sampled.
			for(i=0; i<allMFs.Length; i++)
				if(allMFs[i].gameObject.name.IndexOf("Shine")==-1) {
					meshFilter = allMFs[i];
					break;
				}
		}
		meshFilter.renderer.enabled = true;
		
		paletteTexture = meshFilter.renderer.material.mainTexture as Texture2D;
		verts = meshFilter.mesh.vertices;
		uvs = meshFilter.mesh.uv;
		triangles = meshFilter.mesh.triangles;
		
		myParticle = Instantiate(particleEffect, this.transform.position, Quaternion.identity) as ParticleSystem;
		
		GadgetScannerControl g = null;
		g = this.gameObject.GetComponent(typeof(GadgetScannerControl)) as GadgetScannerControl;
		if(g!=null)
			g.activated = false;
		
		
		// The lights are kept rather than destroyed; Update shrinks their range instead.
		myLights = this.gameObject.GetComponentsInChildren<Light>();
		
		// A fixed 100 particles, matching the buffer size.
		myParticle.Emit(100);
		particles = new ParticleSystem.Particle[100];
		myParticle.renderer.enabled = false;
	}
	public void  Update (){
		int i;
		Vector2 pixelUV;
		
		int j;
		float k;
		
		int[] nextTri = null;
		
		float blend;
		Vector3 pointPos;
		
		spawned++;
		
		// Placement waits for the second frame, after the particles emitted in Start exist.
		if(spawned==2) {
			int particleCount = myParticle.GetParticles(particles);
			Color newColor = new Color();
			
			for(i=0; i<particleCount; i++) {
				j = (int)Mathf.Floor(Mathf.Pow(UnityEngine.Random.value, 1)*triangles.Length/3);
				nextTri = new int[] {triangles[j*3], triangles[j*3+1], triangles[j*3+2]};
				
				blend = UnityEngine.Random.value;
				pointPos = Vector3.Lerp(verts[nextTri[0]], verts[nextTri[1]], blend);
				pixelUV = Vector2.Lerp(uvs[nextTri[0]], uvs[nextTri[1]], blend);
				blend = UnityEngine.Random.value;
				pointPos = Vector3.Lerp(pointPos, verts[nextTri[2]], blend);
				pixelUV = Vector2.Lerp(pixelUV, uvs[nextTri[2]], blend);
				
				if(paletteTexture!=null)
					newColor = paletteTexture.GetPixel((int)(paletteTexture.width*pixelUV.x), (int)(paletteTexture.height*pixelUV.y))*UnityEngine.Random.Range(0.7f, 1f);
				else
					newColor = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
				newColor.a = 1;
				particles[i].color = newColor;
				particles[i].position = meshFilter.transform.TransformPoint(pointPos);
			}
			myParticle.SetParticles(particles, particleCount);
			myParticle.renderer.enabled = true;
		}
		
		sizeTimer += Time.deltaTime;
		
		if(sizeTimer>0.2f) {
			// k ramps from 0 to 1 over a third of a second after the 0.2 s delay. At sizeTimer
			// 0.35, k is 0.45.
			k = (sizeTimer-0.2f)*3;
			if(k >1.0f)
				k=1.0f;
			// The move eases toward the hero at a rate that grows with k.
			this.transform.position = Vector3.Lerp(this.transform.position, hero.position + new Vector3(0, 1, 0), 3.5f*k*Time.deltaTime);
			// Scale shrinks by k cubed. At k = 0.45 it is about 91% of the original. At k = 1,
			// reached about 0.53 s in, the scale is exactly zero and the object is destroyed.
			this.transform.localScale = Vector3.Lerp(originalScale, Vector3.zero, k*k*k);
			
			// Darkens the material toward a dark red at rate 5 per second, except on a mesh tagged
			// "Shine".
			if(sizeTimer>0.15f
			&& meshFilter!=null
			&& meshFilter.renderer!=null && meshFilter.tag!="Shine")
				meshFilter.renderer.material.color = Color.Lerp(meshFilter.renderer.material.color, new Color(60.0f/255, 12.0f/255, 12.0f/255), 5*Time.deltaTime);
		}
		
		// Light ranges shrink from the very first frame at rate 15 per second.
		for(i=0; i<myLights.Length; i++)
			myLights[i].range = Mathf.Lerp(myLights[i].range, 0, 15*Time.deltaTime);
		
		if(sizeTimer<0.3f) {
			myParticle.enableEmission = false;
		} else {
			myParticle.enableEmission = false;
		} if(this.transform.localScale.x<0.01f)
			Destroy(this.gameObject);
	}
}
