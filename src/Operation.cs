/*
 * Serializable settings for an operation and its levels; SetLevel copies levels[cLevelIndex] into
 * cLevel and throws when that index lies outside the list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Operation
{
	public string title;
	public List<OperationLevel> levels;
	public OperationLevel cLevel;
	public int cLevelIndex;
	public float highScore;
	public float multiplier;
	public float startingHealth;
	public float maxHealth;
	public int inventorySlots;
	public string[] mandatoryItems;
	public int scanners;
	public bool fpsMode;
	public bool mashySmashyMode;
	public bool teleportFestival;
	public bool forceRectangularBuilding;

	public virtual void SetLevel()
	{
		cLevel = levels[cLevelIndex];
	}
}
