/*
 * Builds one tutorial hint: the constructor turns a topic string into its text, screen offset and
 * display flags, then spawns the prefab that shows it and attaches it under the tutorial layer.
 * Bracketed key names are swapped for the player's current bindings before the text reaches the
 * UI, and the text and its background both start fully transparent.
 */
using UnityEngine;

[System.Serializable]
public class Tooltip {
	
	public bool oscillator = false;
	public int oscillatorTimer = 0;
	public string text;
	public float timer;
	public bool repeatable;
	public bool dontMarkRead;
	public string topic;
	public Transform myTransform;
	public Vector3 myStackVector;
	public bool proximityActivated = false;
	public Vector3 positionOffset;
	public blindGUIText myUIBox;
	public blindGUITexturedContainer myBackground;
	public bool deleteMe = false;
	
	/// <summary>
	/// Defaults shared by every topic: no time limit, not repeatable, stacking downward. A topic
	/// that matches none of the branches below keeps these defaults and gets no text or offset.
	/// </summary>
	public Tooltip(string myTopic, Transform targetTransform) {
		topic = myTopic;
		myTransform = targetTransform;
		timer = Mathf.Infinity;
		repeatable = false;
		myStackVector = -Vector3.up;
		// Only the first movement hint also switches off crouching and eating through
		// TutorialControl's static flags.
		if (topic == "player start") {
			text = "Roll around with \n[MoveUp], [MoveDown],\n[MoveLeft], and [MoveRight].";
			TutorialControl.canCrouch = false;
			TutorialControl.canEat = false;
			positionOffset = new Vector3(0, .5f, 0);
		} else if (topic == "player move") {
			text = "Crouch with [Crouch]\n to hide behind low cover.";
			positionOffset = new Vector3(0, .5f, 0);
		} else if (topic == "furniture") {
			text = "This is furniture.  Eat furniture\nwith [Steal].";
			positionOffset = new Vector3(0, 1, 0);
		} else if (topic == "gadget start") {
			text = "Blue boxes contain useful items.";
			positionOffset = new Vector3(0, 1, 0);
		} else if (topic == "elevator start") {
			text = "Rotate the camera with the mouse\nto look around the level.";
			positionOffset = new Vector3(0, 3, 0);
		} else if (topic == "elevator ready") {
			text = "These green lights mean you can\nreturn to the elevator and press\n[Steal] to win.";
			positionOffset = new Vector3(0, 3, 0);
		} else if (topic == "health box") {
			text = "Health boxes refill 50 health.";
			positionOffset = new Vector3(0, 1, 0);
		} else if (topic == "upgrade start") {
			text = "This is an upgrade box.  It is locked\nuntil you are ready to finish the level.";
			positionOffset = new Vector3(0, 1, 0);
		} else if (topic == "upgrade unlock") {
			text = "This upgrade is now\nunlocked and ready to take.";
			positionOffset = new Vector3(0, 1, 0);
		} else if (topic == "inventory") {
			text = "You now have two inventory slots.\nPick items with the number keys or\n[Next Gadget] and [Previous Gadget].";
			// The only topics with a finite timer (4 or 5) are inventory, scanner, multiplier, use
			// gadget, recharging and pick up tagger. Use gadget is the only repeatable topic, and
			// story pedestal the only proximity-activated one.
			timer = 4;
			positionOffset = new Vector3(0, 1, 0);
		} else if (topic == "scanner") {
			text = "Scanners reveal the contents\nof one item box per level.";
			timer = 4;
			positionOffset = new Vector3(0, 1, 0);
		} else if (topic == "scanner activate") {
			text = "Your Scanner shows what's\ninside this box.";
			positionOffset = new Vector3(0, 1.5f, 0);
		} else if (topic == "multiplier") {
			text = "Multipliers increase your final\nscore, meaning you unlock\nnew content faster.";
			timer = 4;
			positionOffset = new Vector3(0, 1, 0);
		} else if (topic == "pick up gadget") {
			text = "Use items with\n[UseGadget].";
			positionOffset = new Vector3(0, .5f, 0);
		} else if (topic == "use gadget") {
			text = "Inventory full:\ndiscard items by holding\n[DropGadget].";
			repeatable = true;
			timer = 5;
			positionOffset = new Vector3(0, .5f, 0);
		} else if (topic == "guard") {
			text = "This is a sentry.\n\nDo not let him see you.";
			positionOffset = new Vector3(0, 1, 0);
		} else if (topic == "recharging") {
			text = "This gadget is out of charges.\nGadgets recharge as\nyou eat furniture.";
			positionOffset = new Vector3(0, 1, 0);
			timer = 5;
		} else if (topic == "freebie") {
			text = "Your Freebie has saved you.\nWhen ready, respawn\nwith [UseGadget].";
			positionOffset = new Vector3(0, 1, 0);
		} else if (topic == "sequence start") {
			text = "NEW OBJECTIVE:\nCount down through the Sequence.";
			positionOffset = new Vector3(0, 4, 0);
		} else if (topic == "tagger start") {
			text = "NEW OBJECTIVE:\nPick up the Tagger.";
			positionOffset = new Vector3(0, 1, 0);
		} else if (topic == "pick up tagger") {
			text = "Get close and use the\nTagger on all indicated enemies.";
			timer = 5;
			positionOffset = new Vector3(0, .5f, 0);
		} else if (topic == "story pedestal") {
			proximityActivated = true;
			text = "Laptops like this may\ncontain some information\nabout this place...";
			positionOffset = new Vector3(0, 1.2f, 0);
		} else if (topic == "mashy smashy start") {
			text = "Throw bombs by pressing\n[Steal].\nBe careful.";
			positionOffset = new Vector3(0, .5f, 0);
		}
		// Bindings are substituted before the text is copied into the UI box, so the player never
		// sees the bracketed names.
		ReplaceKeyNames();
		// The prefab is instantiated at the origin and its text component is found among its
		// children. The parent of the text's parent is then attached to the tutorial layer, so the
		// whole spawned hierarchy is laid out with the other hints.
		myUIBox = (blindGUIText)((GameObject) GameObject.Instantiate(TutorialControl.myScript.tooltipPrefab, Vector3.zero, Quaternion.identity)).GetComponentInChildren(typeof(blindGUIText));
		myUIBox.m_text = text;
		myUIBox.transform.parent.parent = TutorialControl.myScript.tutorialLayer.transform;
		myBackground = (blindGUITexturedContainer) myUIBox.transform.parent.GetComponentInChildren(typeof(blindGUITexturedContainer));
		// Both alphas start at zero, so the hint stays invisible until it is faded in elsewhere;
		// UpdateLayout then refreshes the layer with its new child.
		myUIBox.m_alpha = 0;
		myBackground.m_alpha = 0;
		TutorialControl.myScript.tutorialLayer.UpdateLayout();
	}
	
