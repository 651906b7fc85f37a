using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Progress kept in the save file. currentLevel is the most campaign floors ever completed in one
/// campaign; it unlocks items, traps, challenges, custom levels and the campaign difficulty.
/// Operations are unlocked by title; one unlocked in the game while cheat mode is on is marked as
/// cheated. Challenges open one after another: a finished one (a saved best time) opens the next.
/// </summary>
[System.Serializable]
public class UnlockControl
{
	// Items and traps with the currentLevel that unlocks them. A "+" item comes after its base.
	private static string[] itemNames = new string[]{"invisible", "sprint", "blocks", "freebie", "teleport", "dig", "stun", "quickcharge", "hologram", "armor",
		"invisible+", "sprint+", "blocks+", "freebie+", "teleport+", "dig+", "quickcharge+"};
	private static int[] itemLevels = new int[]{0, 0, 2, 2, 4, 4, 6, 6, 6, 8, 8, 8, 10, 10, 11, 11, 12};
	private static string[] trapNames = new string[]{"guard", "easy laser", "easy floor", "easy wall", "spotlight", "thief", "hard laser", "hard floor", "hard wall"};
	private static int[] trapLevels = new int[]{0, 0, 2, 4, 6, 8, 10, 11, 12};

	// The floors of one campaign (6 buildings of 2 floors) that open the whole difficulty range.
	private static float campaignFloors = 12;
	private static int challengesLevel = 2;
	private static int customLevel = 4;

	/// <summary>The most campaign floors ever completed in one campaign ("Current Level").</summary>
	public static int currentLevel;
	/// <summary>Stories found so far; the game raises it and saves "Stories Found" itself.</summary>
	public static int storiesFound;

	/// <summary>Reads the progress, the challenge times and the operation scores from the save data.</summary>
	public static void Load()
	{
		currentLevel = JSONPlayerPrefs.GetInt("Current Level");
		storiesFound = JSONPlayerPrefs.GetInt("Stories Found");
		ChallengeControl.LoadScores();
	}

	/// <summary>Takes in the floors the campaign has completed, when they are more than ever before.</summary>
	public static void RaiseLevel()
	{
		if (LevelControl.cCampaign.floorsCompleted > currentLevel)
		{
			currentLevel = LevelControl.cCampaign.floorsCompleted;
			JSONPlayerPrefs.SetInt("Current Level", currentLevel);
		}
	}

	public static void UnlockOperation(string title)
	{
		bool cheated = PlayerControl.cheatMode && Application.loadedLevelName == "game";
		if (!JSONPlayerPrefs.HasKey("operation_unlocked_" + title))
		{
			JSONPlayerPrefs.SetInt("operation_unlocked_" + title, 1);
			if (cheated)
			{
				JSONPlayerPrefs.SetInt("operation_cheated_" + title, 1);
			}
			JSONPlayerPrefs.Save();
		}
		else if (!cheated && JSONPlayerPrefs.HasKey("operation_cheated_" + title))
		{
			// Earned again without cheating.
			JSONPlayerPrefs.DeleteKey("operation_cheated_" + title);
			JSONPlayerPrefs.Save();
		}
	}

	public static bool IsOperationUnlocked(int index)
	{
		return JSONPlayerPrefs.HasKey("operation_unlocked_" + ChallengeControl.allOperations[index].title);
	}

	public static bool IsOperationCheated(int index)
	{
		return JSONPlayerPrefs.HasKey("operation_cheated_" + ChallengeControl.allOperations[index].title);
	}

	/// <summary>
	/// The first challenge opens with currentLevel 2 (the first building done), and each one
	/// finished opens the next.
	/// </summary>
	public static int GetUnlockedChallenges()
	{
		if (currentLevel < challengesLevel)
		{
			return 0;
		}
		int i;
		for (i = 0; i < ChallengeControl.allChallenges.Count - 1; i++)
		{
			if (ChallengeControl.allChallenges[i].fastestTime == 999999)
			{
				break;
			}
		}
		return i + 1;
	}

	/// <summary>The highest start difficulty offered, 0 to 1 of the slider's range (more past 12 floors).</summary>
	public static float GetCampaignDifficulty()
	{
		return currentLevel / campaignFloors;
	}

	public static bool IsCustomLevelAvailable()
	{
		return currentLevel >= customLevel;
	}

	public static bool IsItemUnlocked(string item)
	{
		int i = System.Array.IndexOf(itemNames, item);
		return i != -1 && currentLevel >= itemLevels[i];
	}

	public static bool IsTrapUnlocked(string trap)
	{
		int i = System.Array.IndexOf(trapNames, trap);
		return i != -1 && currentLevel >= trapLevels[i];
	}

	/// <summary>A new list each call (callers remove from it).</summary>
	public static List<string> GetUnlockedTraps()
	{
		List<string> traps = new List<string>();
		for (int i = 0; i < trapNames.Length; i++)
		{
			if (currentLevel >= trapLevels[i])
			{
				traps.Add(trapNames[i]);
			}
		}
		return traps;
	}

	public static List<string> GetAllTraps()
	{
		return new List<string>(trapNames);
	}
}
