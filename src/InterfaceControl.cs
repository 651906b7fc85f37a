using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The in-game HUD, on the object tagged HUD. It draws, as text: health, the inventory slots with
/// the selected gadget and each gadget's charge, score, food and objective, the challenge clock,
/// the pie timers (invisibility, sprint, stunned guards), bonus messages and the pause notice.
/// Its statics are what the game code talks to: the slots, the dropped mandatory boxes, AddTimer,
/// MakeBonus and MakeBonusText.
/// </summary>
[System.Serializable]
public class InterfaceControl : MonoBehaviour {
	
	[System.NonSerialized]
	public static List<InventorySlotControl> inventorySlots = new List<InventorySlotControl>();
	[System.NonSerialized]
	public static List<Transform> mandatoryBoxes = new List<Transform>();
	[System.NonSerialized]
	public static int lastFood;
	[System.NonSerialized]
	public static bool newBestTime;
	
	private static InterfaceControl myScript;
	private static List<Timer> timers = new List<Timer>();
	private static List<string> messages = new List<string>();
	private static List<float> messageTimers = new List<float>();
	
	private string foodText = "";
	private float foodTimer;
	private string itemHint = "";
	private float itemHintTimer;
	
	// Enough slots for the largest inventory; more are added if a mode ever allows more.
	private static int startingSlots = 5;
	// Seconds a bonus message stays up.
	private static float messageTime = 3;
	
	public virtual void Awake() {
		myScript = this;
		inventorySlots = new List<InventorySlotControl>();
		for (int i = 0; i < startingSlots; i++)
			AddSlot();
		mandatoryBoxes = new List<Transform>();
		timers = new List<Timer>();
		messages = new List<string>();
		messageTimers = new List<float>();
		lastFood = 0;
		newBestTime = false;
	}
	
	private void AddSlot() {
		GameObject slot = new GameObject();
		slot.name = "Inventory Slot " + (inventorySlots.Count + 1);
		slot.transform.parent = transform;
		inventorySlots.Add((InventorySlotControl)slot.AddComponent(typeof(InventorySlotControl)));
	}
	
	/// <summary>
	/// A pie timer for the hero's own timed effect, "invisible" or "sprint". Using the gadget again
	/// keeps the one already running.
	/// </summary>
	public static void AddTimer(string type) {
		for (int i = 0; i < timers.Count; i++)
			if (timers[i].type == type)
				return;
		Timer timer = new Timer();
		timer.type = type;
		MakePie(timer);
	}
	
	/// <summary>
	/// A pie timer over a stunned guard. A guard stunned again keeps its timer, which reads the new
	/// stun time.
	/// </summary>
	public static void AddTimer(Transform target, GuardControl guard) {
		for (int i = 0; i < timers.Count; i++)
			if (timers[i].myTarget == target)
				return;
		Timer timer = new Timer();
		timer.type = "stun";
		timer.myTarget = target;
		timer.myTargetScript = guard;
		MakePie(timer);
	}
	
	private static void MakePie(Timer timer) {
		if (myScript == null)
			return;
		GameObject pie = new GameObject();
		pie.name = "Pie Timer";
		pie.transform.parent = myScript.transform;
		timer.myContainer = (blindGUITexturedContainer)pie.AddComponent(typeof(blindGUITexturedContainer));
		timer.myScript = (PieTimerControl)pie.AddComponent(typeof(PieTimerControl));
		timer.myScript.myTimer = timer;
		timers.Add(timer);
	}
	
	/// <summary>
	/// Called by a pie timer whose effect is over.
	/// </summary>
	public static void RemoveTimer(Timer timer) {
		int i = timers.IndexOf(timer);
		if (i != -1)
			timers.RemoveAt(i);
	}
	
	/// <summary>
	/// A bonus or reward message ("BONUS:  max food", "+1 inventory"...), with the bonus sound.
	/// </summary>
	public static void MakeBonus(string text) {
		AddMessage(text);
		if (GodControl.myScript != null && GodControl.myScript.bonusSound != null)
			GodControl.myScript.bonusSound.Play();
	}
	
	/// <summary>
	/// A plain message without the bonus sound ("New Data Found").
	/// </summary>
	public static void MakeBonusText(string text) {
		AddMessage(text);
	}
	
	private static void AddMessage(string text) {
		messages.Add(text);
		messageTimers.Add(messageTime);
	}
	
	public virtual void Update() {
		int i;
		while (inventorySlots.Count < PlayerControl.inventorySlots || (PlayerControl.inventory != null && inventorySlots.Count < PlayerControl.inventory.Count))
			AddSlot();
		
		for (i = 0; i < messageTimers.Count; i++) {
			messageTimers[i] -= GodControl.realDeltaTime;
			if (messageTimers[i] <= 0) {
				messages.RemoveAt(i);
				messageTimers.RemoveAt(i);
				i--;
			}
		}
		
		// lastFood is set each time the hero eats; it is shown for a second and then cleared.
		if (lastFood > 0) {
			foodText = "+" + lastFood;
			foodTimer = 1;
			lastFood = 0;
		}
		if (foodTimer > 0)
			foodTimer -= GodControl.realDeltaTime;
		
		// A gadget met for the first time has its description shown for a while.
		if (PlayerControl.inventory != null) {
			for (i = 0; i < PlayerControl.inventory.Count; i++) {
				string type = PlayerControl.inventory[i].type;
				if (InventorySlotControl.Encounter(type) && PlayerControl.gadgetTooltips != null && PlayerControl.gadgetTooltips.ContainsKey(type)) {
					itemHint = type + ": " + PlayerControl.gadgetTooltips[type];
					itemHintTimer = 6;
				}
			}
		}
		if (itemHintTimer > 0)
			itemHintTimer -= GodControl.realDeltaTime;
	}
	
