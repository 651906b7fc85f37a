/*
 * Replaces a smashed object with a particle burst shaped and colored like its mesh. Start shakes
 * the camera, finds the mesh, and caches its vertices, UVs and triangles. It then spawns and hides
 * a particle system and emits the particles. On the first Update each particle moves to a random
 * point on a random triangle, takes the texture color at that point's UV, and becomes visible. The
 * second Update destroys the object, while the separately instantiated particle system remains.
 */
using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]public class ObstacleSmash : MonoBehaviour {
	public Transform hero;
	public Light[] myLights;
	public float startingIntensity;
	
	public ParticleSystem particleEffect;
	public Texture2D paletteTexture;
	
	public Quaternion rotation;
	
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
		CameraControl.shake += 0.2f;
		
		int i;
		
		originalScale = this.transform.localScale;
		
		meshFilter = this.gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
		// Falls back to the first MeshFilter among the children; the loop always breaks on its
		// first pass.
		if(meshFilter==null) {
			MeshFilter[] allMFs = null;
			allMFs = this.gameObject.GetComponentsInChildren<MeshFilter>();
			for(i=0; i<allMFs.Length; i++) {
				meshFilter = allMFs[i];
				break;
			}
		}
		meshFilter.renderer.enabled = true;
		
		paletteTexture = meshFilter.renderer.material.mainTexture as Texture2D;
		verts = meshFilter.mesh.vertices;
		uvs = meshFilter.mesh.uv;
		triangles = meshFilter.mesh.triangles;
		
		myParticle = Instantiate(particleEffect, this.transform.position, rotation) as ParticleSystem;
		
		GadgetScannerControl g = null;
		g = this.gameObject.GetComponent(typeof(GadgetScannerControl)) as GadgetScannerControl;
		// Turns off any scanner label so it no longer draws over the wreck.
		if(g!=null)
			g.activated = false;
		
		
		myLights = this.gameObject.GetComponentsInChildren<Light>();
		for(i=0; i<myLights.Length; i++)
			Destroy(myLights[i]);
		
		int particleCount;
		// With a TileTracker the count is 40 plus 10 per tile, capped at 100: 3 tiles give 70 and
		// 8 give 100. Without one it is 40 to 79, because the int Range excludes its upper bound.
		var steal = this.gameObject.GetComponent(typeof(TileTracker)) as TileTracker;
		if(steal!=null)
			particleCount = Mathf.Min(40+steal.tiles.Length*10, 100);
		else
			particleCount = UnityEngine.Random.Range(40, 80);
		
		myParticle.Emit(particleCount);
		particles = new ParticleSystem.Particle[particleCount];
		// The particles exist now but stay hidden with emission off, so Update can place them
		// before they are ever seen.
		myParticle.renderer.enabled = false;
		myParticle.enableEmission = false;
	}
	public void  Update (){
		int i;
		Vector2 pixelUV;
		
		int j;
		int k;
		int[] nextTri = null;
		float blend;
		Vector3 pointPos = Vector3.zero;
		
		// Frame counter: frame 1 places the particles and frame 2 destroys the object.
		spawned++;
		
		if(spawned==1) {
			// Returns the number of particles actually alive, which may be fewer than the buffer
			// holds.
			int particleCount = myParticle.GetParticles(particles);
			Color newColor = new Color();
			
			for(i=0; i<particleCount; i++) {
				if(meshFilter!=null) {
					// Picks triangle j; its three vertex indices are triangles[3j] to
					// triangles[3j+2].
					j = (int)Mathf.Floor(Mathf.Pow(UnityEngine.Random.value, 1)*triangles.Length/3);
					nextTri = new int[] {triangles[j*3], triangles[j*3+1], triangles[j*3+2]};
					
					blend = UnityEngine.Random.value;
					// Two lerps give a point inside the triangle: first along edge 0–1, then
					// toward vertex 2. For example, blends of 0.5 and 0.5 weight the vertices 25%,
					// 25% and 50%. The UVs use the same weights, so the color matches the point.
					pointPos = Vector3.Lerp(verts[nextTri[0]], verts[nextTri[1]], blend);
					pixelUV = Vector2.Lerp(uvs[nextTri[0]], uvs[nextTri[1]], blend);
					blend = UnityEngine.Random.value;
					pointPos = Vector3.Lerp(pointPos, verts[nextTri[2]], blend);
					pixelUV = Vector2.Lerp(pixelUV, uvs[nextTri[2]], blend);
					
					// The sampled color is darkened to a random 70–100%. Without a texture the
					// color is fully random.
					if(paletteTexture!=null)
						newColor = paletteTexture.GetPixel((int)(paletteTexture.width*pixelUV.x), (int)(paletteTexture.height*pixelUV.y))*UnityEngine.Random.Range(0.7f, 1f);
					else
						newColor = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
				} newColor.a = 1;
				particles[i].color = newColor;
				// Converts mesh-local to world space using the mesh's own transform.
				particles[i].position = meshFilter.transform.TransformPoint(pointPos);
			}
			myParticle.renderer.enabled = true;
			myParticle.SetParticles(particles, particleCount);
		} else if(spawned==2)
			Destroy(this.gameObject);
	}
}
