/*
 * Keeps a single SteamAPIControl, and only in the Steam build; any other copy destroys itself.
 */
using System;
using UnityEngine;

[Serializable]
public class SteamAPIControl : MonoBehaviour
{
	[NonSerialized]
	public static SteamAPIControl instance;

	public virtual void Awake()
	{
		if (instance == null)
		{
			if (AlphaVersionControl.steamVersion)
			{
				instance = this;
			}
			else
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		else if (instance != this)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	/// <summary>
	/// Sends the achievement to Steam stats in the Steam build. In the demo build it logs the
	/// unlock and submits it to Kongregate stats only when running on Kongregate; both flags can
	/// apply.
	/// </summary>
	public static void UnlockAchievement(string name)
	{
		if (AlphaVersionControl.steamVersion)
		{
			Debug.Log("Sending achievement: " + name);
			Steamworks.SteamInterface.Stats.SetAchievement(name);
			// Setting an achievement only changes it locally; StoreStats uploads it.
			Steamworks.SteamInterface.Stats.StoreStats();
		}
		if (AlphaVersionControl.demoVersion)
		{
			Debug.Log("Sending Kong achievement: " + name);
			if (KongAPIControl.isKongregate)
			{
				Application.ExternalCall("kongregate.stats.submit", name, 1);
			}
		}
	}
}