	public virtual void OnGUI() {
		int i;
		float y = 10;
		float lineHeight = 22;
		
		if (GodControl.heroScript != null)
			GUI.Label(new Rect(10, y, 400, lineHeight), "HEALTH " + Mathf.Round(Mathf.Max(PlayerControl.health, 0)*100) + "/" + Mathf.Round(GodControl.heroScript.maxHealth*100));
		y += lineHeight;
		
		// Inventory: one line a slot, the selected one marked.
		if (PlayerControl.inventory != null) {
			for (i = 0; i < PlayerControl.inventorySlots; i++) {
				string line = (i == PlayerControl.selectedGadget && i < PlayerControl.inventory.Count ? "> " : "  ") + (i + 1) + " ";
				if (i < PlayerControl.inventory.Count)
					line += Describe(PlayerControl.inventory[i]);
				else
					line += "empty";
				if (i < inventorySlots.Count && inventorySlots[i].noChargeTimer > 0)
					line += "  NO CHARGE";
				GUI.Label(new Rect(10, y, 400, lineHeight), line);
				y += lineHeight;
			}
			if (PlayerControl.dropGadgetTimerNormalized > 0 && PlayerControl.inventory.Count > 0) {
				GUI.Label(new Rect(10, y, 400, lineHeight), "DISCARD " + Mathf.Round(Mathf.Clamp01(PlayerControl.dropGadgetTimerNormalized)*100) + "%");
				y += lineHeight;
			}
		}
		if (mandatoryBoxes.Count > 0) {
			GUI.Label(new Rect(10, y, 400, lineHeight), "MANDATORY ITEM DROPPED");
			y += lineHeight;
		}
		
		// Score, food and objective.
		y = 10;
		float x = Screen.width - 310;
		if ((LevelControl.gameType == "campaign" || LevelControl.gameType == "operation") && LevelControl.cCampaign != null) {
			GUI.Label(new Rect(x, y, 300, lineHeight), "SCORE " + Mathf.Round(LevelControl.cCampaign.score) + "  x" + LevelControl.cCampaign.multiplier);
			y += lineHeight;
		}
		if (GodControl.myScript != null) {
			string food = "FOOD " + GodControl.stolenObstacles + "/" + Mathf.Ceil(GodControl.totalObstacles*GodControl.myScript.burglaryGoal);
			if (foodTimer > 0)
				food += "  " + foodText;
			GUI.Label(new Rect(x, y, 300, lineHeight), food);
			y += lineHeight;
		}
		string objectiveText = null;
		if (GodControl.endingLevel == 2 && GodControl.cBoss != null)
			objectiveText = "BOSS STAGE " + BossControl.currentStage;
		else if (GodControl.objective == "sequence")
			objectiveText = GodControl.objectiveComplete ? "SEQUENCE DONE" : "SEQUENCE " + GodControl.sequenceTargets.Count + " LEFT";
		else if (GodControl.objective == "tag" || (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.mashySmashyMode))
			objectiveText = GodControl.objectiveComplete ? "TAGGING DONE" : "TAG " + GodControl.untaggedEnemies.Count + " LEFT";
		if (objectiveText != null) {
			GUI.Label(new Rect(x, y, 300, lineHeight), objectiveText);
			y += lineHeight;
		}
		if (LevelControl.gameType == "challenge") {
			GUI.Label(new Rect(x, y, 300, lineHeight), "TIME " + GodControl.challengeTimer.ToString("0.0") + (newBestTime ? "  NEW BEST TIME" : ""));
			y += lineHeight;
		}
		
		// Pie timers.
		for (i = 0; i < timers.Count; i++) {
			if (timers[i].myScript == null)
				continue;
			string label = timers[i].type.ToUpper() + " " + timers[i].myScript.timeLeft.ToString("0.0");
			if (timers[i].myTarget != null && Camera.main != null) {
				Vector3 pos = Camera.main.WorldToScreenPoint(timers[i].myTarget.position + Vector3.up*2);
				GUI.Label(new Rect(pos.x - 50, Screen.height - pos.y, 100, lineHeight), label);
			} else {
				GUI.Label(new Rect(x, y, 300, lineHeight), label);
				y += lineHeight;
			}
		}
		
		// Bonus messages, newest last.
		y = Screen.height/3f;
		for (i = 0; i < messages.Count; i++) {
			GUI.Label(new Rect(Screen.width/2f - 150, y, 300, lineHeight), messages[i]);
			y += lineHeight;
		}
		if (itemHintTimer > 0)
			GUI.Label(new Rect(10, Screen.height - 100, 500, 90), itemHint);
		
		if (GodControl.paused)
			GUI.Label(new Rect(Screen.width/2f - 50, Screen.height/2f, 100, lineHeight), "PAUSED");
	}
	
	private string Describe(Gadget gadget) {
		string text = gadget.type;
		if (gadget.mandatory)
			text += " (mandatory)";
		if (gadget.maxCharge > 0)
			text += " " + Mathf.Floor(gadget.charge) + "/" + gadget.maxCharge;
		return text;
	}
}
