using UnityEngine;

/// <summary>
/// A bomb thrown in mashy-smashy operations (PlayerControl.bombPrefab). It leaves the hero's head in
/// the direction the hero is moving, carried by the hero's own speed, falls under gravity, and breaks
/// the tile it lands on through GodControl.BreakTile: the furniture it hits (layer 8), or the floor
/// tile under it.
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
	
	public virtual void Update() {
		if (!thrown) {
			thrown = true;
			Vector2 dir = PlayerControl.movementDirection;
			if (dir.magnitude < 0.5f) {
				// Standing still throws the bomb the way the camera faces.
				float angle = 0;
				if (CameraControl.cameraScript != null)
					angle = CameraControl.cameraScript.goalRot*Mathf.PI/180;
				dir = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
			}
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
			// The hit point lies on the surface; a little further along lands inside the piece's tile.
			Vector3 flat = new Vector3(velocity.x, 0, velocity.z);
			if (flat.magnitude > 0)
				flat = flat.normalized;
			Land(hit.point + flat*0.15f);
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
