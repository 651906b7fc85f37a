/*
 * Describes one level's size, enemy, wall, gadget, health and upgrade counts, goals and objective.
 * The constructor picks these by game mode: campaign counts come from streak counters on
 * LevelControl.cCampaign, which it also advances, so each construction changes the campaign.
 * Operation and challenge settings are copied from ChallengeControl's selected entries, whose
 * letter strings are expanded into item and enemy name lists. Several fields start as -1
 * placeholders that LevelControl's level builders may replace.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class LevelData
{
	public int levelWidth;
	public int levelHeight;
	public int spawnEnemies;
	public int numberOfWalls;
	public float burglaryGoal;
	public float objectSpawnChance;
	public float targetGadgets;
	public bool autoDifficulty;
	public float difficulty;
	public string objective;
	public float totalHealingValue;
	public int healthPacks;
	public int upgradeBoxes;
	
	public LevelData(int w, int h)
	{
		levelWidth = w;
		levelHeight = h;
		int i = default(int);
		if (LevelControl.gameType == "campaign")
		{
			// Health packs scale with how many levels passed without one; a base of 0.25..1 is
			// raised to a power that grows 0.2 per completed building, shrinking it later on.
			// Example: base 0.5, no buildings done and 3 rounds since health give 1.5, truncated
			// to 1, then -1..1 is added.
			healthPacks = (int)(Mathf.Pow(UnityEngine.Random.value * 0.75f + 0.25f, LevelControl.cCampaign.buildingsCompleted * 0.2f + 1f) * LevelControl.cCampaign.roundsSinceHealth);
			healthPacks += UnityEngine.Random.Range(-1, 2);
		}
		else
		{
			if (LevelControl.gameType == "operation")
			{
				healthPacks = ChallengeControl.selectedOperation.cLevel.healthBoxes;
			}
			else
			{
				// Square root of area over 1600, doubled: a 40x40 level gives 2, then -2..1 is
				// added.
				healthPacks = (int)(Mathf.Pow((w * h) / 1600f, 0.5f) * 2);
				healthPacks += UnityEngine.Random.Range(-2, 2);
			}
		}
		// Operations keep their configured count; every other mode is clamped to 0..2.
		if (LevelControl.gameType != "operation")
		{
			if (healthPacks > 2)
			{
				healthPacks = 2;
			}
			if (healthPacks < 0)
			{
				healthPacks = 0;
			}
		}
		if (LevelControl.gameType == "campaign")
		{
			// Each campaign level built without a pack lengthens the streak that feeds the formula
			// above; any pack resets it.
			if (healthPacks == 0)
			{
				LevelControl.cCampaign.roundsSinceHealth = LevelControl.cCampaign.roundsSinceHealth + 1;
			}
			else
			{
				LevelControl.cCampaign.roundsSinceHealth = 0;
			}
		}
		if (LevelControl.gameType == "campaign")
		{
			// Same streak scheme for upgrades: base 0.25..1 times one plus rounds without an
			// upgrade, plus -1..1, then clamped to 0..3.
			upgradeBoxes = (int)((UnityEngine.Random.value * 0.75f + 0.25f) * (1f + LevelControl.cCampaign.roundsSinceUpgrade));
			upgradeBoxes += UnityEngine.Random.Range(-1, 2);
		}
		else
		{
			upgradeBoxes = 0;
		}
		if (upgradeBoxes > 3)
		{
			upgradeBoxes = 3;
		}
		if (upgradeBoxes < 0)
		{
			upgradeBoxes = 0;
		}
		bool is_cutscene = false;
		if (LevelControl.gameType == "campaign")
		{
			if (upgradeBoxes == 0)
			{
				LevelControl.cCampaign.roundsSinceUpgrade = LevelControl.cCampaign.roundsSinceUpgrade + 1;
			}
			else
			{
				LevelControl.cCampaign.roundsSinceUpgrade = 0;
			}
			// On the second floor of the fourth building, boxes are raised to 5 minus
			// totalUpgrades; this runs after the 0..3 clamp so it can exceed 3, and is_cutscene
			// exempts it from the tutorial limit below.
			if (LevelControl.cCampaign.buildingsCompleted == 3 && LevelControl.cBuilding.currentFloor == 1 && upgradeBoxes < 5 - LevelControl.cCampaign.totalUpgrades)
			{
				upgradeBoxes = 5 - LevelControl.cCampaign.totalUpgrades;
				is_cutscene = true;
			}
		}
		if (upgradeBoxes > 1 && is_cutscene == false)
		{
			// While any of the scanner, inventory or multiplier tutorials is unread, at most one
			// box appears.
			if (TutorialControl.HasReadTutorial("scanner") == false || TutorialControl.HasReadTutorial("inventory") == false || TutorialControl.HasReadTutorial("multiplier") == false)
			{
				upgradeBoxes = 1;
			}
		}
		// totalHealingValue is not set earlier here, so starting from 0 it ends at 1 after these
		// clamps.
		if (totalHealingValue > 3f)
		{
			totalHealingValue = 3f;
		}
		if (totalHealingValue < 1f)
		{
			totalHealingValue = 1f;
		}
		// -1 marks values not yet chosen; MakeLevelDifficulty and the challenge branch below
		// replace them.
		spawnEnemies = -1;
		numberOfWalls = 0;
		burglaryGoal = -1;
		objectSpawnChance = -1;
		targetGadgets = 2f;
		float roll = UnityEngine.Random.value;
		// Random objective: below 0.25 none, 0.25 up to 0.75 sequence, 0.75 and above tag.
		if (roll >= 0.25f)
		{
			if (roll >= 0.75f)
			{
				objective = "tag";
			}
			else
			{
				objective = "sequence";
			}
		}
		else
		{
			objective = "none";
		}
		// Early campaign buildings override the roll: 0-1 completed none, 2-3 sequence, 4 tag, 5
		// none on the first floor and tag above; from 6 on the roll stands.
		if (LevelControl.gameType == "campaign" && LevelControl.cCampaign.buildingsCompleted < 6)
		{
			if (LevelControl.cCampaign.buildingsCompleted < 2)
			{
				objective = "none";
			}
			else
			{
				if (LevelControl.cCampaign.buildingsCompleted < 4)
				{
					objective = "sequence";
				}
				else
				{
					if (LevelControl.cCampaign.buildingsCompleted == 4)
					{
						objective = "tag";
					}
					else
					{
						if (LevelControl.cBuilding.currentFloor == 0)
						{
							objective = "none";
						}
						else
						{
							objective = "tag";
						}
					}
				}
			}
		}
		// Each letter of the operation's itemString becomes one item name; case picks the plus
		// variant, x, a and r ignore case, and unknown letters add nothing.
		if (LevelControl.gameType == "operation")
		{
			ChallengeControl.selectedOperation.cLevel.items = new List<string>();
			for (i = 0; i < ChallengeControl.selectedOperation.cLevel.itemString.Length; i++)
			{
				string letter = ChallengeControl.selectedOperation.cLevel.itemString.Substring(i, 1);
				if (letter == "i")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("invisible");
				}
				else if (letter == "I")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("invisible+");
				}
				else if (letter == "s")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("sprint");
				}
				else if (letter == "S")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("sprint+");
				}
				else if (letter == "b")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("blocks");
				}
				else if (letter == "B")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("blocks+");
				}
				else if (letter == "t")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("teleport");
				}
				else if (letter == "T")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("teleport+");
				}
				else if (letter == "d")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("dig");
				}
				else if (letter == "D")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("dig+");
				}
				else if (letter == "x" || letter == "X")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("stun");
				}
				else if (letter == "f")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("freebie");
				}
				else if (letter == "F")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("freebie+");
				}
				else if (letter == "q")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("quickcharge");
				}
				else if (letter == "Q")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("quickcharge+");
				}
				else if (letter == "a" || letter == "A")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("armor");
				}
				else if (letter == "r" || letter == "R")
				{
					ChallengeControl.selectedOperation.cLevel.items.Add("random");
				}
			}
		}
		// Challenge and single modes take objective, density, goal and health from the selected
		// challenge and never get upgrade boxes.
		if (LevelControl.gameType == "challenge" || LevelControl.gameType == "single")
		{
			objective = ChallengeControl.selectedChallenge.objective;
			objectSpawnChance = ChallengeControl.selectedChallenge.density;
			burglaryGoal = ChallengeControl.selectedChallenge.burglaryGoal;
			healthPacks = ChallengeControl.selectedChallenge.healthPacks;
			upgradeBoxes = 0;
			// Only single mode rebuilds the enemy and item lists from their letter strings;
			// challenge mode uses the lists already on the challenge.
			if (LevelControl.gameType == "single")
			{
				ChallengeControl.selectedChallenge.enemies = new List<string>();
				for (i = 0; i < ChallengeControl.selectedChallenge.enemyString.Length; i++)
				{
					// Enemy letters are lowered first, so their case does not matter; unknown
					// letters add nothing.
					string letter = ChallengeControl.selectedChallenge.enemyString.Substring(i, 1).ToLower();
					if (letter == "s")
					{
						ChallengeControl.selectedChallenge.enemies.Add("guard");
					}
					else
					{
						if (letter == "l")
						{
							ChallengeControl.selectedChallenge.enemies.Add("easy laser");
						}
						else
						{
							if (letter == "f")
							{
								ChallengeControl.selectedChallenge.enemies.Add("easy floor");
							}
							else
							{
								if (letter == "w")
								{
									ChallengeControl.selectedChallenge.enemies.Add("easy wall");
								}
								else
								{
									if (letter == "o")
									{
										ChallengeControl.selectedChallenge.enemies.Add("spotlight");
									}
									else
									{
										if (letter == "b")
										{
											ChallengeControl.selectedChallenge.enemies.Add("thief");
										}
									}
								}
							}
						}
					}
				}
				ChallengeControl.selectedChallenge.items = new List<string>();
				// Same letter mapping as the operation items above.
				for (i = 0; i < ChallengeControl.selectedChallenge.itemString.Length; i++)
				{
					string letter = ChallengeControl.selectedChallenge.itemString.Substring(i, 1);
					if (letter == "i")
					{
						ChallengeControl.selectedChallenge.items.Add("invisible");
					}
					else if (letter == "I")
					{
						ChallengeControl.selectedChallenge.items.Add("invisible+");
					}
					else if (letter == "s")
					{
						ChallengeControl.selectedChallenge.items.Add("sprint");
					}
					else if (letter == "S")
					{
						ChallengeControl.selectedChallenge.items.Add("sprint+");
					}
					else if (letter == "b")
					{
						ChallengeControl.selectedChallenge.items.Add("blocks");
					}
					else if (letter == "B")
					{
						ChallengeControl.selectedChallenge.items.Add("blocks+");
					}
					else if (letter == "t")
					{
						ChallengeControl.selectedChallenge.items.Add("teleport");
					}
					else if (letter == "T")
					{
						ChallengeControl.selectedChallenge.items.Add("teleport+");
					}
					else if (letter == "d")
					{
						ChallengeControl.selectedChallenge.items.Add("dig");
					}
					else if (letter == "D")
					{
						ChallengeControl.selectedChallenge.items.Add("dig+");
					}
					else if (letter == "x" || letter == "X")
					{
						ChallengeControl.selectedChallenge.items.Add("stun");
					}
					else if (letter == "f")
					{
						ChallengeControl.selectedChallenge.items.Add("freebie");
					}
					else if (letter == "F")
					{
						ChallengeControl.selectedChallenge.items.Add("freebie+");
					}
					else if (letter == "q")
					{
						ChallengeControl.selectedChallenge.items.Add("quickcharge");
					}
					else if (letter == "Q")
					{
						ChallengeControl.selectedChallenge.items.Add("quickcharge+");
					}
					else if (letter == "a" || letter == "A")
					{
						ChallengeControl.selectedChallenge.items.Add("armor");
					}
					else if (letter == "r" || letter == "R")
					{
						ChallengeControl.selectedChallenge.items.Add("random");
					}
				}
			}
			// Counts follow the expanded lists; walls are twice the enemies plus -2..1, so 3
			// enemies give 4 to 7.
			spawnEnemies = ChallengeControl.selectedChallenge.enemies.Count;
			targetGadgets = ChallengeControl.selectedChallenge.items.Count;
			numberOfWalls = (int)Mathf.Round(spawnEnemies * 2 + UnityEngine.Random.Range(-2, 2));
		}
	}
}
