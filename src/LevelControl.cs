/*
 * Builds the current campaign, building and level for each game mode and keeps them in static
 * fields that other code reads. A campaign or operation start creates a Campaign, then a Building,
 * then its first level through MakeBuildingLevel and MakeLevelDifficulty, which scale enemies,
 * walls, gadgets and goals from difficulty and size. SaveCampaign and LoadSaveData round-trip
 * campaign, building and inventory through JSONPlayerPrefs keys. Static entry points call instance
 * methods through myScript, so Start must have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class LevelControl : MonoBehaviour
{
	[NonSerialized]
	public static LevelData cLevel;
	[NonSerialized]
	public static Building cBuilding;
	[NonSerialized]
	public static Campaign cCampaign;
	[NonSerialized]
	public static string gameType;
	[NonSerialized]
	public static bool infiniteCampaign;
	[NonSerialized]
	public static LevelControl myScript;
	
	public virtual void Start()
	{
		myScript = (LevelControl)GetComponent(typeof(LevelControl));
		if (AlphaVersionControl.demoVersion)
		{
			infiniteCampaign = true;
		}
	}
	
	public static void SaveCampaign()
	{
		JSONPlayerPrefs.SetFloat("currentDifficulty", cCampaign.currentDifficulty);
		JSONPlayerPrefs.SetInt("buildingsCompleted", cCampaign.buildingsCompleted);
		JSONPlayerPrefs.SetInt("floorsCompleted", cCampaign.floorsCompleted);
		JSONPlayerPrefs.SetFloat("score", cCampaign.score);
		JSONPlayerPrefs.SetInt("buildingWidth", cBuilding.levelWidth);
		JSONPlayerPrefs.SetInt("buildingHeight", cBuilding.levelHeight);
		JSONPlayerPrefs.SetInt("chunkSeed", cBuilding.chunkSeed);
		JSONPlayerPrefs.SetInt("colorSeed", cBuilding.colorSeed);
		JSONPlayerPrefs.SetFloat("buildingDifficulty1", cBuilding.startDifficulty);
		JSONPlayerPrefs.SetFloat("buildingDifficulty2", cBuilding.finalDifficulty);
		JSONPlayerPrefs.SetInt("buildingFloors", cBuilding.floors);
		JSONPlayerPrefs.SetInt("currentFloor", cBuilding.currentFloor);
		int j = default(int);
		JSONPlayerPrefs.SetInt("inventorySlots", PlayerControl.inventorySlots);
		JSONPlayerPrefs.SetInt("scanners", PlayerControl.scanners);
		// Gadgets are stored under their inventory position, so gadget0 and gadgetCharge0 belong
		// to the first slot; LoadSaveData reads them back by the same index.
		for (j = 0; j < PlayerControl.inventory.Count; j++)
		{
			JSONPlayerPrefs.SetString("gadget" + j, PlayerControl.inventory[j].type);
			JSONPlayerPrefs.SetFloat("gadgetCharge" + j, PlayerControl.inventory[j].charge);
		}
		JSONPlayerPrefs.SetFloat("health", PlayerControl.health);
		JSONPlayerPrefs.Save();
	}
	
	public static void LoadSaveData()
	{
		// MakeCampaign builds a fresh campaign and building, with new seeds and a level for floor
		// 0; the lines below then overwrite them with the saved values.
		myScript.MakeCampaign(0);
		cCampaign.currentDifficulty = JSONPlayerPrefs.GetFloat("currentDifficulty");
		cCampaign.buildingsCompleted = JSONPlayerPrefs.GetInt("buildingsCompleted");
		cCampaign.floorsCompleted = JSONPlayerPrefs.GetInt("floorsCompleted");
		cCampaign.score = JSONPlayerPrefs.GetFloat("score");
		myScript.MakeBuilding(JSONPlayerPrefs.GetInt("buildingWidth"), JSONPlayerPrefs.GetInt("buildingHeight"), JSONPlayerPrefs.GetFloat("buildingDifficulty1"), JSONPlayerPrefs.GetFloat("buildingDifficulty2"), JSONPlayerPrefs.GetInt("buildingFloors"));
		cBuilding.chunkSeed = JSONPlayerPrefs.GetInt("chunkSeed");
		cBuilding.colorSeed = JSONPlayerPrefs.GetInt("colorSeed");
		cBuilding.currentFloor = JSONPlayerPrefs.GetInt("currentFloor");
		PlayerControl.scanners = JSONPlayerPrefs.GetInt("scanners");
		PlayerControl.inventorySlots = JSONPlayerPrefs.GetInt("inventorySlots");
		int i = default(int);
		PlayerControl.loadedGadgets = new List<string>();
		PlayerControl.loadedGadgetCharges = new List<float>();
		// Only indices below the saved slot count are checked and gaps are skipped, so the loaded
		// lists can be shorter than inventorySlots.
		for (i = 0; i < PlayerControl.inventorySlots; i++)
		{
			if (JSONPlayerPrefs.HasKey("gadget" + i))
			{
				PlayerControl.loadedGadgets.Add(JSONPlayerPrefs.GetString("gadget" + i));
				PlayerControl.loadedGadgetCharges.Add(JSONPlayerPrefs.GetFloat("gadgetCharge" + i));
			}
		}
		PlayerControl.loadedHealth = JSONPlayerPrefs.GetFloat("health");
		PlayerControl.loading = true;
		// The save is deleted as soon as it is read, so a run can be resumed once unless it is
		// saved again.
		DeleteSaveData();
		// Rebuilds the level now that currentFloor holds the saved value rather than 0.
		myScript.MakeBuildingLevel();
	}
	
	public static void DeleteSaveData()
	{
		JSONPlayerPrefs.DeleteKey("currentDifficulty");
		JSONPlayerPrefs.DeleteKey("buildingsCompleted");
		JSONPlayerPrefs.DeleteKey("floorsCompleted");
		JSONPlayerPrefs.DeleteKey("score");
		JSONPlayerPrefs.DeleteKey("buildingWidth");
		JSONPlayerPrefs.DeleteKey("buildingHeight");
		JSONPlayerPrefs.DeleteKey("chunkSeed");
		JSONPlayerPrefs.DeleteKey("colorSeed");
		JSONPlayerPrefs.DeleteKey("buildingDifficulty1");
		JSONPlayerPrefs.DeleteKey("buildingDifficulty2");
		JSONPlayerPrefs.DeleteKey("buildingFloors");
		JSONPlayerPrefs.DeleteKey("currentFloor");
		int j = default(int);
		// Reads the saved slot count on every pass, so this loop has to run before the
		// inventorySlots key is deleted below.
		for (j = 0; j < JSONPlayerPrefs.GetInt("inventorySlots"); j++)
		{
			JSONPlayerPrefs.DeleteKey("gadget" + j);
			JSONPlayerPrefs.DeleteKey("gadgetCharge" + j);
		}
		JSONPlayerPrefs.DeleteKey("inventorySlots");
		JSONPlayerPrefs.DeleteKey("scanners");
		JSONPlayerPrefs.DeleteKey("health");
		JSONPlayerPrefs.Save();
	}
	
	public virtual void MakeCampaign(float difficulty)
	{
		cCampaign = new Campaign(difficulty);
		MakeCampaignBuilding();
	}
	
	public virtual void MakeCampaignBuilding()
	{
		GodControl.storyLevel = false;
		float startDiff = default(float);
		float finalDiff = default(float);
		// Each building spans 0.3 of difficulty around the campaign value, clipped to 0..1; at 0.9
		// this gives 0.75 to 1.
		startDiff = cCampaign.currentDifficulty - 0.15f;
		finalDiff = cCampaign.currentDifficulty + 0.15f;
		if (startDiff < 0)
		{
			startDiff = 0;
		}
		if (finalDiff > 1)
		{
			finalDiff = 1;
		}
		// The base side grows by 4 per completed building from 12 up to 32, then each side is
		// scaled on its own by 0.85..1.15; after two buildings the base is 20, giving 17 to 23.
		int width = (int)(Mathf.Min(12 + cCampaign.buildingsCompleted * 4, 32) * UnityEngine.Random.Range(0.85f, 1.15f));
		int height = (int)(Mathf.Min(12 + cCampaign.buildingsCompleted * 4, 32) * UnityEngine.Random.Range(0.85f, 1.15f));
		int floorCount = 2;
		// Only the building started after six completions gets a third floor, and only outside the
		// infinite campaign.
		if (cCampaign.buildingsCompleted == 6 && infiniteCampaign == false)
		{
			floorCount = 3;
		}
		MakeBuilding(width, height, startDiff, finalDiff, floorCount);
	}
	
	public static void MakeOperation()
	{
		GodControl.storyLevel = false;
		// Resets the operation to its first level before the campaign and building are made from
		// it.
		ChallengeControl.selectedOperation.cLevelIndex = 0;
		ChallengeControl.selectedOperation.SetLevel();
		cCampaign = new Campaign(0);
		cCampaign.multiplier = ChallengeControl.selectedOperation.multiplier;
		myScript.MakeOperationBuilding();
	}
	
	public virtual void MakeOperationBuilding()
	{
		GodControl.storyLevel = false;
		int width = ChallengeControl.selectedOperation.cLevel.levelWidth;
		int height = ChallengeControl.selectedOperation.cLevel.levelHeight;
		// Operation buildings always have two floors and a zero difficulty range;
		// MakeBuildingLevel takes difficulty from the operation's level instead.
		MakeBuilding(width, height, 0, 0, 2);
	}
	
	public virtual void MakeTutorialBuilding()
	{
		GodControl.storyLevel = false;
		// Creates only the building and leaves cLevel unchanged; MakeTutorialLevel builds the
		// level for the current floor.
		cBuilding = new Building(12, 12, 0, 0, 4);
	}
	
	public virtual void MakeTutorialLevel()
	{
		GodControl.storyLevel = false;
		// Floors 0 to 3 each get fixed settings; any other floor keeps what the LevelData
		// constructor chose.
		cLevel = new LevelData(12, 12);
		cLevel.autoDifficulty = false;
		if (cBuilding.currentFloor == 0)
		{
			cLevel.spawnEnemies = 0;
			cLevel.numberOfWalls = 0;
			cLevel.burglaryGoal = 0.5f;
			cLevel.targetGadgets = 0;
			cLevel.objectSpawnChance = 0.15f;
			cLevel.objective = "key";
			cLevel.healthPacks = 0;
			cLevel.upgradeBoxes = 0;
		}
		else
		{
			if (cBuilding.currentFloor == 1)
			{
				cLevel.spawnEnemies = 1;
				cLevel.numberOfWalls = 4;
				cLevel.burglaryGoal = 0.5f;
				cLevel.targetGadgets = 1;
				cLevel.objectSpawnChance = 0.15f;
				cLevel.objective = "key";
				cLevel.healthPacks = 0;
				cLevel.upgradeBoxes = 0;
			}
			else
			{
				if (cBuilding.currentFloor == 2)
				{
					cLevel.spawnEnemies = 2;
					cLevel.numberOfWalls = 4;
					cLevel.burglaryGoal = 0.5f;
					cLevel.targetGadgets = 1;
					cLevel.objectSpawnChance = 0.15f;
					cLevel.objective = "tag";
					cLevel.healthPacks = 0;
					cLevel.upgradeBoxes = 0;
				}
				else
				{
					if (cBuilding.currentFloor == 3)
					{
						cLevel.spawnEnemies = 0;
						cLevel.numberOfWalls = 0;
						cLevel.burglaryGoal = 0.5f;
						cLevel.targetGadgets = 0;
						cLevel.objectSpawnChance = 0.15f;
						cLevel.objective = "key";
						cLevel.healthPacks = 1;
						cLevel.upgradeBoxes = 1;
					}
				}
			}
		}
	}
	
	public virtual void MakeBuilding(int w, int h, float startDiff, float finalDiff, int floorCount)
	{
		GodControl.storyLevel = false;
		cBuilding = new Building(w, h, startDiff, finalDiff, floorCount);
		MakeBuildingLevel();
	}
	
	public virtual void MakeBuildingLevel()
	{
		GodControl.storyLevel = false;
		if (gameType != "operation")
		{
			float difficulty = default(float);
			// Fraction of the way through the building: with 3 floors, floor 1 gives 0.5, so
			// difficulty lands midway between start and final, and the top floor gets
			// finalDifficulty.
			float floorShare = cBuilding.currentFloor / (cBuilding.floors - 1f);
			difficulty = cBuilding.startDifficulty + (cBuilding.finalDifficulty - cBuilding.startDifficulty) * floorShare;
			MakeLevelDifficulty(cBuilding.levelWidth, cBuilding.levelHeight, difficulty);
		}
		else
		{
			MakeLevelDifficulty(cBuilding.levelWidth, cBuilding.levelHeight, ChallengeControl.selectedOperation.cLevel.difficulty);
		}
	}
	
	public virtual void MakeLevel(int w, int h)
	{
		GodControl.storyLevel = false;
		cLevel = new LevelData(w, h);
		cLevel.autoDifficulty = false;
	}
	
	public virtual void MakeLevelDifficulty(int w, int h, float difficulty)
	{
		cLevel = new LevelData(w, h);
		cLevel.autoDifficulty = true;
		cLevel.difficulty = difficulty;
		// Enemies per 100 cells, from 0.1 at difficulty 0 to 2.0 at difficulty 1.
		float enemyDensity = difficulty * 1.9f + 0.1f;
		cLevel.spawnEnemies = (int)Mathf.Ceil((w * h) / 100f * enemyDensity);
		// Example: a 20x20 level at difficulty 0.5 has density 1.05, so ceil(4 x 1.05) = 5, then
		// ceil(5 x 0.7) = 4 enemies.
		cLevel.spawnEnemies = (int)Mathf.Ceil(cLevel.spawnEnemies * 0.7f);
		// Integer Range excludes its maximum, so walls are enemies plus -1..2, then kept
		// non-negative; 4 enemies give 3 to 6 walls.
		cLevel.numberOfWalls = (int)Mathf.Round(cLevel.spawnEnemies * 1f + UnityEngine.Random.Range(-1, 3));
		if (cLevel.numberOfWalls < 0)
		{
			cLevel.numberOfWalls = 0;
		}
		cLevel.burglaryGoal = Mathf.Lerp(0.6f, 0.8f, difficulty);
		// Reaches 1 at 1600 cells and is capped there; 400 cells gives about 0.35, so maxGadgets
		// is about 3.4.
		float sizeFactor = Mathf.Pow((w * h) / 1600f, 0.75f);
		if (sizeFactor > 1)
		{
			sizeFactor = 1;
		}
		float maxGadgets = Mathf.Lerp(2f, 6f, sizeFactor);
		// Until the gadget pickup tutorial has been read, targetGadgets is held to 1.
		if (TutorialControl.HasReadTutorial("pick up gadget") == false)
		{
			maxGadgets = 1;
		}
		if (gameType != "operation")
		{
			cLevel.objectSpawnChance = Mathf.Lerp(0.4f, 0.25f, sizeFactor);
			cLevel.targetGadgets = Mathf.Lerp(1f, 4f, difficulty);
			// Float Range includes both ends, so this adds -1 to 2; the result is then clamped to
			// 1..maxGadgets.
			cLevel.targetGadgets = cLevel.targetGadgets + UnityEngine.Random.Range(-1f, 2f);
			if (cLevel.targetGadgets > maxGadgets)
			{
				cLevel.targetGadgets = maxGadgets;
			}
			if (cLevel.targetGadgets < 1)
			{
				cLevel.targetGadgets = 1;
			}
		}
		else
		{
			// A value of -1 in the operation's level keeps the goal computed above.
			if (ChallengeControl.selectedOperation.cLevel.burglaryGoal != -1)
			{
				cLevel.burglaryGoal = ChallengeControl.selectedOperation.cLevel.burglaryGoal;
			}
			cLevel.objectSpawnChance = ChallengeControl.selectedOperation.cLevel.density;
			cLevel.targetGadgets = ChallengeControl.selectedOperation.cLevel.itemString.Length;
			cLevel.objective = ChallengeControl.selectedOperation.cLevel.objective;
		}
		GodControl.storyLevel = false;
		if (AlphaVersionControl.alphaVersion == false)
		{
			if (gameType == "campaign")
			{
				// A campaign level becomes a story level when no story has been found yet, or on a
				// building's top floor either after exactly one completed building or on a 50%
				// roll; either way storiesFound must be below UnlockControl.currentLevel.
				if (UnlockControl.storiesFound == 0 || ((cCampaign.buildingsCompleted == 1 || UnityEngine.Random.value < 0.5f) && cBuilding.currentFloor == cBuilding.floors - 1))
				{
					if (UnlockControl.storiesFound < UnlockControl.currentLevel)
					{
						Debug.Log("story level " + UnlockControl.storiesFound);
						GodControl.storyLevel = true;
					}
				}
			}
			if (gameType == "operation")
			{
				// && binds tighter than ||, so level index 1 always qualifies while other odd
				// indices qualify on a 50% roll.
				if (ChallengeControl.selectedOperation.cLevelIndex == 1 || (ChallengeControl.selectedOperation.cLevelIndex - 1) % 2 == 0 && (UnityEngine.Random.value >= 0.5f) == false)
				{
					if (UnlockControl.storiesFound < UnlockControl.currentLevel)
					{
						GodControl.storyLevel = true;
						Debug.Log("Operation story entry level");
					}
				}
			}
		}
		// Until the movement tutorial is read, a campaign level is emptied of enemies, gadgets,
		// health, upgrades and objective and the tutorial restarts; running last lets it override
		// everything above.
		if (gameType == "campaign" && TutorialControl.HasReadTutorial("player move") == false)
		{
			cLevel.targetGadgets = 0;
			cLevel.spawnEnemies = 0;
			cLevel.healthPacks = 0;
			cLevel.upgradeBoxes = 0;
			cLevel.objective = "none";
			TutorialControl.RestartTutorial();
			Debug.Log("Tutorial level: no enemies, no gadgets, no upgrades, no health");
		}
	}
}
