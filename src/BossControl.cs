using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The boss of the campaign's last building (bossPrefab; also the "CLASSIC: Boss Run" operation).
/// It is a 2x2 piece: its position is the centre of its four tiles, bossTile the lowest corner. It
/// hunts the hero along Pathfinding.BossPath, only over tiles where Pathfinding.BossFits; when no
/// path leads closer it smashes the furniture in its way through GodControl.BreakTile. Its vacuum
/// catches a hero who comes in front of its mouth: the hero is pulled to vacuumTarget, which kills.
///
/// Stages (currentStage), each asking the player for one gadget, which the boss drops in a box
/// (GodControl.SpawnBossGadget) while the hero has none and no box of its is lying about
/// (spawnedBlock; smashing the box clears it):
/// 0  stun:   a hero caught by the vacuum while holding a stun is not pulled in: the boss eats the
///            stun instead (eatingStun), lets the hero go, is stunned, then goes to 1.
/// 1  blocks: smashing into a placed block (BreakTile refuses it) stuns the boss, then 2.
/// 2  stun:   the boss lets out thieves (currentThieves); a trap going off by the boss gives 3
///            (GodControl).
/// 3  stun:   the boss stands open; playerInsideOven while the hero is inside it, where dropping a
///            stun gives 4 (PlayerControl). The thieves leave.
/// 4          the stun goes off inside (GodControl removes traps by the boss) and the boss breaks
///            down, then 5.
/// 5          the boss is beaten; the hero leaves by the elevator.
/// While the hero holds the stage's gadget but it is not charged, fastForward speeds up the charge
/// that trickles in on this floor.
/// </summary>
[System.Serializable]
public class BossControl : MonoBehaviour {
	public AudioSource[] mowerSmashFurnitureSounds;
	public float moveSpeed = 1.5f;
	public float vacuumRange = 1.5f;
	public float contactDamage = 0.5f;
	public int maxThieves = 3;
	public float thiefInterval = 4;
	public float stunTime = 3;
	public float eatTime = 1.5f;
	public float breakdownTime = 3;
	
	[System.NonSerialized]
	public static int currentStage;
	[System.NonSerialized]
	public static int currentThieves;
	[System.NonSerialized]
	public static bool eatingStun;
	[System.NonSerialized]
	public static bool fastForward;
	[System.NonSerialized]
	public static bool playerInsideOven;
	[System.NonSerialized]
	public static bool spawnedBlock;
	[System.NonSerialized]
	public static Vector3 vacuumTarget;
	[System.NonSerialized]
	public static Vector3 vacuumEndVector;
	[System.NonSerialized]
	public static BossControl myScript;
	
	private Vector2 bossTile;
	private Vector2 nextTile;
	private Vector2 facing;
	private bool moving;
	private float moveProgress;
	private float waitTimer;
	private float stunTimer;
	private float eatTimer;
	private int stageAfterStun;
	private int lastStage;
	private float thiefTimer;
	private float breakdownTimer;
	private List<Transform> thieves = new List<Transform>();
	
	public virtual void Awake() {
		myScript = this;
		currentStage = 0;
		lastStage = 0;
		currentThieves = 0;
		eatingStun = false;
		fastForward = false;
		playerInsideOven = false;
		spawnedBlock = false;
		bossTile = new Vector2(Mathf.Round(transform.position.x) - 1, Mathf.Round(transform.position.z) - 1);
		float yaw = transform.eulerAngles.y*Mathf.PI/180;
		facing = new Vector2(Mathf.Round(Mathf.Sin(yaw)), Mathf.Round(Mathf.Cos(yaw)));
		stageAfterStun = -1;
		UpdateVacuum();
	}
	
