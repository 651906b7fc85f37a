/*
 * Shows a floating text label over a box's graphic naming its contents, while activated is set.
 * Start picks the label from the tile type: inventory tiles show "Inventory" or "Multiplier"
 * depending on the player's slots, scanner and multiplier tiles are fixed, and other tiles show
 * GadgetBoxControl's item, capitalized. LateUpdate projects the graphic to screen space and
 * refreshes the inventory label. OnGUI then draws a shadow and the main text there.
 */
using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]public class GadgetScannerControl : MonoBehaviour {
	public GUIStyle scannerStyle;
	public bool activated;
	private GadgetBoxControl gadgetScript;
	private string myItem;
	private Vector2 iconPosition;
	private Transform myGraphic;
	public Color mainColor;
	public Color shadowColor;
	
	public void  Start (){
		gadgetScript = this.gameObject.GetComponent(typeof(GadgetBoxControl)) as GadgetBoxControl;
		myGraphic = gadgetScript.myGraphic;
		
		string curTile = GodControl.map[(int)Mathf.Floor(gadgetScript.transform.position.x), (int)Mathf.Floor(gadgetScript.transform.position.z)];
		int i;
		if(curTile=="inventory") {
			// The threshold is 3 slots, raised to 5 from level 11. Once the player has that many
			// slots, the box shows "Multiplier".
			int upgradeInventoryUse = 3;
			
			if(UnlockControl.currentLevel>=11)
				upgradeInventoryUse += 2;
				
			
			if(PlayerControl.inventorySlots<upgradeInventoryUse)
				myItem = "Inventory";
			else
				myItem = "Multiplier";
		} else if(curTile=="scanner")
			myItem = "Scanner";
		else if(curTile=="multiplier") {
			myItem = "Multiplier";
		} else {
			myItem = gadgetScript.myItem;
			// Upper-cases the first character, for example "dig+" becomes "Dig+". This needs at
			// least one character in the item name.
			myItem = myItem.Substring(0, 1).ToUpper()+myItem.Substring(1, myItem.Length-1);
		} if(activated)
			TutorialControl.ShowTutorial("scanner activate", this.transform);
	}
	public void  LateUpdate (){
		if(activated) {
			Vector3 offset = new Vector3(0, 1, 0);
			iconPosition = Camera.main.WorldToScreenPoint(myGraphic.position+offset);
			// WorldToScreenPoint measures y from the bottom, while GUI rects measure from the top,
			// so y is flipped.
			iconPosition.y = Screen.height-iconPosition.y;
			
			string curTile = GodControl.map[(int)Mathf.Floor(myGraphic.position.x), (int)Mathf.Floor(myGraphic.position.z)];
			// Rechecked every frame so the label switches as soon as the player's slot count
			// changes.
			if(curTile=="inventory") {
				int upgradeInventoryUse = 3;
				
				if(UnlockControl.currentLevel>=11)
					upgradeInventoryUse += 2;
				
				if(PlayerControl.inventorySlots<upgradeInventoryUse)
					myItem = "Inventory";
				else
					myItem = "Multiplier";
			}
		}
	}
	public void  OnGUI (){
		if(activated) {
			GUI.depth = 4;
			// Font size scales with screen height: 40 at 1200 pixels tall, 30 at 900.
			scannerStyle.fontSize = (int)(Screen.height/1200.0f*40);
			scannerStyle.normal.textColor = shadowColor;
			// The shadow is drawn first at +1,+1, then the main color at -1,-1 on top of it.
			GUI.Box(new Rect(iconPosition.x+1, iconPosition.y+1, 2, 2), myItem, scannerStyle);
			scannerStyle.normal.textColor = mainColor;
			GUI.Box(new Rect(iconPosition.x-1, iconPosition.y-1, 2, 2), myItem, scannerStyle);
		}
	}
}
