// Stand-in for the game's Steamworks wrapper (namespace Steamworks), not the original: the
// storefront is not rebuilt. Stats keeps the achievements it is told and prints the new ones when
// they are stored.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamInterface
	{
		public static readonly SteamStats Stats = new SteamStats();
	}

	public class SteamStats
	{
		readonly List<string> achievements = new List<string>();
		readonly List<string> unstored = new List<string>();

		/// <summary>Marks the achievement as reached; it is printed at the next StoreStats.</summary>
		public bool SetAchievement(string name)
		{
			if (!achievements.Contains(name))
			{
				achievements.Add(name);
				unstored.Add(name);
			}
			return true;
		}

		/// <summary>Prints the achievements set since the last store.</summary>
		public bool StoreStats()
		{
			if (unstored.Count > 0)
			{
				UnityEngine.Debug.Log("Steam: achievements stored: " + string.Join(", ", unstored));
				unstored.Clear();
			}
			return true;
		}
	}
}
