/*
 * Adds a highlight material to an object's renderer and drives its "_Highlight" color every frame.
 * While lifeTime is above zero, Update counts it down and eases the highlight alpha up toward
 * 0.75. At zero, the alpha eases back down, the extra material is removed and the component
 * destroys itself. Both lifeTime and failTimer are public, so other code can set them to keep the
 * glow up or to flash it red.
 */
using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]public class FurnitureShineControl : MonoBehaviour {
	public Color myColor;
	public Color failedPickupColor;
	public int lifeTime;
	/// <summary>
	/// Blend weight from myColor toward failedPickupColor. It decays by 1.5 per second and is
	/// clamped at 0. Color.Lerp clamps its weight to 0..1, so any value above 1 shows pure red
	/// until it falls below 1.
	/// </summary>
	public float failTimer;
	private float myAlpha;
	
	[System.NonSerialized]
	public static Material shineMaterial;
	private Color cColor;
	private Renderer myOriginalRenderer;
	private Renderer myRenderer;
	private GameObject myRendererObject;
	private MeshFilter myMeshFilter;
	public void  Start (){
		myColor = new Color(110.0f/255, 150.0f/255,110.0f/255);
		failedPickupColor = new Color(255.0f/255, 0, 0);
		if(shineMaterial == null)
			shineMaterial = Resources.Load("Furniture Highlighter") as Material;
		
		lifeTime = 3;
		
		int i;
		if(this.renderer != null)
			myOriginalRenderer = this.renderer;
		else
			myOriginalRenderer = GetComponentInChildren(typeof(Renderer)) as Renderer;
		
		// The original material stays at index 0 and the shine material sits at index 1. Update
		// writes only to index 1 and later restores a one-element array before destroying the
		// component.
		myOriginalRenderer.materials = new Material[] {myOriginalRenderer.material, shineMaterial};
		
		// The highlight starts black so it is invisible until Update fades the alpha in.
		myOriginalRenderer.materials[1].SetColor("_Highlight", Color.black);
	}
	public void  Update (){
		myOriginalRenderer.enabled = true;
		
		cColor = Color.Lerp(myColor, failedPickupColor, failTimer);
		// Once lifeTime hits zero, the alpha eases toward 0 at rate 10 per second until it drops
		// below 0.01.
		if(lifeTime==0) {
			myAlpha = Mathf.Lerp(myAlpha, 0, Time.deltaTime*10);
			myOriginalRenderer.materials[1].SetColor("_Highlight", cColor*myAlpha);
			
			if(myAlpha<0.01f) {
				myOriginalRenderer.materials = new Material[]{myOriginalRenderer.materials[0]};
				Destroy(this);
			}
		} else {
			lifeTime--;
			// In tripod mode the alpha is not raised, so the highlight stays at whatever level it
			// already had.
			if(!CameraControl.tripodMode)
				myAlpha = Mathf.Lerp(myAlpha, 0.75f, Time.deltaTime*8);
			myOriginalRenderer.materials[1].SetColor("_Highlight", cColor*myAlpha);
		}
		failTimer -= Time.deltaTime*1.5f;
		if(failTimer<0)
			failTimer=0;
		// Under the VertexLit rendering path the highlight is stripped at once, in any state.
		if(Camera.main.renderingPath == RenderingPath.VertexLit) {
			myOriginalRenderer.materials = new Material[]{myOriginalRenderer.materials[0]};
			Destroy(this);
		}
	}
}
