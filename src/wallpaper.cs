/*
 * A serializable container for a 2D float pixel grid, a noise percentage, and minT and maxT.
 */
using UnityEngine;

[System.Serializable]
public class Wallpaper
{
	public float[,] pixels = null;
	public float noisePercentage;
	public int minT;
	public int maxT;
}
