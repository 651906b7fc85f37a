/*
 * Holds one building's size, floor count, difficulty range and seeds, drawing the seeds and window
 * jitter from the clock, frame count and Unity's random generator.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class Building
{
	public int levelWidth;
	public int levelHeight;
	public int chunkSeed;
	public int colorSeed;
	public float startDifficulty;
	public float finalDifficulty;
	public int floors;
	/// <summary>
	/// Zero-based; LevelControl moves level difficulty from startDifficulty toward finalDifficulty
	/// as this nears floors - 1.
	/// </summary>
	public int currentFloor;
	public float windowJitter;
	public bool specialLevelUsed;
	
	public Building(int w, int h, float startDiff, float finalDiff, int floorCount)
	{
		levelWidth = w;
		levelHeight = h;
		startDifficulty = startDiff;
		finalDifficulty = finalDiff;
		floors = floorCount;
		chunkSeed = (int)(Mathf.Floor(Time.realtimeSinceStartup * UnityEngine.Random.value * 797) + Time.frameCount);
		colorSeed = Time.frameCount;
		currentFloor = 0;
		windowJitter = UnityEngine.Random.Range(0f, 4f);
	}
}
