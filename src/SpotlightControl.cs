using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each spotlight adds itself to allSpotlights when it is made. GodControl empties the list before
/// it places a level's enemies, so the list holds the spotlights of the current level.
/// </summary>
[System.Serializable]
public class SpotlightControl : MonoBehaviour {
	public static List<SpotlightControl> allSpotlights = new List<SpotlightControl>();
	
	public virtual void Awake() {
		if (allSpotlights == null)
			allSpotlights = new List<SpotlightControl>();
		allSpotlights.Add(this);
	}
}
