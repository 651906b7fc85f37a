/*
 * Drives one guard enemy on the tile grid. FixedUpdate jitters the body, steers toward the next
 * tile of cPath, chases and damages the hero on contact, and in super mode randomly moves a
 * neighbouring obstacle. FixedUpdate also handles the crushed and trap deaths. Update applies the
 * jitter to bodyGraphic and moves the transform by movementVelocity. Whenever cPath is empty,
 * Update starts a new short wander path, and it tints the bar and light. The two methods share
 * cPath, movementVelocity, the brownian vectors, nearPlayer and cTile, which Update refreshes and
 * FixedUpdate reads for pathfinding. The static effect prefabs are loaded once, by whichever thief
 * runs Start first.
 */
using UnityEngine;
using System.Collections.Generic;
public class ThiefControl : MonoBehaviour
{
	public Transform bodyGraphic;
	public float brownianForce;
	/// <summary>
	/// Strength of the spring that pulls the jitter offset back toward zero: each step subtracts
	/// offset divided by this value, so a larger divisor gives a looser wobble.
	/// </summary>
	public float brownianElasticDivisor;
	public float brownianDamping;
	public float brownianLookSmooth;
	public float movementAccel;
	public float aggroMovementAccel;
	public float superMovementAccel;
	public float movementDamping;
	public float rotationSmooth;
	/// <summary>
	/// Catch radius around the hero in world units; FixedUpdate narrows it near obstacles and the
	/// spawn point.
	/// </summary>
	public float touchDist;
	[HideInInspector]
	public float questionMarkTimer;
	public Color barNormalColor;
	public Color barOverdriveColor;
	public Color barSuperColor;
	public Renderer barRenderer;
	public float colorSmooth;
	/// <summary>
	/// Count-down duration for questionMarkTimer; Update decreases the timer by elapsed time and
	/// stops it at zero.
	/// </summary>
	public float questionMarkTime;
	public bool superMode;
	public GameObject despawnEffect;
	public Light deferredLight;
	public GameObject tagLinePrefab;
	public AudioSource lockOnSound;
	public AudioSource humLoopSound;
	[HideInInspector]
	public Vector2 cTile;
	[HideInInspector]
	public Vector2 goalTile;
	[HideInInspector]
	public List<Vector2> cPath = new List<Vector2>();
	[HideInInspector]
	public Vector2 movementVelocity = Vector2.zero;
	[HideInInspector]
	public Transform hero;
	/// <summary>
	/// Shared by all thieves; Start fills these only while attackEffect is still null.
	/// </summary>
	static public GameObject attackEffect;
	static public GameObject explodeEffect;
	static public GameObject elevatorEffect;
	static public GameObject playerDamageEffect;
	static public GameObject superEffect;
	[HideInInspector]
	public bool hitTrap;
	private Vector3 brownianOffset = Vector3.zero;
	private Vector3 brownianVelocity = Vector3.zero;
	private Vector2 iconPosition;
	private Transform[] mySightLines;
	private float spin;
	/// <summary>
	/// Tile the thief last reached; the current path is dropped if this tile stops being air.
	/// </summary>
	private Vector2 lastTile;
	private bool nearPlayer = false;
	GodControl godScript;
	/// <summary>
	/// Zero means alive and movable; any positive value freezes movement and counts toward the
	/// explosion in FixedUpdate.
	/// </summary>
	private int crushed = 0;
	/// <summary>
	/// Ensures the super sphere effect spawns only once per thief.
	/// </summary>
	private bool hasSuperFlashed = false;
	public void ElevatorExplode()
	{
	}
	float deferredLightIntensity;
	public void Start()
	{
		if (attackEffect == null)
		{
			attackEffect = Resources.Load("Thief Attack") as GameObject;
			elevatorEffect = Resources.Load("Thief Attack (Elevator)") as GameObject;
			explodeEffect = Resources.Load("Enemy Explode") as GameObject;
			playerDamageEffect = Resources.Load("Player Damage Sparks") as GameObject;
			superEffect = Resources.Load("Super Sphere") as GameObject;
		}
		TutorialControl.ShowTutorial("guard", transform);
		godScript = GameObject.FindWithTag("God").GetComponent(typeof(GodControl)) as GodControl;
		lastTile = new Vector2(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.z));
		questionMarkTimer = 0;
		if ((LevelControl.gameType == "operation") && ChallengeControl.selectedOperation.teleportFestival)
			superMode = true;
	}
	public void FixedUpdate()
	{
		if (superMode) {
			if (AlphaVersionControl.alphaVersion)
				superMode = false;
			else {
				if (!hasSuperFlashed) {
					hasSuperFlashed = true;
					Instantiate(superEffect, transform.position, Quaternion.identity);
				}
			}
		}
		int localindex;
		float movementPower;
		ParticleSystem damageParticle = null;
		if (!PlayerControl.teleporting && crushed == 0)
		{
			float newAngle;
			float tempDistX;
			float tempDistY;
			float tempDist;
			float distToTile;
			//movement
			brownianVelocity.x += Random.Range(-brownianForce, brownianForce);
			brownianVelocity.y += Random.Range(-brownianForce, brownianForce);
			brownianVelocity.z += Random.Range(-brownianForce, brownianForce);
			brownianVelocity -= brownianOffset / brownianElasticDivisor;
			brownianVelocity *= brownianDamping;
			if (cPath.Count > 0) {
				// A path through a tile that is no longer air is abandoned; the empty list makes
				// Update pick a fresh wander path.
				if ((GodControl.map[(int)cPath[0].x, (int)cPath[0].y] != "air") || (GodControl.map[(int)lastTile.x, (int)lastTile.y] != "air")) {
					cPath = new List<Vector2>();
				}
				else {
					// An off-grid waypoint replaces the whole path with a single clamped edge
					// tile.
					if (cPath[0].x < 0)
						cPath = new List<Vector2>(new Vector2[]{ new Vector2(0, cPath[0].y) });
					if (cPath[0].x >= GodControl.levelWidth)
						cPath = new List<Vector2>(new Vector2[]{ new Vector2(GodControl.levelWidth - 1, cPath[0].y) });
					if (cPath[0].y < 0)
						cPath = new List<Vector2>(new Vector2[]{ new Vector2(cPath[0].x, 0) });
					if (cPath[0].y >= GodControl.levelHeight)
						cPath = new List<Vector2>(new Vector2[]{ new Vector2(cPath[0].x, GodControl.levelHeight - 1) });
					// Tiles are targeted at their centre, hence the +0.5. Example: at (3.7, 5.4)
					// with next tile (3,5), the offset is (-0.2, 0.1), 0.05 squared, below 0.09,
					// so the tile counts as reached and is popped.
					tempDistX = cPath[0].x+0.5f - transform.position.x;
					tempDistY = cPath[0].y+0.5f - transform.position.z;
					if (tempDistX * tempDistX + tempDistY * tempDistY < 0.3f * 0.3f) {
						lastTile = cPath[0];
						cPath.RemoveAt(0);
					}
					else {
						newAngle = Mathf.Atan2(tempDistY, tempDistX);
						if (!superMode) {
							if (!GodControl.overdrive) {
								if (godScript.burglaryGoal * GodControl.totalObstacles != 0)
									movementPower = GodControl.stolenObstacles / (GodControl.totalObstacles * godScript.burglaryGoal);
								else
									movementPower = 1f;
								movementVelocity.x += Mathf.Cos(newAngle) * Mathf.Lerp(movementAccel, aggroMovementAccel, movementPower) * Time.deltaTime;
								movementVelocity.y += Mathf.Sin(newAngle) * Mathf.Lerp(movementAccel, aggroMovementAccel, movementPower) * Time.deltaTime;
							}
							else {
								movementVelocity.x += Mathf.Cos(newAngle) * aggroMovementAccel * Time.deltaTime;
								movementVelocity.y += Mathf.Sin(newAngle) * aggroMovementAccel * Time.deltaTime;
							}
						}
						else {
							movementVelocity.x += Mathf.Cos(newAngle) * superMovementAccel * Time.deltaTime;
							movementVelocity.y += Mathf.Sin(newAngle) * superMovementAccel * Time.deltaTime;
						}
						// Damping is applied only while steering toward a waypoint, not on other
						// steps.
						movementVelocity *= movementDamping;
					}
				}
			}
			// Only a hero above this height can be caught or chased.
			if (hero.position.y > -0.5f)
			{
				tempDistX = hero.position.x - transform.position.x;
				tempDistY = hero.position.z - transform.position.z;
				tempDist = tempDistX * tempDistX + tempDistY * tempDistY;
				//if we can catch the player
				if (PlayerControl.spawned && PlayerControl.invisibility == 0) {
					distToTile = touchDist;
					// Catch radius shrinks to 0.8 when the hero stands on a non-air tile and to
					// 0.4 within 0.6 of the spawn point; the later check wins.
					if (GodControl.map[(int)Mathf.Floor(hero.position.x), (int)Mathf.Floor(hero.position.z)] != "air")
						distToTile = 0.8f;
					if ((GodControl.heroSpawnPosition - new Vector2(hero.position.x,hero.position.z)).magnitude < 0.6f)
						distToTile = 0.4f;
					// Compared squared: with touchDist 0.5, contact means a planar distance under
					// 0.5, a squared value under 0.25.
					if (tempDist < distToTile * distToTile) {
						PlayerControl.health -= 0.5f;
						CameraControl.shake += 8;
						// The elevator effect is used only when the thief stands on the spawn tile
						// during victory; otherwise the normal attack effect plays.
						if ((new Vector2(Mathf.Floor(GodControl.heroSpawnPosition.x), Mathf.Floor(GodControl.heroSpawnPosition.y)) != new Vector2(Mathf.Floor(bodyGraphic.position.x), Mathf.Floor(bodyGraphic.position.z))) || (GodControl.levelStatus != "victory")) {
							damageParticle = (Instantiate(attackEffect, bodyGraphic.position, Quaternion.identity) as GameObject).particleSystem;
							if (superMode)
								damageParticle.startColor = Color.white;
							cTile = new Vector2(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.z));
							// A catch made while standing on a trap tile switches the floor traps
							// to super mode, and to white super for a super thief.
							if ((TileTrapControl.trapTiles.IndexOf(cTile) != -1) && !AlphaVersionControl.alphaVersion) {
								UnlockControl.UnlockOperation("SQUAD: Floor Trap + Sensor Bomb");
								TileTrapControl.superMode = true;
								if (superMode)
									TileTrapControl.whiteSuper = true;
							}
						}
						else {
							ElevatorExplode();
							damageParticle = (Instantiate(elevatorEffect, new Vector3(Mathf.Floor(bodyGraphic.position.x) + 0.5f, 0.3f, Mathf.Floor(bodyGraphic.position.z) + 0.5f), Quaternion.Euler(-90, 0, 0)) as GameObject).particleSystem;
							if (superMode)
								damageParticle.startColor = Color.white;
						}
						Instantiate(playerDamageEffect, hero.position + new Vector3(0, 1, 0), Quaternion.identity);
						if (GodControl.cBoss != null)
							BossControl.currentThieves--;
						// Each catch costs the thief its life; the boss thief count is lowered
						// first so the boss stays in sync.
						Destroy(gameObject);
					}
				}
				//if player within range
				if (tempDist < 16 && PlayerControl.invisibility == 0 && !PlayerControl.teleporting && PlayerControl.spawned) {
					if (!PlayerControl.dead && GodControl.levelStatus == "playing" && PlayerControl.spawned) {
						//relocate path
						if (cPath.Count == 0) {
							cPath = Pathfinding.FastPath(cTile, new Vector2(hero.position.x,hero.position.z));
							if (cPath.Count > 0) {
								// Music intensity is raised only when the new path actually ends
								// within 1.5 tiles of the hero's tile.
								if ((cPath[cPath.Count - 1] - new Vector2(Mathf.Floor(hero.position.x), Mathf.Floor(hero.position.z))).magnitude < 1.5f)
									MusicControl.ReportIntensity(0.4f, 0.4f);
							}
						}
						else {
							// An existing path is recomputed only once the hero has moved more
							// than 1.5 tiles from its end, so paths are not rebuilt every step.
							if ((cPath[cPath.Count - 1] - new Vector2(Mathf.Floor(hero.position.x), Mathf.Floor(hero.position.z))).magnitude > 1.5f) {
								cPath = Pathfinding.FastPath(cTile, new Vector2(hero.position.x,hero.position.z));
								if (cPath.Count > 0) {
									if ((cPath[cPath.Count - 1] - new Vector2(Mathf.Floor(hero.position.x), Mathf.Floor(hero.position.z))).magnitude < 1.5f)
										MusicControl.ReportIntensity(0.4f, 0.4f);
								}
							}
						}
					}
					// The lock-on sound plays only on the transition into range, not every step
					// while near.
					if (!nearPlayer)
						lockOnSound.Play();
					nearPlayer = true;
				}
				else
					nearPlayer = false;
			}
			if (superMode) {
				float tpChance = 0.3f;
				if (LevelControl.gameType == "operation")
				{
					if (ChallengeControl.selectedOperation.teleportFestival)
						tpChance = 1f;
				}
				// tpChance is a rate per second: at a 0.02 s step and 0.3, each step fires with
				// chance 0.006.
				if ((!PlayerControl.teleporting) && Random.value < tpChance * Time.deltaTime) {
					bool doWork = true;
					List<Vector2> possibilityCordinates = new List<Vector2>();
					possibilityCordinates.Add(new Vector2(1, 0));
					possibilityCordinates.Add(new Vector2(-1, 0));
					possibilityCordinates.Add(new Vector2(0, 1));
					possibilityCordinates.Add(new Vector2(0, -1));
					Vector2 cordinate;
					LineConnectorControl tagLine;
					// Neighbours are tried in random order without repeats, until MoveObstacle
					// succeeds or all four have failed.
					while (doWork && possibilityCordinates.Count > 0) {
						cordinate = new Vector2(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.z));
						localindex = Random.Range(0, possibilityCordinates.Count);
						cordinate += possibilityCordinates[localindex];
						possibilityCordinates.RemoveAt(localindex);
						if (GodControl.MoveObstacle(cordinate)) {
							tagLine = (Instantiate(tagLinePrefab, transform.position, Quaternion.identity) as GameObject).GetComponent(typeof(LineConnectorControl)) as LineConnectorControl;
							tagLine.targetOffset = new Vector3(cordinate.x + 0.5f, 1, cordinate.y + 0.5f) - transform.position;
							// The offset's height is reset so the line's far end sits at world
							// height 1 whatever the thief's height.
							tagLine.targetOffset.y = 1f - transform.position.y;
							tagLine.transform1 = transform;
							doWork = false;
						}
						else
							doWork = true;
					}
				}
			}
		}
		if (!PlayerControl.teleporting) {
			// Crushing is a countdown. Once crushed is set, it is counted up each step, and the
			// thief explodes when the count reaches 2. The movement block above skips a crushed
			// thief, so this check stands outside it.
			if (crushed > 0) {
				// The increment comes after this check, so the explosion fires on the step where
				// the count is already 2.
				if (crushed == 2) {
					if (!superMode) {
						PlayerControl.health -= 0.5f;
						CameraControl.shake += 8;
					}
					else {
						PlayerControl.health -= 0.9f;
						CameraControl.shake += 15;
					}
					ElevatorExplode();
					Instantiate(elevatorEffect, new Vector3(Mathf.Floor(bodyGraphic.position.x) + 0.5f, 0.3f, Mathf.Floor(bodyGraphic.position.z) + 0.5f), Quaternion.Euler(-90, 0, 0));
					Destroy(gameObject);
				}
				crushed++;
			}
			else if (hitTrap) {
				// The bonus is recorded only in game types that keep a campaign record.
				if (LevelControl.gameType == "campaign" || LevelControl.gameType == "operation") {
					LevelControl.cCampaign.bonuses += 0.25f;
					InterfaceControl.MakeBonus("BONUS:  bomb squad");
				}
				Instantiate(explodeEffect, bodyGraphic.position, Quaternion.Euler(-90, 0, 0));
				cTile = new Vector2(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.z));
				if (TileTrapControl.trapTiles.IndexOf(cTile) != -1 && !AlphaVersionControl.alphaVersion) {
					TileTrapControl.superMode = true;
					if (superMode)
						TileTrapControl.whiteSuper = true;
				}
				if (GodControl.cBoss != null)
					BossControl.currentThieves--;
				Destroy(gameObject);
			}
		}
			else
				nearPlayer = false;
	}
	public void Update()
	{
		if (superMode) {
			if (AlphaVersionControl.alphaVersion)
				superMode = false;
		}
		// Skipped while paused by timeScale, crushed, or during a teleport, so the body freezes in
		// place.
		if (!PlayerControl.teleporting && crushed == 0 && Time.timeScale > 0) {
			int wanderLength;
			//skin
			brownianOffset += brownianVelocity * Time.deltaTime;
			// The body offset is rebuilt from brownianOffset each frame, so the random shake below
			// never accumulates.
			bodyGraphic.localPosition = brownianOffset;
			if (!superMode) {
				if (nearPlayer)
					bodyGraphic.localPosition += Random.insideUnitSphere * 0.05f;
			}
			else {
				if (nearPlayer)
					bodyGraphic.localPosition += Random.insideUnitSphere * 0.1f;
				else
					bodyGraphic.localPosition += Random.insideUnitSphere * 0.03f;
			}
			// Adding (1,0,0) keeps the look vector non-zero when the offset is near zero, and the
			// body mostly faces along x.
			bodyGraphic.localRotation = Quaternion.Slerp(bodyGraphic.localRotation, Quaternion.LookRotation(brownianOffset + new Vector3(1, 0, 0)), brownianLookSmooth * Time.deltaTime);
			transform.Rotate(new Vector3(0, spin * Time.deltaTime, 0));
			cTile = new Vector2(Mathf.Floor(transform.position.x), Mathf.Floor(transform.position.z));
			//pathfinding
			if (cPath.Count > 0)
			{
				if (goalTile == null)
					goalTile = cPath[0];
			}
			else
			{
				// Integer Random.Range excludes the maximum, so wander paths request lengths 4
				// through 7.
				wanderLength = Random.Range(4,8);
				cPath = Pathfinding.FindPath(cTile, new Vector2(-10,-10), wanderLength);
			}
			if (goalTile != null) {
				// X and Z are written in two separate assignments, each from the current transform
				// position.
				float newX = transform.position.x + (movementVelocity.x * Time.deltaTime);
				Vector3 newPositionX = transform.position;
				newPositionX.x = newX;
				transform.position = newPositionX;
				float newZ = transform.position.z + (movementVelocity.y * Time.deltaTime);
				Vector3 newPositionZ = transform.position;
				newPositionZ.z = newZ;
				transform.position = newPositionZ;
			}
			// The bar colour eases toward its target at colorSmooth per second; in super mode
			// being near the player dims it to 0.8.
			if (!superMode) {
				if (nearPlayer)
					barRenderer.material.color = Color.Lerp(barRenderer.material.color, barOverdriveColor, colorSmooth * Time.deltaTime);
				else
					barRenderer.material.color = Color.Lerp(barRenderer.material.color, barNormalColor, colorSmooth * Time.deltaTime);
			}
			else {
				if (nearPlayer)
					barRenderer.material.color = Color.Lerp(barRenderer.material.color, barSuperColor * 0.8f, colorSmooth * Time.deltaTime);
				else
					barRenderer.material.color = Color.Lerp(barRenderer.material.color, barSuperColor, colorSmooth * Time.deltaTime);
			}
			if (questionMarkTimer > 0) {
				questionMarkTimer -= Time.deltaTime;
				if (questionMarkTimer < 0)
					questionMarkTimer = 0;
			}
		}
		// The light is used only at maximum lighting, and its colour copies the bar so both change
		// together.
		if (!VideoOptionsControl.maxLighting)
			deferredLight.enabled = false;
		else {
			deferredLight.enabled = true;
			deferredLight.color = barRenderer.material.color;
			if (!GodControl.paused && !PlayerControl.teleporting) {
				if (!nearPlayer)
					deferredLightIntensity = Mathf.Lerp(deferredLightIntensity, 1, 3 * Time.deltaTime);
				else
					deferredLightIntensity = Mathf.Lerp(deferredLightIntensity, 2, 3 * Time.deltaTime);
				// Intensity eases toward 1 normally or 2 near the player, then flickers by a
				// random 0.5 to 1 factor.
				deferredLight.intensity = deferredLightIntensity * Random.Range(0.5f, 1);
			}
		}
		// When the level ends at boss stage 3, every thief that has not hit a trap despawns with
		// an effect.
		if (!hitTrap && GodControl.endingLevel == 2 && BossControl.currentStage == 3) {
			Instantiate(despawnEffect, transform.position, Quaternion.identity);
			Destroy(gameObject);
		}
	}
}