	public virtual void Update() {
		if (currentStage != lastStage) {
			lastStage = currentStage;
			StartStage();
		}
		if (GodControl.levelStatus != "playing" || CameraControl.bossIntroTimer < 1)
			return;
		
		CountThieves();
		string needed = NeededGadget();
		SupplyGadget(needed);
		fastForward = needed != null && HasGadget(needed) && !HasChargedGadget(needed);
		
		Transform hero = GodControl.staticHero.transform;
		Vector2 heroXZ = new Vector2(hero.position.x, hero.position.z);
		Vector2 centre = new Vector2(transform.position.x, transform.position.z);
		
		if (currentStage == 3) {
			playerInsideOven = (heroXZ - centre).magnitude < 0.9f;
			return;
		}
		playerInsideOven = false;
		if (currentStage == 4) {
			breakdownTimer += Time.deltaTime;
			CameraControl.shake += Time.deltaTime*2;
			if (breakdownTimer > breakdownTime) {
				currentStage = 5;
				CameraControl.shake += 10;
			}
			return;
		}
		if (currentStage == 5)
			return;
		
		// Stages 0 to 2: the hunt.
		if (currentStage == 2) {
			thiefTimer += Time.deltaTime;
			if (thiefTimer > thiefInterval && currentThieves < maxThieves) {
				thiefTimer = 0;
				SpawnThief();
			}
		}
		if (eatTimer > 0) {
			eatTimer -= Time.deltaTime;
			if (eatTimer <= 0) {
				// The stun is eaten: the hero is let go and the boss is stunned.
				eatingStun = false;
				PlayerControl.vacuumDeath = false;
				stunTimer = stunTime;
				stageAfterStun = 1;
				CameraControl.shake += 3;
			}
			return;
		}
		if (stunTimer > 0) {
			stunTimer -= Time.deltaTime;
			if (stunTimer <= 0) {
				if (stageAfterStun != -1)
					currentStage = stageAfterStun;
				stageAfterStun = -1;
			}
			return;
		}
		
		UpdateVacuum();
		bool heroCatchable = PlayerControl.spawned && !PlayerControl.dead && PlayerControl.invisibility == 0 && !PlayerControl.teleporting;
		if (PlayerControl.vacuumDeath)
			return;
		if (heroCatchable && (heroXZ - new Vector2(vacuumTarget.x, vacuumTarget.z)).magnitude < vacuumRange) {
			PlayerControl.vacuumDeath = true;
			if (currentStage == 0)
				EatStun();
			return;
		}
		if (heroCatchable && Mathf.Abs(heroXZ.x - centre.x) < 1.2f && Mathf.Abs(heroXZ.y - centre.y) < 1.2f) {
			// Run over from the side or back.
			PlayerControl.health -= contactDamage*Time.deltaTime;
			PlayerControl.bossDamage = true;
		}
		
		if (moving) {
			moveProgress += moveSpeed*Time.deltaTime;
			if (moveProgress >= 1) {
				moveProgress = 1;
				moving = false;
				bossTile = nextTile;
			}
			Vector3 from = TileCentre(bossTile);
			Vector3 to = TileCentre(nextTile);
			transform.position = Vector3.Lerp(from, to, moving ? moveProgress : 1);
			return;
		}
		if (waitTimer > 0) {
			waitTimer -= Time.deltaTime;
			return;
		}
		Hunt(heroXZ - Vector2.one);
	}
	
