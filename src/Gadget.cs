using UnityEngine;

/// <summary>
/// One inventory item. Charge is spent 100 a use and refilled by eating (PlayerControl.chargeGadgets
/// adds food times chargeSpeed, capped at maxCharge). A new item starts full, so it can be used as
/// soon as it is picked up. Passive items (quickcharge, freebie, freebie+, armor) and the tagger are
/// never spent: their maxCharge is 0, which PlayerControl reads as always usable and never charged.
/// mandatory starts false; the pickup and operation code set it for gold boxes and mandatory items.
/// </summary>
[System.Serializable]
public class Gadget {
	public string type;
	public float charge;
	public float maxCharge;
	public float chargeSpeed;
	public bool mandatory;
	
	public Gadget(string myType) {
		type = myType;
		mandatory = false;
		if (type == "quickcharge" || type == "freebie" || type == "freebie+" || type == "armor" || type == "tagger") {
			maxCharge = 0;
			chargeSpeed = 0;
		} else if (type == "blocks+") {
			// Three blocks to a full charge.
			maxCharge = 300;
			chargeSpeed = 1;
		} else {
			// invisible, invisible+, sprint, sprint+, teleport, teleport+, dig, dig+, blocks, stun,
			// hologram, quickcharge+: one use to a full charge.
			maxCharge = 100;
			chargeSpeed = 1;
		}
		charge = maxCharge;
	}
}
