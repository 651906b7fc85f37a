/*
 * Holds one challenge level's settings as plain public fields. ChallengeControl fills them with
 * defaults, and GodControl reads them when a challenge or single level is built. A -1 in
 * wallMultiplier or sequenceLength means the level keeps its own value.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Challenge
{
	public string title;
	public string objective;
	public string map;
	public int levelWidth;
	public int levelHeight;
	public float density;
	public int wallMultiplier;
	public float burglaryGoal;
	public int sequenceLength;
	public int healthPacks;
	public float startingHealth;
	public int inventorySlots;
	public List<string> inventoryItems;
	public string enemyString;
	public List<string> enemies;
	public string itemString;
	public List<string> items;
	public int bigFloorTraps;
	public bool digCaves;
	public float forceHue;
	public bool alwaysSprint;
	public bool infiniteCharge;
	public bool scanItems;
	public float fastestTime;
	public Challenge altVersion;
}
