/*
 * Runs the game controller's per-frame logic. It handles pause, cursor lock and an eased time
 * scale, a one-time setup of obstacle and wall clusters, and the fades of the round captions. It
 * then sets off traps touched by guards and thieves, checks the level objective and the final
 * steal, and records unlocks, bonuses, best times and operation scores. Most state lives in static
 * fields on PlayerControl, LevelControl, TransitionControl, ChallengeControl and BossControl.
 * About three seconds after victory or defeat, it picks the next transition for the current game
 * type.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class GodControl : MonoBehaviour
{
	
	/// <summary>
	/// Runs once per rendered frame. Pause and time scale are settled before the trap and objective
	/// checks, and the end-of-level transition is chosen last, after levelStatus may have changed
	/// this frame.
	/// </summary>
	public void Update ()
	{
		// unpauseTicker is reset to 0 on every paused frame and counts up by one per unpaused
		// frame, stopping at 10, so it reads 10 from the tenth frame after unpausing.
		if (paused) {
			unpauseTicker = 0;
			Screen.lockCursor = false;
		} else {
			unpauseTicker++;
			if (unpauseTicker > 10)
				unpauseTicker = 10;
			Screen.lockCursor = true;
		}
		
		
		// Counts down in scaled time and refills to 1 on reaching zero, so it cycles about once
		// per second of game time and stalls while Time.timeScale is 0.
		unusedAssetTimer -= Time.deltaTime;
		if (unusedAssetTimer <= 0)
			unusedAssetTimer = 1;
		
		// Grows by one every frame; nothing here resets it.
		blockTeleportTimer++;
		
		int i;
		int ix;
		int ixx;
		Transform enemy=null;
		Transform trap=null;
				
		// Unscaled wall-clock time between frames, used below for easing that must keep moving
		// when Time.timeScale is 0, where Time.deltaTime would be zero.
		realDeltaTime = Time.realtimeSinceStartup - lastFrameTime;
		lastFrameTime = Time.realtimeSinceStartup;
		
		Vector2 offset;
		Vector2 nearbyOffset;
		
		
		
		// Accumulates scaled time only while the player is spawned and alive, the elevator
		// platform is at 0 and the level is playing; its value becomes the recorded challenge time
		// on victory.
		if (PlayerControl.spawned && ElevatorControl.platformPosition == 0
			&& PlayerControl.health>0 && levelStatus == "playing")
			challengeTimer += Time.deltaTime;
		
		// The flag is set before the work, so each obstacle and wall cluster gets CombineChildren
		// and NoShadows added exactly once per controller instance.
		if (!setupClusters) {
			setupClusters = true;
			
			CombineInstance[] combine = null;
			GameObject cluster = null;
			MeshFilter[] mcf = null;
			MeshFilter mf = null;
			
			if (allObstacleClusters!=null) {
				for (i=0; i<allObstacleClusters.Count; i++) {
					cluster = allObstacleClusters[i];
					mcf = cluster.GetComponentsInChildren<MeshFilter>();
					
					combine = new CombineInstance[mcf.Length];
					ix = 0;
										
					cluster.AddComponent(typeof(CombineChildren));
					cluster.AddComponent(typeof(NoShadows));
				}
			}
			
			if (allWallClusters!=null) {
				for (i=0; i<allWallClusters.Count; i++) {
					cluster = allWallClusters[i];
					
					cluster.AddComponent(typeof(CombineChildren));
					cluster.AddComponent(typeof(NoShadows));
				}
			}
		}
		
		// roundDisplayTimer advances for the first 10 seconds of game time, then stops. In
		// building mode, a floor alpha starting at 0 climbs 0.5 per second from 2 s, reaches 1 at
		// 4 s and holds. It falls from 7 s and reaches 0 at 9 s.
		if (roundDisplayTimer < 10)
		{
			roundDisplayTimer += Time.deltaTime;
		
			if (LevelControl.gameType == "building") {
				if (roundDisplayTimer > 7) {
					floorDisplayAlpha -= Time.deltaTime*0.5f;
					if (floorDisplayAlpha < 0)
						floorDisplayAlpha = 0;
				} else if (roundDisplayTimer > 2) {
					floorDisplayAlpha += Time.deltaTime*0.5f;
					if (floorDisplayAlpha > 1)
						floorDisplayAlpha = 1;
				}
			} if (LevelControl.gameType == "campaign") {
				
				if (roundDisplayTimer > 6) {
					buildingDisplayAlpha -= Time.deltaTime*0.75f;
					if (buildingDisplayAlpha < 0)
						buildingDisplayAlpha = 0;
				} else if (roundDisplayTimer > 1) {
					buildingDisplayAlpha += Time.deltaTime*0.5f;
					if (buildingDisplayAlpha > 1)
						buildingDisplayAlpha = 1;
				}
			
				if (roundDisplayTimer > 7) {
					floorDisplayAlpha -= Time.deltaTime*0.75f;
					if (floorDisplayAlpha < 0)
						floorDisplayAlpha = 0;
				} else if (roundDisplayTimer > 2) {
					floorDisplayAlpha += Time.deltaTime*0.5f;
					if (floorDisplayAlpha > 1)
						floorDisplayAlpha = 1;
				}
			}
		}
		
		
		// Counts down in scaled time and is clamped so it settles at exactly 0.
		if (upgradeTextTimer > 0) {
			upgradeTextTimer -= Time.deltaTime;
			if (upgradeTextTimer<0)
				upgradeTextTimer=0;
		}
		
		//PAUSING
		if (cInput.GetButtonDown("Pause") || Input.GetKeyDown(KeyCode.Escape)) {
			
			// While konamiCodeIndex is 8 or more, the pause input is ignored. Unpausing is
			// otherwise always allowed, but pausing also needs no pending transition and
			// endingLevel other than 3.
			if (MenuControllerControl.konamiCodeIndex < 8) {
				if (paused) 
					paused = false;
				else
					if (TransitionControl.transitionAction==string.Empty && GodControl.endingLevel != 3)
						paused = true;				
			}
		}
		
		
		// The target scale drops to 0 only when no transition is pending, so pausing during a
		// transition keeps the previous target.
		if (paused)
		{
			if (gTimeScale != 0 && TransitionControl.transitionAction==string.Empty) {
				gTimeScale = 0;
			}
		}
		else
			gTimeScale = 1;
		
		// Slowing down snaps: if the current scale is above the target or within 0.05 of it, it is
		// set exactly. Speeding up eases by 6*realDeltaTime of the remaining gap, about 0.1 per
		// frame at 60 fps, until the gap is under 0.05 and snaps to 1.
		if (Mathf.Abs(Time.timeScale-gTimeScale)<0.05f || Time.timeScale>gTimeScale) {
			Time.timeScale = gTimeScale;
		} else
			Time.timeScale = Mathf.Lerp(Time.timeScale,gTimeScale,50*0.12f*realDeltaTime);
			
		
		// The scanline overlay fades in only while time is fully stopped, using real time so it
		// still animates at scale 0.
		if (Time.timeScale == 0)
			scanlineAlpha = Mathf.Lerp(scanlineAlpha, 1, 4*realDeltaTime);
		else
			scanlineAlpha = Mathf.Lerp(scanlineAlpha, 0, 4*realDeltaTime);
		
		
		// The SSAO component is switched only when it differs from the video option, not written
		// every frame.
		if (VideoOptionsControl.SSAO == true){
			if (ssao.enabled == false) 
				ssao.enabled = true;
		} else if (ssao.enabled == true) {
			ssao.enabled = false;
		}
		
		
		
		
		//CHECKING ENEMIES FOR TRAPS
		GuardControl guardScript=null;
		Transform tempEnemy=null;
		bool trapSuper;
		int numberOfTriggeredThieves;
		
		// Applies only in the boss level (endingLevel 2) while a boss exists and its stage is
		// neither 2 nor 5. Distances here and below use x and z only and ignore height.
		if (endingLevel == 2 && cBoss!=null && BossControl.currentStage!=2 && BossControl.currentStage!=5) { 
			for (i=0; i<traps.Count; i++) {
				trap = traps[i];
				
				offset.x = cBoss.transform.position.x-trap.position.x;
				offset.y = cBoss.transform.position.z-trap.position.z;
				if (offset.magnitude<1.5f || (((TrapControl)trap.GetComponent(typeof(TrapControl))).killTimer>7)) {//if trap should be killed and the enemy is close by, kill it before it harms anything (otherwise it will be explode via pie event).
					traps.RemoveAt(i);
					Instantiate(TrapControl.explodeEffect, trap.position, Quaternion.identity);
					Destroy(trap.gameObject);
					// Steps back so the trap shifted into slot i by RemoveAt is still checked.
					i--;
				}
			}
		}
		
		
		
		// Null entries are pruned in place, and i is stepped back to keep the next entry.
		for (i=0; i<enemies.Count; i++) {//creep through array enemy in outer loop
			enemy = enemies[i];
			
			if (enemy==null) {
				enemies.RemoveAt(i);
				i--;
				continue;
			}
			
			// Only guards and thieves set off traps, and each one is tested against every trap
			// within 1 unit.
			if (enemy.tag=="Guard" || enemy.tag=="Thief") {
				for (ix=0; ix<traps.Count; ix++) {//loop through traps for each enemy to compare 
					trap = traps[ix];
			
					offset.x = enemy.position.x-trap.position.x;
					offset.y = enemy.position.z-trap.position.z;
					// When a trap fires, every guard and thief within 2.5 units of it is affected,
					// including the one that set it off. Guards are stunned and thieves are
					// flagged and counted.
					if (offset.magnitude<1) {//if enemy is close enough to setoff trap
						trapSuper = false;
						numberOfTriggeredThieves = 0;
						// Entries after index i are not pruned yet, so a destroyed one is skipped.
						for (ixx =0; ixx<enemies.Count; ixx++) {//checking for other nearby enemies to setoff muliple traps
							tempEnemy = enemies[ixx];
	
							if (tempEnemy!=null && (tempEnemy.tag=="Guard" || tempEnemy.tag=="Thief")) {
								nearbyOffset.x = tempEnemy.position.x-trap.position.x;
								nearbyOffset.y = tempEnemy.position.z-trap.position.z;
						 		 
								if (nearbyOffset.magnitude < 2.5) {//checking nearby units
									if (tempEnemy.tag=="Guard") {
										guardScript = (GuardControl)tempEnemy.gameObject.GetComponent(typeof(GuardControl));
										// Stun length is 10, and the guard is registered with
										// InterfaceControl.AddTimer together with its script.
										guardScript.stunTimer = 10;
										InterfaceControl.AddTimer(tempEnemy,guardScript);
									} else {
										// A thief caught within 2.75 units of the boss during
										// stage 2 moves the boss to stage 3; the trap itself does
										// the same at 2 units below.
										if (endingLevel==2 && BossControl.currentStage==2 && (tempEnemy.position-cBoss.transform.position).magnitude<2.75f) {
											BossControl.currentStage = 3;
										}
										numberOfTriggeredThieves += 1;
										
										((ThiefControl)tempEnemy.gameObject.GetComponent(typeof(ThiefControl))).hitTrap = true;
										
										// If any caught thief is in superMode, the trap counts as
										// super for the floor-trap combo below.
										if (((ThiefControl)tempEnemy.gameObject.GetComponent(typeof(ThiefControl))).superMode)
											trapSuper = true;
									
									}
						
								}
							}
						}
					
						// A single trap catching two or more thieves unlocks an operation.
						if (numberOfTriggeredThieves>=2)
							UnlockControl.UnlockOperation("MANDATORY: Stun");
					
						traps.RemoveAt(ix);
						Instantiate(TrapControl.explodeEffect, trap.position, Quaternion.identity);
						
						if (endingLevel==2 && BossControl.currentStage==2 && (trap.position-cBoss.transform.position).magnitude<2) {
							BossControl.currentStage = 3;
						}
					
						// The trap's tile is the floor of its x and z, so a trap at (3.6, 7.2)
						// lands on tile (3, 7). If that tile is a floor-trap tile, non-alpha
						// builds unlock the combo and turn on tile-trap superMode. whiteSuper is
						// also set if the trap was super.
						Vector2 trapTile = new Vector2 ( (Mathf.Floor(trap.position.x)),(Mathf.Floor(trap.position.z)) );
						if (TileTrapControl.trapTiles.IndexOf(trapTile) != -1) {
							if (AlphaVersionControl.alphaVersion == false) {
								UnlockControl.UnlockOperation("SQUAD: Floor Trap + Sensor Bomb");
								TileTrapControl.superMode = true;
								if (trapSuper)
									TileTrapControl.whiteSuper = true;
							}
						}
						
						Destroy(trap.gameObject); 
					}
				}
			}
		}
		
		//COMPLETE LEVEL CHECKS
		
		if (stolenObstacles>=totalObstacles*burglaryGoal)
			foodComplete = true;
		
		// Mashy-smashy operations enter the objective branch even when the objective is "none",
		// and then complete once no untagged enemies remain.
		bool forceComplete = false;
		
		if (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.mashySmashyMode)
			forceComplete = true;
		
		if (!objectiveComplete && (objective!="none" || forceComplete)) {//If it's an objective not yet completed, determine if the player has completed it
				
				// The key counts only when the hero is within 1 unit, spawned, not teleporting,
				// and grabbingKey is set. Because grabbingKey is cleared at the end of every
				// frame, the grab must happen that same frame.
				if (objective=="key") {
					offset.x = hero.transform.position.x-key.transform.position.x;
					offset.y = hero.transform.position.z-key.transform.position.z;
					
					if (offset.magnitude<1) {
						if (!PlayerControl.teleporting && PlayerControl.spawned
							&& PlayerControl.grabbingKey) {
							
							Destroy(key);
							objectiveComplete = true;
							PlayerControl.lightMode = "steal";
						}
					}
				} else if (objective=="sequence") {
					// Pads are visited from the end of both lists backward, so the last entry is
					// the current target. sequenceTargets and sequenceSpawnPositions must stay
					// equal in length and order, because both are popped together.
					if (sequenceSpawnPositions.Count>0 && PlayerControl.spawned && !PlayerControl.teleporting) {
						Vector2 heroTile = new Vector2((Mathf.Floor(hero.transform.position.x)),(Mathf.Floor(hero.transform.position.z)));
						
						// Reaching the target tile switches that pad off and pops it. The new last
						// pad turns red; when the lists empty, the objective completes.
						if (heroTile == sequenceSpawnPositions[sequenceSpawnPositions.Count-1]) {
							TutorialControl.CloseTutorial("sequence start");
							
							((SequencePadControl)sequenceTargets[sequenceTargets.Count-1].GetComponent(typeof(SequencePadControl))).mode = "off";
							
							sequenceTargets.RemoveAt(sequenceTargets.Count-1);
							sequenceSpawnPositions.RemoveAt(sequenceSpawnPositions.Count-1);
							
							if (sequenceSpawnPositions.Count == 0) {
								objectiveComplete = true;
							} else {
								((SequencePadControl)sequenceTargets[sequenceTargets.Count-1].GetComponent(typeof(SequencePadControl))).mode = "red";
							}
						}
					}
				} else if (objective=="tag") {
					// The tag objective completes once the untaggedEnemies list is empty.
					if (untaggedEnemies.Count == 0)
						objectiveComplete = true;
				}
				
				if (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.mashySmashyMode) {
					if (untaggedEnemies.Count == 0)
						objectiveComplete = true;
				}
			} else {
				// Once the objective is complete, or without one, the player must reach the burglary goal,
				// or boss stage 5 in the boss level, then press Steal within 0.7 of the start flag.
				if ((stolenObstacles>=totalObstacles*burglaryGoal && endingLevel != 2) || (endingLevel==2 && BossControl.currentStage == 5)) {//or if there isn't an objective, there's another way to complete
					offset.x = hero.transform.position.x-startFlag.transform.position.x;
					offset.y = hero.transform.position.z-startFlag.transform.position.z;
				
					// Besides distance and the press, the player must be visible, not teleporting,
					// carrying no dropped mandatories, and the level must still be playing. As a
					// result, this branch fires on one frame only.
					if (offset.magnitude<0.7f && levelStatus == "playing" && PlayerControl.spawned
						&& PlayerControl.invisibility==0 && !PlayerControl.teleporting 
						&& PlayerControl.droppedMandatories == 0 && cInput.GetButtonDown("Steal") && endingLevel != 3) {//if player is near enough and has finished the steal
						
						// Everything down to the score saving runs on this frame only, because
						// levelStatus stops being "playing".
						levelStatus = "victory";
					
					
						// These unlocks need the first floor. They read buildingsCompleted before
						// the end-of-building increment, and the chain is exclusive, so Boss Run
						// is checked only when the count is neither 2 nor 4.
						if (LevelControl.gameType == "campaign" 
							&& LevelControl.cBuilding.currentFloor == 1) {
							if (LevelControl.cCampaign.buildingsCompleted == 2) { //campaign & normal
								UnlockControl.UnlockOperation("CLASSIC: Normal");
							} else if (LevelControl.cCampaign.buildingsCompleted == 4) {//campaign & hard
								UnlockControl.UnlockOperation("CLASSIC: Hard");
							} else if (endingLevel == 2) {//campaign + boss
								UnlockControl.UnlockOperation("CLASSIC: Boss Run");
								// Boss Run with a starting difficulty of at least 0.56 also
								// unlocks the elite FPS operation.
								if (LevelControl.cCampaign.startingDifficulty>=0.56f) {
									UnlockControl.UnlockOperation("ELITE: FPS");
								}
							}
						}
					
					if (LevelControl.gameType == "campaign" || LevelControl.gameType == "operation") {
						if (PlayerControl.noDamageClear) {
							// A no-damage clear adds 0.25 to campaign bonuses, which later feed
							// the operation score.
							LevelControl.cCampaign.bonuses = LevelControl.cCampaign.bonuses + 0.25f;
							InterfaceControl.MakeBonus("BONUS:  no damage");
						}
					}
					
					if (LevelControl.gameType == "campaign" || LevelControl.gameType == "operation") {
						// Counts consecutive clears with both max food and no damage; any clear
						// missing either resets it to 0, and a streak of 4 unlocks Fragility.
						if (maxFood && PlayerControl.noDamageClear) {
							LevelControl.cCampaign.maxFoodNoDamageCounter = LevelControl.cCampaign.maxFoodNoDamageCounter + 1;
							if (LevelControl.cCampaign.maxFoodNoDamageCounter >= 4)
								UnlockControl.UnlockOperation("ELITE: Fragility");
						} else
							LevelControl.cCampaign.maxFoodNoDamageCounter = 0;
					}
					
					if (LevelControl.gameType == "challenge") {
						// Best times are stored under "challenge_" plus the challenge title, and a
						// lower time replaces the saved one.
						if (JSONPlayerPrefs.HasKey("challenge_"+ChallengeControl.selectedChallenge.title)){
							
							float newTime = challengeTimer;
							float oldTime = JSONPlayerPrefs.GetFloat("challenge_"+ChallengeControl.selectedChallenge.title);
							
							if (newTime < oldTime) {
								JSONPlayerPrefs.SetFloat("challenge_"+ChallengeControl.selectedChallenge.title, challengeTimer);
								
								ChallengeControl.selectedChallenge.fastestTime = challengeTimer;
								
								InterfaceControl.newBestTime = true;
							}
						} else {
							// The first clear is always stored as the best time.
							JSONPlayerPrefs.SetFloat("challenge_"+ChallengeControl.selectedChallenge.title, challengeTimer);
							
							ChallengeControl.selectedChallenge.fastestTime = challengeTimer;
							
							// The first clear of any of the three listed titles checks whether all
							// three now have saved times, and unlocks the squad operation if so.
							if (new List<string>(new string[]{"Catherine","Zeta","Jones"}).IndexOf(ChallengeControl.selectedChallenge.title) != -1) {
								if (JSONPlayerPrefs.HasKey("challenge_Catherine")
									&& JSONPlayerPrefs.HasKey("challenge_Zeta")
									&& JSONPlayerPrefs.HasKey("challenge_Jones")) {
									
									UnlockControl.UnlockOperation("SQUAD: Laser + Sliding Wall");
								}
							}
						}
					}
						
					
					// Runs only when the final operation level is cleared. The base score uses
					// integer division: with 6 levels, index 5 gives 6/2 = 3. Adding bonuses of
					// 0.5 and then a multiplier of 2 gives 7, which is saved only if higher.
					if (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.cLevelIndex == ChallengeControl.selectedOperation.levels.Count-1) {
						float newScore = (ChallengeControl.selectedOperation.cLevelIndex+1)/2;
						newScore = (newScore +LevelControl.cCampaign.bonuses) * ChallengeControl.selectedOperation.multiplier;
						if (JSONPlayerPrefs.HasKey("operation_score_"+ChallengeControl.selectedOperation.title)){
							float oldScore = JSONPlayerPrefs.GetFloat("operation_score_"+ChallengeControl.selectedOperation.title);
							if (newScore > oldScore) {
								JSONPlayerPrefs.SetFloat("operation_score_"+ChallengeControl.selectedOperation.title, newScore);
								ChallengeControl.selectedOperation.highScore = newScore;
							}
						} else {
							JSONPlayerPrefs.SetFloat("operation_score_"+ChallengeControl.selectedOperation.title, newScore);
							ChallengeControl.selectedOperation.highScore = newScore;
						}
					}
				}
				}
			}
		
		
		
		// Cleared after the objective checks, so a key grab counts only on the frame it was set.
		if (PlayerControl.grabbingKey)
			PlayerControl.grabbingKey=false;
		
		// resetTimer runs in scaled time after victory or defeat, and after 3 s a transition is
		// chosen. Most branches act only while transitionAction is empty, so floor counters
		// advance once even though this runs every later frame.
		if (levelStatus == "defeat" || levelStatus == "victory") {
			resetTimer += Time.deltaTime;
			if (resetTimer>3)
			{	
				if (LevelControl.gameType == "single") {
					
					if (TransitionControl.transitionAction == string.Empty) {//default reset
						// Auto-difficulty regenerates the level at the same size and difficulty
						// before either outcome.
						if (LevelControl.cLevel.autoDifficulty) {
							levelScript.MakeLevelDifficulty(LevelControl.cLevel.levelWidth,LevelControl.cLevel.levelHeight,LevelControl.cLevel.difficulty);
						}
						if (levelStatus == "defeat") {
							TransitionControl.loadingText = "shuffling";
							TransitionControl.transitionAction="game";
						} else
							TransitionControl.transitionAction="menu";
					}
					
					
				} else if (LevelControl.gameType == "building") {
					if (levelStatus=="defeat") {
						if (TransitionControl.transitionAction == string.Empty) {
							TransitionControl.transitionAction="menu";
						}
					} else {
						if (TransitionControl.transitionAction == string.Empty) {
							// With 3 floors, a win on floor 1 moves to 2 and builds it. A win that
							// takes currentFloor to 3 equals floors and goes to the menu.
							LevelControl.cBuilding.currentFloor += 1;
							
							if (LevelControl.cBuilding.currentFloor==LevelControl.cBuilding.floors) {
								TransitionControl.transitionAction="menu";
							} else {
								levelScript.MakeBuildingLevel();
								
								TransitionControl.loadingText = "shuffling";
								TransitionControl.transitionAction="game";
							}
						}
					}
				} else if (LevelControl.gameType == "campaign") {
					if (levelStatus=="defeat") {
						if (TransitionControl.transitionAction == string.Empty) {
							TransitionControl.transitionAction="stats";
						}
					} else {
						if (TransitionControl.transitionAction == string.Empty) {
							// A win advances the floor, counts it and raises the unlock level.
							// Finishing a building adds 0.15 difficulty, builds a new building and
							// shows an intermission.
							LevelControl.cBuilding.currentFloor += 1;
							LevelControl.cCampaign.floorsCompleted += 1;
							UnlockControl.RaiseLevel();
							if (LevelControl.cBuilding.currentFloor==LevelControl.cBuilding.floors) {
								LevelControl.cCampaign.buildingsCompleted += 1;
								LevelControl.cCampaign.currentDifficulty = LevelControl.cCampaign.currentDifficulty +0.15f;
								
								levelScript.MakeCampaignBuilding();
								
								currentBuildingNumber = LevelControl.cCampaign.buildingsCompleted-1;
								newBuilding=true;
								TransitionControl.transitionAction="intermission";
								
								// The caption is set only for 1, 3 or 4 buildings completed; other
								// counts keep the previous caption.
								if (LevelControl.cCampaign.buildingsCompleted==1) {
									TransitionControl.buildingCaption = 0;
								} else if (LevelControl.cCampaign.buildingsCompleted==3) {
									TransitionControl.buildingCaption = 2;
								} else if (LevelControl.cCampaign.buildingsCompleted==4) {
									TransitionControl.buildingCaption = 3;
								}
							} else {
								currentBuildingNumber = LevelControl.cCampaign.buildingsCompleted;
								// Equals the value currentFloor had before the increment above.
								currentFloorNumber = LevelControl.cBuilding.currentFloor-1;
								newBuilding=false;
								
								levelScript.MakeBuildingLevel();
							
								TransitionControl.transitionAction="game";
								TransitionControl.loadingText = "loading";
							}
						}
					}
				} else if (LevelControl.gameType == "operation") {
					if (levelStatus=="defeat") {
						if (TransitionControl.transitionAction == string.Empty) {
							// A defeat resets the multiplier to 1 and scores without it. For
							// example, index 3 gives 4/2 = 2 plus bonuses, saved only if higher.
							LevelControl.cCampaign.multiplier = 1;
							TransitionControl.transitionAction="stats";
							float newScore = (ChallengeControl.selectedOperation.cLevelIndex + 1) / 2;
							newScore = newScore + LevelControl.cCampaign.bonuses;
							
							if (JSONPlayerPrefs.HasKey("operation_score_"+ChallengeControl.selectedOperation.title)){
								float oldScore = JSONPlayerPrefs.GetFloat("operation_score_"+ChallengeControl.selectedOperation.title);
								if (newScore > oldScore) {
									JSONPlayerPrefs.SetFloat("operation_score_"+ChallengeControl.selectedOperation.title, newScore);
									ChallengeControl.selectedOperation.highScore = newScore;
								}
							} else {
								JSONPlayerPrefs.SetFloat("operation_score_"+ChallengeControl.selectedOperation.title, newScore);
								ChallengeControl.selectedOperation.highScore = newScore;
							}
						}
					} else {
						if (TransitionControl.transitionAction == string.Empty) {
							// Levels pair into buildings, so every even index counts one more
							// building completed. Reaching levels.Count ends the run on the stats
							// screen, where the final score was already saved at victory.
							ChallengeControl.selectedOperation.cLevelIndex += 1;
							
							if (ChallengeControl.selectedOperation.cLevelIndex % 2 == 0)
								LevelControl.cCampaign.buildingsCompleted += 1;
							
							if (ChallengeControl.selectedOperation.cLevelIndex==ChallengeControl.selectedOperation.levels.Count) {
								TransitionControl.transitionAction="stats";
							} else {
								ChallengeControl.selectedOperation.SetLevel();
								
								// An even index starts a new building with an intermission; an odd
								// index continues to the next floor of the same building.
								if (ChallengeControl.selectedOperation.cLevelIndex % 2 == 0) {
									levelScript.MakeOperationBuilding();
									currentBuildingNumber = LevelControl.cCampaign.buildingsCompleted-1;
									newBuilding=true;
									TransitionControl.transitionAction="intermission";
								} else {
									levelScript.MakeBuildingLevel();
									TransitionControl.transitionAction="game";
								}
							}
						}
					}
				} else if (LevelControl.gameType == "challenge") {
					if (levelStatus=="defeat") {
						if (TransitionControl.transitionAction == string.Empty) {
							// A challenge defeat rebuilds a level of the same size and retries; a
							// win returns to the menu.
							levelScript.MakeLevel(LevelControl.cLevel.levelWidth,LevelControl.cLevel.levelHeight);
							TransitionControl.loadingText = "shuffling";
							TransitionControl.transitionAction="game";
						}
					} else {
						TransitionControl.transitionAction="menu";
					}
				} else if (LevelControl.gameType == "tutorial") {
					if (TransitionControl.transitionAction == string.Empty) {
						// A tutorial that is not won is rebuilt and retried. A win advances the
						// floor and returns to the menu when it reaches the floor count.
						if (levelStatus != "victory") {
							levelScript.MakeTutorialLevel();
							TransitionControl.transitionAction = "game";
						} else {
						
							LevelControl.cBuilding.currentFloor += 1;
							if (LevelControl.cBuilding.currentFloor==LevelControl.cBuilding.floors) {
								TransitionControl.transitionAction="menu";
							} else {
								levelScript.MakeTutorialLevel();
								TransitionControl.transitionAction="game";
							}
						}
					}
				}
			}
		}
	}
}
