using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One inventory slot of the HUD. noCharge (set when a gadget cannot be used) shows "no charge" on
/// the slot for a second; iconShake (set while a quickcharge speeds up charging) dies away.
/// encounteredItems lists the gadget types the player has already met, so each gadget's description
/// is shown once, the first time it turns up in the inventory (saved as "Item_" + type).
/// </summary>
[System.Serializable]
public class InventorySlotControl : MonoBehaviour {
	[HideInInspector]
	public bool noCharge;
	[HideInInspector]
	public float iconShake;
	[HideInInspector]
	public float noChargeTimer;
	
	[System.NonSerialized]
	public static List<string> encounteredItems;
	
	public virtual void Update() {
		if (noCharge) {
			noCharge = false;
			noChargeTimer = 1;
		}
		if (noChargeTimer > 0) {
			noChargeTimer -= GodControl.realDeltaTime;
			if (noChargeTimer < 0)
				noChargeTimer = 0;
		}
		if (iconShake > 0) {
			iconShake -= Time.deltaTime*2;
			if (iconShake < 0)
				iconShake = 0;
		}
	}
	
	/// <summary>
	/// True the first time a gadget type is met; it is then remembered and saved.
	/// </summary>
	public static bool Encounter(string type) {
		if (encounteredItems == null)
			encounteredItems = new List<string>();
		if (encounteredItems.IndexOf(type) != -1)
			return false;
		encounteredItems.Add(type);
		if (JSONPlayerPrefs.HasKey("Item_" + type))
			return false;
		JSONPlayerPrefs.SetInt("Item_" + type, 1);
		return true;
	}
}
