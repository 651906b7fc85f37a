using UnityEngine;

/// <summary>
/// The stun trap the hero drops (PlayerControl.trapPrefab, tagged PlayerTrap). GodControl sets it off
/// when a guard or thief comes near and spawns explodeEffect in its place; on the boss level it also
/// removes a trap once killTimer passes 7 seconds. A guard's shot that hits the trap sets hitTimer and
/// hitVector, which jolt the trap's graphic away from the hit for a moment.
/// </summary>
[System.Serializable]
public class TrapControl : MonoBehaviour {
	public Transform trapGraphic;
	
	[HideInInspector]
	public float killTimer;
	[HideInInspector]
	public float hitTimer;
	[HideInInspector]
	public Vector3 hitVector;
	
	[System.NonSerialized]
	public static GameObject explodeEffect;
	
	private Vector3 graphicPosition;
	
	public virtual void Awake() {
		// Loaded here, before the first trap can go off.
		if (explodeEffect == null)
			explodeEffect = Resources.Load("Trap Explode") as GameObject;
		killTimer = 0;
		hitTimer = 0;
		if (trapGraphic != null)
			graphicPosition = trapGraphic.localPosition;
	}
	
	public virtual void Update() {
		killTimer += Time.deltaTime;
		
		if (hitTimer > 0) {
			// A hit fades out over a third of a second.
			hitTimer -= Time.deltaTime*3;
			if (hitTimer < 0)
				hitTimer = 0;
		}
		if (trapGraphic != null) {
			Vector3 push = new Vector3(hitVector.x, 0, hitVector.z);
			if (push.magnitude > 0)
				push = push.normalized;
			trapGraphic.localPosition = graphicPosition - push*(0.2f*hitTimer);
		}
	}
}
