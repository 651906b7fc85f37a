using UnityEngine;

/// <summary>
/// A bomb thrown in mashy-smashy operations (PlayerControl.bombPrefab). It leaves the hero's head the
/// way the player steers (the movement keys, turned by the camera as the hero's own movement is; with
/// no key held, the way the hero last moved), carried by the hero's own speed, falls under gravity,
/// and breaks the tile it lands on through GodControl.BreakTile: the furniture it hits (layer 8), or
/// the floor tile under it.
/// </summary>
[System.Serializable]
public class BombControl : MonoBehaviour {
	public float throwSpeed = 3;
	public float throwUpSpeed = 2;
	public float gravity = 15;
	public GameObject explodeEffect;
	
	[HideInInspector]
	public Rigidbody hero;
	
	private Vector3 velocity;
	private bool thrown;
	private Vector2 dir;
	
	// Aimed when it is made, in the frame the throw key is down (its first Update comes a frame
	// later, when the keys may be up).
	public virtual void Awake() {
		dir = PlayerControl.movementDirection;
		float angle = 0;
		if (CameraControl.cameraScript != null)
			angle = CameraControl.cameraScript.goalRot*Mathf.PI/180;
		// movementDirection trails the hero's travel by half a unit: a hero pressed against the
		// furniture it aims at has not travelled toward it, so the keys held give the aim.
		float steer = Mathf.Atan2(cInput.GetAxisRaw("Vertical"), cInput.GetAxisRaw("Horizontal")) - angle;
		if (cInput.GetAxisRaw("Horizontal") != 0 || cInput.GetAxisRaw("Vertical") != 0)
			dir = new Vector2(Mathf.Cos(steer), Mathf.Sin(steer));
		else if (dir.magnitude < 0.5f) {
			// Never moved: the bomb goes the way the camera faces.
			dir = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
		}
	}
	
	public virtual void Update() {
		if (!thrown) {
			thrown = true;
			velocity = new Vector3(dir.x, 0, dir.y)*throwSpeed + Vector3.up*throwUpSpeed;
			if (hero != null)
				velocity += new Vector3(hero.velocity.x, 0, hero.velocity.z);
		}
		if (Time.deltaTime == 0)
			return;
		
		velocity.y -= gravity*Time.deltaTime;
		Vector3 from = transform.position;
		Vector3 to = from + velocity*Time.deltaTime;
		RaycastHit hit = new RaycastHit();
		if (Physics.Linecast(from, to, out hit, 256)) {
			// The hit point lies on the face it hit (the top or a side); a little way into that face is
			// inside the piece's tile. Pushing along the flight instead carries a top hit near the far
			// edge over into the next tile.
			Land(hit.point - hit.normal*0.15f);
		} else if (to.y <= 0) {
			Land(to);
		} else
			transform.position = to;
	}
	
	private void Land(Vector3 point) {
		GodControl.BreakTile(new Vector2(Mathf.Floor(point.x), Mathf.Floor(point.z)));
		if (explodeEffect != null)
			Instantiate(explodeEffect, new Vector3(point.x, Mathf.Max(point.y, 0), point.z), Quaternion.identity);
		Destroy(gameObject);
	}
}