	/// <summary>
	/// Takes one step toward the hero (goal is the lowest corner the boss would have with the hero
	/// at its centre): along BossPath if it leads closer, else straight on if the boss fits there,
	/// else it smashes what is in the way.
	/// </summary>
	private void Hunt(Vector2 goal) {
		Vector2 diff = goal - bossTile;
		if (diff.magnitude < 0.5f)
			return;
		if (diff.magnitude >= 3.5f) {
			TilePath path = Pathfinding.BossPath(bossTile, goal);
			if (path.tiles.Count > 1 && (path.tiles[path.tiles.Count - 1] - goal).magnitude < diff.magnitude) {
				Step(path.tiles[1] - bossTile);
				return;
			}
		}
		// The main direction first, then the other axis.
		Vector2 first;
		Vector2 second;
		if (Mathf.Abs(diff.x) >= Mathf.Abs(diff.y)) {
			first = new Vector2(Sign(diff.x), 0);
			second = new Vector2(0, Sign(diff.y));
		} else {
			first = new Vector2(0, Sign(diff.y));
			second = new Vector2(Sign(diff.x), 0);
		}
		if (Pathfinding.BossFits(bossTile + first)) {
			Step(first);
			return;
		}
		if (second != Vector2.zero && Pathfinding.BossFits(bossTile + second)) {
			Step(second);
			return;
		}
		if (Smash(first))
			return;
		if (second != Vector2.zero)
			Smash(second);
	}
	
	private void Step(Vector2 dir) {
		Face(dir);
		nextTile = bossTile + dir;
		moveProgress = 0;
		moving = true;
	}
	
	private void Face(Vector2 dir) {
		facing = dir;
		transform.rotation = Quaternion.Euler(0, Mathf.Atan2(dir.x, dir.y)*180/Mathf.PI, 0);
		UpdateVacuum();
	}
	
	/// <summary>
	/// Breaks the two tiles the boss would move into. False if the way is closed: the level edge, a
	/// permanent wall, or a placed block, which the boss cannot break. At stage 1 running into a
	/// placed block stuns the boss, which then moves on to stage 2.
	/// </summary>
	private bool Smash(Vector2 dir) {
		Vector2[] tiles;
		if (dir.x > 0)
			tiles = new Vector2[] {bossTile + new Vector2(2, 0), bossTile + new Vector2(2, 1)};
		else if (dir.x < 0)
			tiles = new Vector2[] {bossTile + new Vector2(-1, 0), bossTile + new Vector2(-1, 1)};
		else if (dir.y > 0)
			tiles = new Vector2[] {bossTile + new Vector2(0, 2), bossTile + new Vector2(1, 2)};
		else
			tiles = new Vector2[] {bossTile + new Vector2(0, -1), bossTile + new Vector2(1, -1)};
		int i;
		string tileType;
		for (i = 0; i < tiles.Length; i++) {
			if (tiles[i].x < 0 || tiles[i].y < 0 || tiles[i].x >= GodControl.levelWidth || tiles[i].y >= GodControl.levelHeight)
				return false;
			tileType = GodControl.map[(int)tiles[i].x, (int)tiles[i].y];
			if (tileType == "permawall" || tileType == "outside")
				return false;
		}
		Face(dir);
		bool blocked = false;
		for (i = 0; i < tiles.Length; i++) {
			// A stacked tile takes two breaks: the piece on top, then the one under it.
			for (int tries = 0; tries < 3 && GodControl.map[(int)tiles[i].x, (int)tiles[i].y] != "air"; tries++) {
				if (GodControl.tileObjects[(int)tiles[i].x, (int)tiles[i].y, 0] == null)
					break;
				if (!GodControl.BreakTile(tiles[i])) {
					blocked = true;
					break;
				}
			}
		}
		waitTimer = 0.4f;
		if (blocked && currentStage == 1) {
			stunTimer = stunTime;
			stageAfterStun = 2;
		}
		return !blocked;
	}
	
	/// <summary>
	/// At stage 0 a caught hero who holds a stun is saved by it: the boss takes the stun out of the
	/// inventory and eats it, holding the hero (not pulling) until it has done so.
	/// </summary>
	private void EatStun() {
		for (int i = 0; i < PlayerControl.inventory.Count; i++) {
			if (PlayerControl.inventory[i].type == "stun") {
				PlayerControl.inventory.RemoveAt(i);
				eatingStun = true;
				eatTimer = eatTime;
				return;
			}
		}
	}
	