	/// <summary>
	/// Scans text for each "[name]" group. When cInput knows the name, the whole group, brackets
	/// included, is replaced by the bound key's text, with Mouse0 and Mouse1 shown as Left Click
	/// and Right Click. Unknown names, and a "[" with no later "]", are left as they are. For
	/// example, "eat with [Steal]." with Steal bound to E becomes "eat with E.".
	/// </summary>
	public virtual  void ReplaceKeyNames() {
		int i;
		int j;
		string buttonString = null;
		for (i = 0; i < text.Length; i++) {
			if (text.Substring(i, 1) == "[") {
				for (j = i+1; j < text.Length; j++) {
					if (text.Substring(j, 1) == "]") {
						buttonString = text.Substring(i+1, j-i-1);
						if (cInput.IsKeyDefined(buttonString) == true) {
							buttonString = cInput.GetText(buttonString, 1);
							if (buttonString == "Mouse0") {
								buttonString = "Left Click";
							} else if (buttonString == "Mouse1") {
								buttonString = "Right Click";
							}
							text = text.Substring(0, i) + buttonString + text.Substring(j+1);
							// Moves the index past the inserted key text so that text is not
							// scanned again; the loop's own increment then moves one further.
							i += buttonString.Length;
						}
						// Only the first "]" after a "[" closes the group.
						break;
					}
				}
			}
		}
	}
}
