/*
 * Serializable data for one level: size, density, difficulty, goals, counts, enemy and item
 * strings and an item list, with no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class OperationLevel
{
	public string objective;
	public int levelWidth;
	public int levelHeight;
	public float density;
	public float difficulty;
	public float wallMultiplier;
	public float burglaryGoal;
	public int sequenceLength;
	public int healthBoxes;
	public int endingLevel;
	public string enemyString;
	public string itemString;
	public List<string> items;
}