	private void StartStage() {
		// Each stage asks for its own gadget, so a new box may be dropped.
		spawnedBlock = false;
		moving = false;
		transform.position = TileCentre(bossTile);
		if (currentStage == 3) {
			// The boss stands open, so the hero can get inside.
			Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
			for (int i = 0; i < colliders.Length; i++)
				colliders[i].enabled = false;
		} else if (currentStage == 4) {
			breakdownTimer = 0;
			playerInsideOven = false;
		} else if (currentStage == 5)
			fastForward = false;
	}
	
	private string NeededGadget() {
		if (currentStage == 1)
			return "blocks";
		if (currentStage == 0 || currentStage == 2 || currentStage == 3)
			return "stun";
		return null;
	}
	
	private void SupplyGadget(string needed) {
		if (needed == null || spawnedBlock || HasGadget(needed) || GodControl.openTiles.Count == 0)
			return;
		spawnedBlock = GodControl.SpawnBossGadget(needed);
	}
	
	private bool HasGadget(string type) {
		for (int i = 0; i < PlayerControl.inventory.Count; i++)
			if (PlayerControl.inventory[i].type == type)
				return true;
		return false;
	}
	
	private bool HasChargedGadget(string type) {
		for (int i = 0; i < PlayerControl.inventory.Count; i++)
			if (PlayerControl.inventory[i].type == type && PlayerControl.inventory[i].charge >= 100)
				return true;
		return false;
	}
	
	/// <summary>
	/// A thief comes out on a free tile next to the boss, or a little further out when those are
	/// taken.
	/// </summary>
	private void SpawnThief() {
		List<Vector2> free = new List<Vector2>();
		for (int ring = 1; ring <= 3 && free.Count == 0; ring++) {
			for (int x = (int)bossTile.x - ring; x <= bossTile.x + 1 + ring; x++) {
				for (int y = (int)bossTile.y - ring; y <= bossTile.y + 1 + ring; y++) {
					if (x < 0 || y < 0 || x >= GodControl.levelWidth || y >= GodControl.levelHeight)
						continue;
					if (x > bossTile.x - ring && x < bossTile.x + 1 + ring && y > bossTile.y - ring && y < bossTile.y + 1 + ring)
						continue;
					if (GodControl.map[x, y] == "air")
						free.Add(new Vector2(x, y));
				}
			}
		}
		if (free.Count == 0)
			return;
		Vector2 tile = free[Random.Range(0, free.Count)];
		GameObject thief = (GameObject)Instantiate(GodControl.myScript.thiefPrefab, new Vector3(tile.x + 0.5f, 0.9f, tile.y + 0.5f), Quaternion.Euler(0, Random.Range(0, 4)*90, 0));
		((ThiefControl)thief.GetComponent(typeof(ThiefControl))).hero = GodControl.staticHero.transform;
		GodControl.enemies.Add(thief.transform);
		thieves.Add(thief.transform);
		currentThieves++;
	}
	
	/// <summary>
	/// Thieves that leave when the boss opens up (stage 3) do not count themselves off, so the
	/// count is taken again from the ones still about.
	/// </summary>
	private void CountThieves() {
		for (int i = 0; i < thieves.Count; i++) {
			if (thieves[i] == null) {
				thieves.RemoveAt(i);
				i--;
			}
		}
		currentThieves = thieves.Count;
	}
	
	private void UpdateVacuum() {
		// The mouth is at the front edge; a hero pulled in ends up pointing into it.
		vacuumTarget = transform.position + new Vector3(facing.x, 0, facing.y)*1.2f + Vector3.up;
		vacuumEndVector = new Vector3(-facing.x, 0, -facing.y);
	}
	
	private float Sign(float value) {
		if (value > 0)
			return 1;
		if (value < 0)
			return -1;
		return 0;
	}
	
	private Vector3 TileCentre(Vector2 cornerTile) {
		return new Vector3(cornerTile.x + 1, transform.position.y, cornerTile.y + 1);
	}
}
