/*
 * Named setting holding the values and titles arrays it is given; the constructor leaves
 * currentValue at 0.
 */
using UnityEngine;

[System.Serializable]
public class VideoOption
{
	public string name;
	public int[] values;
	public string[] titles;
	public int currentValue;

	public VideoOption(string name, int[] values, string[] titles)
	{
		this.name = name;
		this.values = values;
		this.titles = titles;
	}
}
