using UnityEngine;

/// <summary>
/// The main camera, looking down at the hero from behind at an angle. goalRot is its heading in
/// degrees (0 looks along +z); the hero's movement input is turned by it. The "Camera" axis (Z and C)
/// and the mouse (scaled by ControllerControl.mouseSensitivity) turn it, and the camera eases round
/// to it. shake, added to by hits and explosions, jolts the camera and dies away. On the boss floor
/// the camera first looks at the boss while bossIntroTimer runs from 0 to 1 (the hero cannot move
/// until 0.9), then swings over to the hero; on other floors bossIntroTimer is 1 from the start.
/// In first-person operations fpsCam rides the hero's head.
/// </summary>
[System.Serializable]
public class CameraControl : MonoBehaviour {
	public Camera cam;
	public Camera bossCam;
	public Camera fpsCam;
	public float distance = 6;
	public float height = 8;
	public float turnSpeed = 120;
	public float mouseTurnSpeed = 5;
	public float rotationSmooth = 8;
	public float followSmooth = 10;
	public float bossIntroTime = 4;
	
	[HideInInspector]
	public Transform target;
	[HideInInspector]
	public float goalRot;
	
	[System.NonSerialized]
	public static CameraControl cameraScript;
	[System.NonSerialized]
	public static float shake;
	[System.NonSerialized]
	public static float bossIntroTimer = 1;
	[System.NonSerialized]
	public static bool tripodMode;
	
	private float rot;
	private Vector3 focus;
	private bool placed;
	
	public virtual void Awake() {
		cameraScript = this;
		if (cam == null)
			cam = (Camera)GetComponent(typeof(Camera));
		shake = 0;
		tripodMode = false;
		bossIntroTimer = 1;
	}
	
	public virtual void Start() {
		rot = goalRot;
		if (GodControl.endingLevel == 2 && GodControl.cBoss != null)
			bossIntroTimer = 0;
	}
	
	public virtual void LateUpdate() {
		if (target == null)
			return;
		if (!GodControl.paused) {
			goalRot += cInput.GetAxisRaw("Camera")*turnSpeed*Time.deltaTime;
			goalRot += Input.GetAxis("Mouse X")*mouseTurnSpeed*(1 + ControllerControl.mouseSensitivity);
		}
		rot = Mathf.Lerp(rot, goalRot, rotationSmooth*Time.deltaTime);
		
		Vector3 goalFocus = target.position;
		if (bossIntroTimer < 1) {
			bossIntroTimer += Time.deltaTime/bossIntroTime;
			if (bossIntroTimer > 1)
				bossIntroTimer = 1;
			// The boss holds the view for the first three quarters of the intro; then the view
			// swings to the hero.
			if (GodControl.cBoss != null)
				goalFocus = Vector3.Lerp(GodControl.cBoss.transform.position, target.position, Mathf.Clamp01((bossIntroTimer - 0.75f)/0.25f));
		}
		if (!placed) {
			placed = true;
			focus = goalFocus;
		}
		focus = Vector3.Lerp(focus, goalFocus, followSmooth*Time.deltaTime);
		
		float angle = rot*Mathf.PI/180;
		Vector3 position = focus + new Vector3(-Mathf.Sin(angle)*distance, height, -Mathf.Cos(angle)*distance);
		if (shake > 0) {
			position += Random.insideUnitSphere*(shake*0.03f);
			// Shake halves about every tenth of a second.
			shake = Mathf.Lerp(shake, 0, 7*Time.deltaTime);
			if (shake < 0.01f)
				shake = 0;
		}
		transform.position = position;
		transform.rotation = Quaternion.Euler(Mathf.Atan2(height, distance)*180/Mathf.PI, rot, 0);
		
		if (fpsCam != null) {
			bool fpsMode = LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.fpsMode;
			fpsCam.enabled = fpsMode;
			if (fpsMode && PlayerControl.headLocation != null) {
				fpsCam.transform.position = PlayerControl.headLocation.position;
				fpsCam.transform.rotation = Quaternion.Euler(10, rot, 0);
			}
		}
	}
}
