/*
 * Tracks progress, score and reward counters across a run of buildings; the constructor starts
 * them fresh from one difficulty value and writes some player state directly.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class Campaign
{
	public float startingDifficulty;
	public float descriptiveDifficulty;
	public float currentDifficulty;
	public int buildingsCompleted;
	public int floorsCompleted;
	public float score;
	public float multiplier;
	public float bonuses;
	public int roundsSinceHealth;
	public int roundsSinceUpgrade;
	public int totalUpgrades;
	public int specialLevels;
	public int levelsSinceSpecial;
	public int maxFoodNoDamageCounter;
	public List<string> collectedBonuses;
	public bool victory;
	
	public Campaign(float difficulty)
	{
		currentDifficulty = difficulty;
		startingDifficulty = difficulty;
		// Maps a starting difficulty of 0.25 to 0 and 1 to 1; 0.625 gives 0.5.
		descriptiveDifficulty = (startingDifficulty - 0.25f) / 0.75f;
		// Holding V while a campaign is created starts it as if six buildings were done, with
		// health 2, one inventory slot and an empty inventory.
		if (Input.GetKey(KeyCode.V))
		{
			buildingsCompleted = 6;
			PlayerControl.health = 2;
			PlayerControl.inventorySlots = 1;
			PlayerControl.inventory = new List<Gadget>();
		}
		else
		{
			buildingsCompleted = 0;
		}
		multiplier = 1f;
		bonuses = 0;
		score = 0;
		specialLevels = 0;
		collectedBonuses = new List<string>();
	}
}
