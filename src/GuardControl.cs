/*
 * Drives a guard enemy on a tile grid whose tile (x, y) is world (x, z). FixedUpdate follows a
 * queue of tiles, builds a spotted counter from line-of-sight checks against holograms and the
 * player, and once it passes a threshold chases, throws tag lines at nearby obstacles and shoots.
 * Update applies the spin and velocity that FixedUpdate computes, picks new patrol or
 * investigation paths when the queue runs out, and handles stun, crushing and the screen icon
 * position. CheckLineOfSight both answers whether a target is visible and records lastSightPoint,
 * which every later aiming step reads. Effect prefabs are static and loaded by the first guard to
 * run Start.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GuardControl : MonoBehaviour
{
	public Transform bodyGraphic;
	
	//Brownian rotation
	public float brownianForce;
	public float brownianElasticDivisor;
	public float brownianDamping;
	public float brownianLookSmooth;
	/// <summary>
	/// Offset of bodyGraphic from its parent. Update integrates it from brownianVelocity, which
	/// FixedUpdate kicks randomly and pulls back toward zero like a spring.
	/// </summary>
	private Vector3 brownianOffset = Vector3.zero;
	private Vector3 brownianVelocity = Vector3.zero;
	
	/// <summary>
	/// Path-following acceleration lerps from movementAccel toward aggroMovementAccel as theft
	/// progress grows; the aggro value is used outright while overdriving or after the player is
	/// spotted.
	/// </summary>
	public float movementAccel;
	public float aggroMovementAccel;	
	public float movementDamping;
	public float rotationSmooth;
	public float spinDivisor;
	public float spinAggroDivisor;
	public float spinDamp;
	public float turretSmooth;
	public float bombChance;
	public float lineOfSightAngle;
	public float farLOSAngle;
	public float shootGunChance;
	public float gunFireRate;
	public float accuracyMult;
	public float maxAccuracyDist;
	public float gunDamage;
	public float hologramSoundDistance;
	public float hologramSoundChance;
	public float touchDist;
	public float lineOfSightDist;
	/// <summary>
	/// Update eases lineOfSightDist toward originalLineOfSightDist scaled from 1x up to this
	/// multiplier as GodControl.progressNormalized goes from 0 to 1; a multiplier of 2 at progress
	/// 0.5 gives 1.5x.
	/// </summary>
	public float lineOfSightTheftMult;
	public float LOSSmooth;
	public Transform upperTurret;
	public Transform lowerTurret;
	public Transform[] lineOfSightPlanes;
	public Renderer[] lineOfSightPlanes2;
	public Color losNormalColor;
	public Color losInRangeColor;
	public Color losAlertColor;
	public Color barNormalColor;
	public Color barOverdriveColor;
	public Renderer barRenderer;
	public float spottedCounterDamping;
	public float spottedThreshold;
	public float overdriveTime;
	public float colorSmooth;
	public int iconSize;
	public float questionMarkTime;
	public int losLines;
	public GameObject muzzleFlashEffect;
	public GameObject bloodEffect;
	public GameObject sightLine;
	public GameObject bombPrefab;
	public GameObject lineOfSightIndicatorPrefab;
	public Material losIndicatorMaterial;
	public ParticleSystem stunnedEffect;
	public ParticleSystem stunnedSparks;
	public Light alertLight;
	public AudioSource transformSound;
	public GUIStyle normalIconStyle;
	public GUIStyle warningIconStyle;
	[HideInInspector]
	public float questionMarkTimer;
	[HideInInspector]
	public float spottedCounter;
	[HideInInspector]
	public Vector2 cTile;
	[HideInInspector]
	public Vector2 goalTile;
	[HideInInspector]
	public string cState = "patrol";
	[HideInInspector]
	public List<Vector2> cPath = new List<Vector2>();
	[HideInInspector]
	public Vector2 movementVelocity = Vector2.zero;	
	[HideInInspector]
	public float goalRot;
	[HideInInspector]
	public Transform hero;
	[HideInInspector]
	public float stunTimer;
	[HideInInspector]
	public float overdriveTimer;
	[HideInInspector]
	public bool hasSpottedPlayer;
	private Vector2 iconPosition;
	[System.NonSerialized] public static GameObject losIndicatorPrivate;	
	[System.NonSerialized] public static GameObject muzzleFlashPrivate;
	[System.NonSerialized] public static GameObject bulletHitEffect;
	[System.NonSerialized] public static GameObject bulletHitPlayerEffect;
	[System.NonSerialized] public static GameObject tagLinePrefab;
	[System.NonSerialized] public static GameObject crushedEffect;
	private Transform[] mySightLines;
	private float spin;
	private Vector3 lastSightPoint;
	private Vector3 lastSpottedPosition;
	private bool confined;
	private GodControl godScript;
	private float originalLineOfSightDist;
	private int alertLightTimer;
	private float shootTimer;
	private Vector2 lastTile;
	private Vector2 secondToLastTile;
	/// <summary>
	/// 0 while alive; Update sets 1 when the guard stands on a "player" tile, then adds 1 per
	/// frame, and the burst runs at 2.
	/// </summary>
	private int crushed;
	private Vector2 lastPlayerDirection;
	private Vector2 rememberedPlayerPosition;
	private Vector2 turretTarget;
	/// <summary>
	/// Set to 1, 3 or 5 (1 + 0, 2 or 4) when the player is seen above the threshold; each
	/// empty-path patrol decision spends one on searching instead of patrolling.
	/// </summary>
	private int investigationCount = 0;
	/// <summary>
	/// Multiplier on the alert animation speed; 0.35 on ending level 3, where it is later flipped
	/// between -1.5 and 1.5.
	/// </summary>
	private float animDir = 1;
	private float endingTimer;
		
	/// <summary>
	/// Loads the shared prefabs once, freezes the alert animation at its start (speed 0,
	/// ClampForever, so once played it holds its last pose) and seeds tile history, the base sight
	/// distance and the first heading.
	/// </summary>
	public virtual void  Start ()
	{
       // The null check on one static stands for all six, so only the first guard started loads
       // them and spawns the four copies at y = -10000.
       if (GuardControl.losIndicatorPrivate == null)
       {
           GuardControl.losIndicatorPrivate = Resources.Load("Line of Sight Indicator") as GameObject;
           GuardControl.muzzleFlashPrivate = Resources.Load("MuzzleFlashEffect") as GameObject;
           GuardControl.bulletHitEffect = Resources.Load("Bullet Hit Effect") as GameObject;
           GuardControl.bulletHitPlayerEffect = Resources.Load("Bullet Hit Player Effect") as GameObject;
           GuardControl.tagLinePrefab = Resources.Load("Line Connector") as GameObject;
           GuardControl.crushedEffect = Resources.Load("Enemy Crushed") as GameObject;
			
			Object.Instantiate(GuardControl.losIndicatorPrivate, new Vector3(0, -10000, 0), Quaternion.identity);
			Object.Instantiate(GuardControl.muzzleFlashPrivate, new Vector3(0, -10000, 0), Quaternion.identity);
			Object.Instantiate(GuardControl.bulletHitEffect, new Vector3(0, -10000, 0), Quaternion.identity);
			Object.Instantiate(GuardControl.bulletHitPlayerEffect, new Vector3(0, -10000, 0), Quaternion.identity);
       }
			
		this.bodyGraphic.animation.clip = this.bodyGraphic.animation["ArmatureAction"].clip;
		this.bodyGraphic.animation["ArmatureAction"].wrapMode = WrapMode.ClampForever;
		this.bodyGraphic.animation["ArmatureAction"].speed = 0;
		if (GodControl.endingLevel == 3) animDir = 0.35f;
		
		TutorialControl.ShowTutorial("guard", this.transform);
		godScript = (GodControl)GameObject.FindWithTag("God").GetComponent(typeof(GodControl));
		// Flooring world x and z gives the tile index under the guard; secondToLastTile starts
		// equal so a stop at once has a valid tile to fall back to.
		lastTile = new Vector2(Mathf.Floor(this.transform.position.x), Mathf.Floor(this.transform.position.z));
		secondToLastTile = lastTile;
		originalLineOfSightDist = lineOfSightDist;

		// Random aim point up to 5 units from the guard.
		turretTarget = new Vector2(this.transform.position.x, this.transform.position.z) + Random.insideUnitCircle * 5f;

		stunTimer = 0;
		overdriveTimer = 0;
		if (GodControl.endingLevel != 3) goalRot = this.transform.localEulerAngles.y + 180;
		else goalRot = 0;
		questionMarkTimer = 0;
	} // end start
	
	/// <summary>
	/// Computes intent each physics step: velocity along the path, spin toward goalRot, the spotted
	/// counter and shots. Nothing runs while the player teleports or after the guard is crushed.
	/// </summary>
	public virtual void  FixedUpdate ()
	{
		if (!PlayerControl.teleporting && crushed == 0)
		{
			float goalLook;
			float goalDir;
			float goalX;
			float goalY;
			float dist;
			Vector3 gun;
			RaycastHit hit;
			GameObject myMuzzleFlash;
			GameObject myTracer = null;
			LineConnectorControl myController;

			// Brownian motion: a random kick in ±brownianForce per axis, a spring pull of
			// offset/divisor (offset 0.2 with divisor 10 removes 0.02), then damping.
			brownianVelocity.x += Random.Range(-this.brownianForce, this.brownianForce);
			brownianVelocity.y += Random.Range(-this.brownianForce, this.brownianForce);
			brownianVelocity.z += Random.Range(-this.brownianForce, this.brownianForce);
			
			//Elastic bands
			brownianVelocity -= brownianOffset / this.brownianElasticDivisor;
			//Dampen
			brownianVelocity *= this.brownianDamping;
			
			// Stunned guards do none of the AI below; the else branch only emits stun particles.
			if (this.stunTimer == 0)
			{
				stunnedEffect.enableEmission = false;
				stunnedSparks.enableEmission = false;
				if(GodControl.map[(int)lastTile.x, (int)lastTile.y] != "air")
				{
				} // end if
				if(this.cPath.Count > 0)
				{
					// A blocked next tile stops the guard; if it has already left lastTile it is
					// sent back there and lastTile rewinds one step, so tile history stays
					// consistent.
					if(GodControl.map[(int)cPath[0].x, (int)cPath[0].y] != "air")
					{
						this.cPath = new List<Vector2>(); // stop
						cTile = new Vector2(Mathf.FloorToInt(this.transform.position.x), Mathf.FloorToInt(this.transform.position.z));
						if(this.lastTile != cTile)
						{
							this.cPath.Add(this.lastTile);
							this.lastTile = this.secondToLastTile;
						} // end if
						this.movementVelocity = Vector3.zero;
						print("next tile: stop!");
					}
					else // end null check, no next square to stop on
					{
						// Each bound check replaces the whole path with one tile clamped into the
						// grid, so the guard walks to the edge tile and then has an empty path.
						if(this.cPath[0].x < 0) this.cPath = new List<Vector2>(new Vector2[]{new Vector2(0, cPath[0].y)});
						if(this.cPath[0].x >= GodControl.levelWidth) this.cPath = new List<Vector2>(new Vector2[]{new Vector2(GodControl.levelWidth - 1, cPath[0].y)});
						if(this.cPath[0].y < 0) this.cPath = new List<Vector2>(new Vector2[]{new Vector2(cPath[0].x, 0)});
						if(this.cPath[0].y >= GodControl.levelHeight) this.cPath = new List<Vector2>(new Vector2[]{new Vector2(cPath[0].x, GodControl.levelHeight - 1)});
						// Vector from the guard to the centre of the next tile (tile index + 0.5).
						goalX = this.cPath[0].x + 0.5f - transform.position.x;
						goalY = this.cPath[0].y + 0.5f - transform.position.z;
						// Arrival when within 0.3 units (0.3² = 0.09): the tile is popped, history
						// shifts, and unless overdriving the heading turns toward the following
						// tile using cTile from Update.
						if ((goalX * goalX) + (goalY * goalY) < 0.09f)
						{
							secondToLastTile = this.lastTile;
							lastTile = this.cPath[0];
							this.cPath.RemoveAt(0);
							if(cPath.Count > 0 && overdriveTimer == 0) goalRot = Mathf.Atan2(cPath[0].y - cTile.y, cTile.x - cPath[0].x) * 180 / Mathf.PI;

						} // end if
						else
						{
							goalDir = Mathf.Atan2(goalY, goalX);
							float speedLerp;
							if (this.overdriveTimer == 0 && !hasSpottedPlayer)
							{
								// Theft fraction of the goal: with 10 obstacles, a goal of 0.5 and
								// 2 stolen, speedLerp is 2 / 5 = 0.4; Mathf.Lerp clamps values
								// above 1.
								if (GodControl.totalObstacles * godScript.burglaryGoal > 0) speedLerp = (GodControl.stolenObstacles / (GodControl.totalObstacles * godScript.burglaryGoal));
								else speedLerp = 0;
								this.movementVelocity.x += Mathf.Cos(goalDir) * Mathf.Lerp(movementAccel, aggroMovementAccel, speedLerp) * Time.deltaTime;
								this.movementVelocity.y += Mathf.Sin(goalDir) * Mathf.Lerp(movementAccel, aggroMovementAccel, speedLerp) * Time.deltaTime;
							}
							else
							{
								this.movementVelocity.x += Mathf.Cos(goalDir) * this.aggroMovementAccel * Time.deltaTime;
								this.movementVelocity.y += Mathf.Sin(goalDir) * this.aggroMovementAccel * Time.deltaTime;
								// The overdrive countdown only runs in this branch, so it drains
								// only while the guard is moving toward a tile.
								this.overdriveTimer -= Time.deltaTime;
								if(this.overdriveTimer < 0)this.overdriveTimer = 0;
							} // end if
							// Damping applies every step the guard is between tiles, capping speed
							// where added acceleration balances the loss.
							this.movementVelocity *= this.movementDamping;
							
						} // end if
					} // end if
				} // end if
				// While overdriving the guard faces a visible, non-invisible hero, otherwise sets
				// a goal 20 degrees past its current yaw, which keeps it sweeping.
				if(this.overdriveTimer > 0 && !PlayerControl.teleporting)
				{
					if(this.CheckLineOfSight(hero) && PlayerControl.invisibility == 0)goalRot = Mathf.Atan2(hero.position.z - transform.position.z, transform.position.x - hero.position.x) * 180 / Mathf.PI;
					else goalRot = this.transform.localEulerAngles.y + 20;
				} // end if
				bool teleportFestivalGo = false;
				if (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.teleportFestival) teleportFestivalGo = true;
				if(this.overdriveTimer > 0 || this.hasSpottedPlayer || teleportFestivalGo)
				{
					// Chance per second: 0.4 overdriving, 0.2 only spotted, 1 under the teleport
					// festival; multiplying by deltaTime turns it into a per-step chance, e.g. 0.4
					// × 0.02 = 0.008.
					float teleportLineChance;
					if (this.overdriveTimer > 0) teleportLineChance = 0.4f;
					else teleportLineChance = 0.2f;
					if (teleportFestivalGo) teleportLineChance = 1f;
					
					if(!PlayerControl.teleporting && Random.value < teleportLineChance * Time.deltaTime)
					{
						bool teleportAttempt = true;
						// The four neighbours are tried in random order without repeats until
						// GodControl.MoveObstacle accepts one or all four fail.
						List<Vector2> directions = new List<Vector2>();
						directions.Add(new Vector2(1, 0));
						directions.Add(new Vector2(-1, 0));
						directions.Add(new Vector2(0, 1));
						directions.Add(new Vector2(0, -1));
						while (teleportAttempt && directions.Count > 0)
						{
							Vector2 target = new Vector2(Mathf.Floor(this.transform.position.x), Mathf.Floor(this.transform.position.z));
							int dir = Random.Range(0, directions.Count);
							target += directions[dir];
							directions.RemoveAt(dir);
							if(GodControl.MoveObstacle(target))
							{
								// The tag line is anchored to the guard via transform1 and its
								// offset points at the chosen tile's centre at world height 1.
								myController = (LineConnectorControl)((GameObject)Object.Instantiate(tagLinePrefab, this.transform.position, Quaternion.identity)).GetComponent(typeof(LineConnectorControl));
								myController.targetOffset = new Vector3(target.x + 0.5f, 1, target.y + 0.5f) - this.transform.position;
								
								myController.targetOffset.y = 1f - transform.position.y;
								
								myController.transform1 = this.transform;
								teleportAttempt = false;
								confined = false;
							}
							else teleportAttempt = true;
						}
					}
					// About 1.5 times per second the turret picks a new random point within 5
					// units.
					if(Random.value < Time.deltaTime * 1.5f)turretTarget = new Vector2(this.transform.position.x, this.transform.position.z) + Random.insideUnitCircle * 5f;
				} // end if
				
				if (goalRot != null)
				{
					// goalLook is the current yaw + 180, wrapped by whole turns so the error
					// goalRot + 90 - goalLook lies in ±180. E.g. goalRot 0 and yaw 0 give error 90
					// - 180 = -90, so spin gains -90 / spinDivisor before damping.
					goalLook = this.transform.localEulerAngles.y + 180;
					
					while(goalRot + 90f - goalLook > 180)goalLook += 360;
					while(goalRot + 90f - goalLook < -180)goalLook -= 360;
					
					if(this.overdriveTimer == 0) this.spin += (goalRot + 90f - goalLook) / spinDivisor;
					else this.spin += (goalRot + 90f - goalLook) / this.spinAggroDivisor;

					this.spin *= this.spinDamp;
				} // end if
				
				Color goalColor = this.losNormalColor;

				Transform closestHologram = null;
				// Holograms within touchDist are destroyed; visible ones inside the cone become
				// the chase target and may be shot at.
				for(int lightLoop = 0; lightLoop < GodControl.holograms.Count; lightLoop++)
				{
					Transform hologram = (Transform)GodControl.holograms[lightLoop];
					goalX = hologram.position.x - transform.position.x;
					goalY = hologram.position.z - transform.position.z;
					
					float distSqrd = (goalX * goalX) + (goalY * goalY);
					
					if (distSqrd < this.touchDist * this.touchDist)
					{
						GodControl.DestroyHologram(hologram);
					}
					else
					{
						// Hologram bearing relative to the guard's facing, wrapped into ±π, as in
						// the player check.
						goalLook = Mathf.Atan2(goalY, goalX) - Mathf.PI / 2 + transform.localEulerAngles.y * Mathf.PI / 180f;
						if(goalLook > 3.1415927) goalLook -= Mathf.PI * 2f;
						if(goalLook < -Mathf.PI) goalLook += Mathf.PI * 2f;
						// The cone spans ±lineOfSightAngle degrees; CheckLineOfSight is last in
						// the condition, so it runs, and updates lastSightPoint, only for
						// holograms inside the cone.
						if((goalLook > -this.lineOfSightAngle * Mathf.PI / 180) && (goalLook < this.lineOfSightAngle * Mathf.PI / 180) && this.CheckLineOfSight(hologram))
						{
							closestHologram = hologram;
							this.turretTarget = new Vector2(this.lastSightPoint.x, this.lastSightPoint.z);
							// Repathing happens only with no path or when the path's last tile is
							// not the hologram's tile, avoiding a new search every step.
							if (cPath.Count == 0) cPath = Pathfinding.FastPath(cTile, new Vector2(hologram.position.x, hologram.position.z));
							else if (cPath[cPath.Count - 1] != new Vector2(Mathf.Floor(hologram.position.x), Mathf.Floor(hologram.position.z))) cPath = Pathfinding.FastPath(cTile, new Vector2(hologram.position.x, hologram.position.z));
							if (Random.value < shootGunChance * Time.deltaTime)
							{
								// The upper turret fires at standing sight height (1.5) and the
								// lower at crouch height (0.5).
								if(this.lastSightPoint.y > 1) gun = new Vector3(this.upperTurret.position.x, this.upperTurret.position.y, this.upperTurret.position.z);
								else gun = new Vector3(this.lowerTurret.position.x, this.lowerTurret.position.y, this.lowerTurret.position.z);
								// Yaw in degrees from gun to sight point plus ±4 degrees of
								// spread. The ray direction (cos, 0, -sin) is the local x axis at
								// that yaw: a target straight along +x gives atan2(0, negative) =
								// 180, +180 = 360, direction (1, 0, 0).
								goalLook = Mathf.Atan2(this.lastSightPoint.z - gun.z, gun.x - this.lastSightPoint.x) * 180 / Mathf.PI + 180;
								goalLook += Random.Range(-4f, 4f);
								myTracer = ((GameObject)(Object.Instantiate(GuardControl.losIndicatorPrivate, gun, Quaternion.Euler(0, goalLook, 0))));
								myMuzzleFlash = (GameObject)Object.Instantiate(GuardControl.muzzleFlashPrivate, gun, Quaternion.Euler(0, goalLook + 90, 0));
								if(Physics.Raycast(gun, new Vector3(Mathf.Cos(goalLook * Mathf.PI / 180), 0, -Mathf.Sin(goalLook * Mathf.PI / 180)), out hit))
								{
									if(hit.transform.tag == "Hologram")
									{
										GodControl.DestroyHologram(hit.transform);
										Object.Instantiate(bulletHitPlayerEffect, hit.point, Quaternion.Euler(0, goalLook - 90, 180));
									}
									else
									{
										Object.Instantiate(bulletHitEffect, hit.point, Quaternion.Euler(0, goalLook - 90, 180));
									}
								
									// The tracer is stretched along its local x to the hit
									// distance and thinned to 0.05 on z so it spans gun to impact.
									dist = (gun - hit.point).magnitude;
								
									Vector3 trailScale = myTracer.transform.localScale;
									trailScale.x = dist;
									myTracer.transform.localScale = trailScale;
								
									dist = 0.05f;

									trailScale = myTracer.transform.localScale;
									trailScale.z = dist;
									myTracer.transform.localScale = trailScale;
								}
							}
						} // end if
					} // end if
					
					// Hearing: within hologramSoundDistance each step rolls hologramSoundChance,
					// not scaled by deltaTime, and the question mark timer starts only if a path
					// was found.
					if(this.questionMarkTimer <= 0)
					{
						if(distSqrd < this.hologramSoundDistance * this.hologramSoundDistance)
						{
							if(Random.value < this.hologramSoundChance)
							{
								if (cPath.Count == 0) cPath = Pathfinding.FastPath(cTile, new Vector2(hologram.position.x, hologram.position.z));
								else if (cPath[cPath.Count - 1] != new Vector2(Mathf.Floor(hologram.position.x), Mathf.Floor(hologram.position.z))) cPath = Pathfinding.FastPath(cTile, new Vector2(hologram.position.x, hologram.position.z));
								if (cPath.Count > 0) this.questionMarkTimer = this.questionMarkTime;
							}
						}
					}
				} // end for
				
				// The player is only considered when no hologram was seen this step and the hero
				// is above y = -0.5.
				if(closestHologram == null && hero.position.y > -0.5f)
				{
					goalX = hero.position.x - transform.position.x;
					goalY = hero.position.z - transform.position.z;
					
					float distSqrd = (goalX * goalX) + (goalY * goalY);
					
					if(PlayerControl.spawned && PlayerControl.invisibility == 0)
					{
						// Touching adds 2 per step regardless of facing or walls.
						if (distSqrd < touchDist * touchDist) spottedCounter += 2;
						goalLook = Mathf.Atan2(goalY, goalX) - Mathf.PI / 2 + transform.localEulerAngles.y * Mathf.PI / 180f;
						if(goalLook > 3.1415927) goalLook -= Mathf.PI * 2f;
						if(goalLook < -Mathf.PI) goalLook += Mathf.PI * 2f;
						if((goalLook > -this.lineOfSightAngle * Mathf.PI / 180) && (goalLook < this.lineOfSightAngle * Mathf.PI / 180) && this.CheckLineOfSight(hero))
						{
							// Distance / 20 is the lerp factor: 0 units adds 2, 10 units 1.25, 20
							// or more 0.5.
							dist = (hero.position - transform.position).magnitude / 20f;
							spottedCounter += Mathf.Lerp(2, 0.5f, dist);		
							if(spottedCounter > this.spottedThreshold) this.turretTarget = new Vector2(this.lastSightPoint.x, this.lastSightPoint.z);
						} // end if
					} // end if
					
					// Decay each step; with damping 0.9 and +2 per step the counter settles at 1.8
					// / 0.1 = 18, so the threshold must sit below such a value to ever trip.
					spottedCounter *= this.spottedCounterDamping;
					if(spottedCounter > this.spottedThreshold && PlayerControl.invisibility == 0)
					{
						// The sound plays only while the animation is still at its start, so once
						// per alert rather than every step.
						if(this.bodyGraphic.animation["ArmatureAction"].normalizedTime == 0)
						{
							transformSound.Play();
							TutorialControl.CloseTutorial("guard");
						}
						MusicControl.extraIntensity = 1;
						this.bodyGraphic.animation["ArmatureAction"].speed = 1.5f * animDir;
						goalColor = this.losAlertColor;
						this.hasSpottedPlayer = true;
						// Overdrive is refilled to full every step the counter stays over
						// threshold, so it only drains after the player is lost.
						this.overdriveTimer = this.overdriveTime;
						if(!PlayerControl.dead && GodControl.levelStatus == "playing" && PlayerControl.spawned)
						{
							if (cPath.Count == 0)
							{
								if (GodControl.endingLevel != 3) cPath = Pathfinding.FastPath(cTile, new Vector2(hero.position.x, hero.position.z));
								if (cPath.Count > 0)
								{
									// Music intensity 1 when the path ends within 1.5 tiles of the
									// hero, 0.6 when the search only got partway.
									if ((cPath[cPath.Count - 1] - new Vector2(Mathf.Floor(hero.position.x), Mathf.Floor(hero.position.z))).magnitude < 1.5f) MusicControl.ReportIntensity(1f, 1f);
									else MusicControl.ReportIntensity(0.6f, 0.6f);
								}
							}
							else if (cPath[cPath.Count - 1] != new Vector2(Mathf.Floor(hero.position.x), Mathf.Floor(hero.position.z)))
							{
								cPath = Pathfinding.FastPath(cTile, new Vector2(hero.position.x, hero.position.z));
								if (cPath.Count > 0)
								{
									if ((cPath[cPath.Count - 1] - new Vector2(Mathf.Floor(hero.position.x), Mathf.Floor(hero.position.z))).magnitude < 1.5f) MusicControl.ReportIntensity(1f, 1f);
									else MusicControl.ReportIntensity(0.6f, 0.6f);
								}
							}
							
							dist = (this.lastSightPoint - (Vector3)new Vector2(this.transform.position.x, this.transform.position.z)).magnitude;
							if(dist > this.maxAccuracyDist) dist = this.maxAccuracyDist;
							dist /= this.maxAccuracyDist;
							
							
							// Ending level: the voiceover starts on the first spotted step,
							// victory and the ending transition follow after 10 seconds, and the
							// animation bounces between normalized time 0 and 0.2 instead of
							// firing.
							if(GodControl.endingLevel == 3)
							{
								if(endingTimer == 0)VoiceoverControl.PlayEntry(7, 0);
								endingTimer += Time.deltaTime;
								if(endingTimer > 10)
								{
									LevelControl.cCampaign.victory = true;
									TransitionControl.transitionAction = "ending";
								}
								if (this.bodyGraphic.animation["ArmatureAction"].normalizedTime > 0.2f) animDir = -1.5f;
								if (this.bodyGraphic.animation["ArmatureAction"].normalizedTime < 0) animDir = 1.5f;
							}
							
							if(this.bodyGraphic.animation["ArmatureAction"].normalizedTime > 0.7f && GodControl.endingLevel != 3)
							{
								// Fire time accumulates and each whole gunFireRate spent fires one
								// shot, so a long step can fire several: rate 0.1 and 0.25
								// accumulated gives 2 shots with 0.05 left.
								this.shootTimer += Time.deltaTime;
								while(this.shootTimer >= this.gunFireRate)
								{
									this.shootTimer -= this.gunFireRate;	
									if(this.lastSightPoint.y > 1) gun = new Vector3(this.upperTurret.position.x, this.upperTurret.position.y, this.upperTurret.position.z);
									else gun = new Vector3(this.lowerTurret.position.x, this.lowerTurret.position.y, this.lowerTurret.position.z);
									goalLook = Mathf.Atan2(this.lastSightPoint.z - gun.z, gun.x - this.lastSightPoint.x) * 180 / Mathf.PI + 180;
									goalLook += Random.Range(-4f, 4f);
									if(Physics.Raycast(gun, new Vector3(Mathf.Cos(goalLook * Mathf.PI / 180), 0, -Mathf.Sin(goalLook * Mathf.PI / 180)), out hit))
									{
										if(losIndicatorPrivate != null) myTracer = ((GameObject)(Object.Instantiate(GuardControl.losIndicatorPrivate, gun, Quaternion.Euler(0, goalLook, 0))));
										if(muzzleFlashPrivate != null) Object.Instantiate(GuardControl.muzzleFlashPrivate, gun, Quaternion.Euler(0, goalLook + 90, 0));

										if(hit.transform.tag == "PlayerTrap")
										{
											TrapControl trapTarget = (TrapControl)hit.transform.GetComponent(typeof(TrapControl));
											trapTarget.hitTimer = 1.0f;
											trapTarget.hitVector = hit.point - trapTarget.transform.position;
										}
										// The player is also hit when the gun's ground-level
										// position is within 0.4 units of the hero, even if the
										// ray struck something else.
										if(hit.transform.tag == "Player" || (new Vector3(gun.x, 0, gun.z) - hero.position).magnitude < 0.4f)
										{
											// Damage varies ±25% around gunDamage; knockback is 5
											// along the horizontal direction from guard to hero.
											PlayerControl.health -= this.gunDamage * Random.Range(0.75f, 1.25f);
											CameraControl.shake += 1.5f;
											PlayerControl.characterArtVelocity += (new Vector3(hero.position.x, 0, hero.position.z) - new Vector3(transform.position.x, 0, transform.position.z)).normalized * 5;
											Object.Instantiate(GuardControl.bulletHitPlayerEffect, new Vector3(hero.position.x, hit.point.y, hero.position.z), Quaternion.Euler(0, goalLook - 90, 180));
										}
										else
										{
											Object.Instantiate(GuardControl.bulletHitEffect, hit.point, Quaternion.Euler(0, goalLook - 90, 180));
											dist = (hit.point - hero.position).magnitude;
											// Near misses shake the camera linearly with
											// closeness: an impact 1 unit from the hero adds 1.5 ×
											// 3 / 4 = 1.125.
											if(dist < 4) CameraControl.shake += 1.5f * (4f - dist) / 4f;
										}
										
										dist = (gun - hit.point).magnitude;
										
										Vector3 trailScale = myTracer.transform.localScale;
										trailScale.x = dist;
										myTracer.transform.localScale = trailScale;
										
										dist = 0.05f;

										trailScale = myTracer.transform.localScale;
										trailScale.z = dist;
										myTracer.transform.localScale = trailScale;
									}
								}
							}
						}
					}
				}
				
				
			}
			else
			{
				if(!this.stunnedEffect.enableEmission)
				{
					this.stunnedEffect.Emit(1);
					this.stunnedSparks.Emit(1);
				}
			}

		}// end if (teleportation test)
	} // end fixed
	
	/// <summary>
	/// Casts from guard eye height (1.5, or 0.5 against a crouching player) to a jittered point at
	/// the same height on the target. lastSightPoint is set even when blocked; the ray stops 0.15
	/// short of the point, and a hit by either the raycast on layer mask 16384 or the 0.1-radius
	/// sphere cast on mask 256 means not visible. When visible while the counter is over threshold,
	/// for any target, the position, player direction and search count are remembered.
	/// </summary>
	public virtual bool  CheckLineOfSight (Transform tar)
	{
		Vector3 lineDir;
		Vector3 sightLineOrigin;
		Vector3 sightLineFinish;
		int result;
		
		if(PlayerControl.crouching && tar.gameObject.tag == "Player")
		{
			sightLineOrigin = new Vector3(transform.position.x, 0.5f, transform.position.z);
			sightLineFinish = tar.position + new Vector3(0, 0.5f, 0);
		}
		else // not crouching
		{
			sightLineOrigin = new Vector3(transform.position.x, 1.5f, transform.position.z);
			sightLineFinish = tar.position + new Vector3(0, 1.5f, 0);
		} // end if
		
		sightLineFinish += new Vector3(Random.Range(-0.15f, 0.15f), 0, Random.Range(-0.15f, 0.15f));
		this.lastSightPoint = sightLineFinish;
		lineDir = sightLineFinish - sightLineOrigin;
		lineDir = lineDir.normalized * (lineDir.magnitude - 0.15f);
		if(Physics.Raycast(sightLineOrigin, lineDir, lineDir.magnitude, 16384))
		{
			result = 0;
			// blocked - no actual action
		}
		else
		{
			if(Physics.SphereCast(new Ray(sightLineOrigin, lineDir), 0.1f, lineDir.magnitude, 256))
			{
	
				result = 0;
			}
			else 
			{
				if (this.spottedCounter > this.spottedThreshold)
				{
					this.lastSpottedPosition = sightLineFinish;
					this.rememberedPlayerPosition = new Vector2(Mathf.Floor(sightLineFinish.x), Mathf.Floor(sightLineFinish.z));
					this.lastPlayerDirection = PlayerControl.movementDirection;
					this.investigationCount = 1 + Random.Range(0, 3) * 2;
				}
				result = 1;
				// nothing blocking - this can only be resolved with an ideal line of sight
			}
		} // end if
		
		return result != 0;
	} // end line of sight check
	
	/// <summary>
	/// Applies motion and per-frame state each rendered frame: alert light, sight distance,
	/// Brownian body wobble, spin, movement along movementVelocity, path choice, stun countdown,
	/// crushing and the icon position.
	/// </summary>
	public virtual void  Update ()
	{
		if(!PlayerControl.teleporting && crushed == 0)
		{
			int speed;
			Vector3 headPosition;
			string[] bonusNames;

			if (hasSpottedPlayer)
			{
				// Frames with deltaTime 0 are skipped; otherwise the counter lights the alert
				// light on frames 5, 10 and 15 of a 20-frame cycle.
				if (Time.deltaTime != 0)
				{
					this.alertLightTimer++;
					speed = 5;
					if (alertLightTimer == speed || alertLightTimer == speed * 2 || alertLightTimer == speed * 3) this.alertLight.enabled = true;
					else this.alertLight.enabled = false;
					if (alertLightTimer == speed * 4) this.alertLightTimer = 0;
				}
			}
			
			lineOfSightDist = Mathf.Lerp(lineOfSightDist, originalLineOfSightDist * (1f + (lineOfSightTheftMult - 1) * GodControl.progressNormalized), LOSSmooth * Time.deltaTime);
			
			brownianOffset += brownianVelocity * Time.deltaTime;
			bodyGraphic.localPosition = brownianOffset;
			// The body slerps toward facing along its offset plus one unit of x, so the wobble
			// tilts it as well as moving it.
			bodyGraphic.localRotation = Quaternion.Slerp(bodyGraphic.localRotation, Quaternion.LookRotation(brownianOffset + new Vector3(1, 0, 0)), brownianLookSmooth * Time.deltaTime);
			
			// spin is degrees per second.
			this.transform.Rotate(new Vector3(0, this.spin * Time.deltaTime, 0));
			
			if(this.overdriveTimer > 0) MusicControl.ReportIntensity(0.6f, 0.6f);
			
			if (this.stunTimer == 0)
			{				
				
				
				if(PlayerControl.spawned && !PlayerControl.teleporting && this.CheckLineOfSight(hero)) MusicControl.ReportIntensity(0.3f * Time.deltaTime, 0.6f);
				// cTile is refreshed here and read by FixedUpdate's heading and repathing code.
				this.cTile = new Vector2(Mathf.Floor(this.transform.position.x), Mathf.Floor(this.transform.position.z));

				if(this.cPath.Count > 0)
				{
					if(this.goalTile == null)
					{
						this.goalTile = this.cPath[0];
					}
				}
				else if (this.cState == "patrol" && GodControl.endingLevel != 3)
				{
					int target;					
					
					if (this.investigationCount == 0)
					{
						// Random.Range with ints excludes the upper bound, so the patrol asks for
						// 10 to 15 tiles; a result shorter than asked and under 6 marks the guard
						// confined.
						target = Random.Range(10, 16);
						this.cPath = Pathfinding.FindPath(this.cTile, new Vector2(-10, -10), target);
						if (this.cPath.Count < target && this.cPath.Count < 6) this.confined = true;
						if (this.cPath.Count > 0)
						{
							if (this.overdriveTimer == 0) this.goalRot = Mathf.Atan2(this.cPath[0].y - this.cTile.y, this.cTile.x - this.cPath[0].x) * 180 / Mathf.PI;
						}
						else this.goalRot = Random.Range(0, 4) * 90;
					}
					else
					{
						this.investigationCount--;
						// At the remembered tile the guard searches 4 to 12 tiles using the
						// player's last direction; elsewhere it paths back to that tile first.
						if (this.cTile == this.rememberedPlayerPosition)
						{
							target = Random.Range(4, 13);
							this.cPath = Pathfinding.FindPathDirection(this.cTile, new Vector2(-10, -10), target, this.rememberedPlayerPosition, this.lastPlayerDirection);
						}
						else
						{
							this.cPath = Pathfinding.FastPath(this.cTile, this.rememberedPlayerPosition);
						}
					}
				}
				else
				{
					this.goalRot = 0;
				}
				
				if(this.goalTile != null)
				{
					// Movement is applied only if the position after this frame is inside the
					// level (strictly above 0) and on an "air" tile; otherwise the path is
					// cleared, and FixedUpdate then adds no more acceleration.
					Vector2 targetPos = new Vector2(this.transform.position.x, this.transform.position.z) + this.movementVelocity * Time.deltaTime;
					if(targetPos.x > 0 && targetPos.x < GodControl.levelWidth && targetPos.y > 0 && targetPos.y < GodControl.levelHeight)
					{
						if(GodControl.map[(int)(targetPos.x), (int)(targetPos.y)] == "air")
						{
							Vector3 newPosition = transform.position;
							newPosition.x += this.movementVelocity.x * Time.deltaTime;
							newPosition.z += this.movementVelocity.y * Time.deltaTime;
							transform.position = newPosition;
						}
						else
						{
							this.cPath = new List<Vector2>();
						}
					}
					else
					{
						this.cPath = new List<Vector2>();
					}
				}
				
				if(PlayerControl.bleedingOut && this.CheckLineOfSight(hero))
				{
					// bombChance is per second, made per-frame by deltaTime.
					if(Random.value < this.bombChance * Time.deltaTime)
					{
						Object.Instantiate(this.bombPrefab, this.transform.position, Quaternion.identity);
					}
				}
				
				if(this.questionMarkTimer > 0)
				{
					this.questionMarkTimer -= Time.deltaTime;
					if(this.questionMarkTimer < 0) questionMarkTimer = 0;
				}	
				
				// Clamps iconPosition, as last projected, to a margin of 2 × iconSize pixels;
				// iconSize 16 gives 32 pixels.
				if(this.iconPosition.x < iconSize * 2) this.iconPosition.x = iconSize * 2;
				if(this.iconPosition.x > Screen.width - iconSize * 2) this.iconPosition.x = Screen.width - iconSize * 2;
				if(this.iconPosition.y < iconSize * 2) this.iconPosition.y = iconSize * 2;
				if(this.iconPosition.y > Screen.height - iconSize * 2) this.iconPosition.y = Screen.height - iconSize * 2;

			} // end incapacitated check
			else // incapacitated
			{
				// Stun counts down to exactly 0, which is the value every stunTimer == 0 check
				// tests for.
				this.stunTimer -= Time.deltaTime;
				if(this.stunTimer < 0) this.stunTimer = 0;
			} // end incapacitated check
			
			// Standing on a "player" tile starts the crush and drops the guard to y = 0.
			if(GodControl.map[(int)Mathf.Floor(this.transform.position.x), (int)Mathf.Floor(this.transform.position.z)] == "player")
			{
				crushed = 1;
				headPosition = this.transform.position;
				headPosition.y = 0;
				transform.position = headPosition;
			} // end if (stepping on player)
		}
		else // teleportation: reset animation
		{
			// Teleporting freezes the alert animation at its current pose.
			this.bodyGraphic.animation["ArmatureAction"].speed = 0;
		}

		
		// Projects a point 2 units above the guard; y is flipped because screen coordinates start
		// at the bottom and GUI coordinates at the top.
		this.iconPosition = (Vector2)Camera.main.WorldToScreenPoint(this.transform.position + new Vector3(0, 2, 0));
		this.iconPosition.y = Screen.height - this.iconPosition.y;
		
		if(crushed > 0) // corpse animations
		{
			// The frame after the crush starts, the counter is 2: unlock, a 0.25 bonus with a
			// random word in campaign or operation, a camera shake of 8 and the effect, then
			// Destroy, which takes effect at the end of the frame.
			if(crushed == 2) // burst effect
			{
				UnlockControl.UnlockOperation("SQUAD: Sentry + Spotlight");
				if(LevelControl.gameType == "campaign" || LevelControl.gameType == "operation")
				{
					LevelControl.cCampaign.bonuses += 0.25f;
					string[] bonusNames = new string[]{"revenge", "justice", "vengeance", "judgement", "retribution", "schadenfreude", "punishment", "retaliation"};
					InterfaceControl.MakeBonus("BONUS:  " + bonusNames[Random.Range(0, bonusNames.Length)]);
				}
				CameraControl.shake += 8;
				Object.Instantiate(crushedEffect, this.bodyGraphic.position, Quaternion.Euler(-90, 0, 0));
				Destroy(this.gameObject);
			} // end test for burst
			crushed += 1;
		}
	} // end update

    public virtual void Main() { }
}
