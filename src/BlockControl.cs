using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A block from the blocks gadget (on blockPrefab), or a gadget box dropped by the hero (added by
/// GodControl.PlaceBlock). It takes its tile at once, so the map, tileObjects and openTiles know it
/// is there, but its graphic hangs above the hero and its colliders stay off until the hero has moved
/// off the tile. Then the graphic eases down onto the floor by placementSmooth, fallSound plays,
/// myLight comes on and the colliders return, so it can be hidden behind, eaten or picked up.
/// A block counts as a low wall worth no food; a box as a gadget tile.
/// </summary>
[System.Serializable]
public class BlockControl : MonoBehaviour {
	public float placementSmooth = 10;
	public Transform myGraphic;
	public AudioSource fallSound;
	public Light myLight;
	
	[HideInInspector]
	public Transform hero;
	
	private bool landed;
	private bool started;
	private Vector2 tile;
	private Collider[] colliders;
	
	// Height above its resting place at which the graphic waits for the hero to leave.
	private static float hangHeight = 4;
	
	public virtual void Start() {
		int i;
		started = true;
		tile = new Vector2(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.z));
		bool isBox = GetComponent(typeof(GadgetBoxControl)) != null;
		
		if (isBox)
			GodControl.map[(int)tile.x, (int)tile.y] = "gadget";
		else {
			GodControl.map[(int)tile.x, (int)tile.y] = "low wall";
			if (GetComponent(typeof(TileTracker)) == null) {
				TileTracker tracker = (TileTracker)gameObject.AddComponent(typeof(TileTracker));
				tracker.tiles = new Vector2[] {tile};
				tracker.value = 0;
			}
		}
		GodControl.tileObjects[(int)tile.x, (int)tile.y, 0] = gameObject;
		i = GodControl.openTiles.IndexOf(tile);
		if (i != -1)
			GodControl.openTiles.RemoveAt(i);
		
		if (myGraphic != null)
			myGraphic.localPosition = new Vector3(myGraphic.localPosition.x, hangHeight, myGraphic.localPosition.z);
		if (myLight != null)
			myLight.enabled = false;
		colliders = gameObject.GetComponentsInChildren<Collider>();
		for (i = 0; i < colliders.Length; i++)
			colliders[i].enabled = false;
	}
	
	public virtual void Update() {
		if (landed || !started)
			return;
		// The hero is out of the way once it no longer overlaps the tile.
		if (hero != null && Mathf.Abs(hero.position.x - (tile.x + 0.5f)) < 0.9f && Mathf.Abs(hero.position.z - (tile.y + 0.5f)) < 0.9f)
			return;
		
		float height = 0;
		if (myGraphic != null) {
			height = Mathf.Lerp(myGraphic.localPosition.y, 0, placementSmooth*Time.deltaTime);
			if (height < 0.02f)
				height = 0;
			myGraphic.localPosition = new Vector3(myGraphic.localPosition.x, height, myGraphic.localPosition.z);
		}
		if (height == 0) {
			landed = true;
			if (fallSound != null)
				fallSound.Play();
			if (myLight != null)
				myLight.enabled = true;
			for (int i = 0; i < colliders.Length; i++)
				if (colliders[i] != null)
					colliders[i].enabled = true;
		}
	}
}
