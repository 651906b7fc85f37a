/*
 * Decides and shows what a pickup box on the map grid holds. Awake reads the tile under the box
 * from GodControl.map, using floored x and z. On a "gadget" tile whose item isn't "tagger", it
 * rolls an item from GodControl's currentItems and drops a trailing "+" half the time. Start then
 * shows a tutorial chosen by tile type, and SetMaterial tints the graphic and light to match the
 * item. The static recentSpawns list is shared by every box and keeps at most the last ten rolled
 * indices, which lowers the odds of repeats.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]public class GadgetBoxControl : MonoBehaviour {
	public string myItem;
	public float charge = -1;
	
	public bool mandatory;
	public Transform myGraphic;
	public Light myLight;
	public Material normalMaterial;
	public Material plusMaterial;
	public Material goldMaterial;
	public Color normalLightColor;
	public Color plusLightColor;
	public Color goldLightColor;
	
	[System.NonSerialized]
	public static List<int> recentSpawns;
	private GodControl godScript;
	/// <summary>
	/// The tagger or a mandatory box gets gold. Otherwise a name ending in "+" gets the plus look,
	/// and any other non-empty name gets the normal look. An empty name leaves the material and
	/// light as they were.
	/// </summary>
	public void SetMaterial (){
		if(myItem=="tagger"||mandatory) {
			myGraphic.renderer.material = goldMaterial;
			myLight.color = goldLightColor;
		} else if(myItem.Length>0)
			if(myItem.Substring(myItem.Length-1, 1)=="+") {
				myGraphic.renderer.material = plusMaterial;
				myLight.color = plusLightColor;
			} else {
				myGraphic.renderer.material = normalMaterial;
				myLight.color = normalLightColor;
			}
	}
	/// <summary>
	/// Builds a cumulative weight list: each recognized item adds 1 (or 0.5) to a running total,
	/// and its entry stores that total. A uniform draw in 0..maxWeight then returns the first item
	/// whose bound exceeds the draw. For example, currentItems {sprint, armor} with no recent picks
	/// gives bounds [1, 1.5], and a draw of 1.2 returns "armor".
	/// </summary>
	public string WeightedRandom (){
		float maxWeight = 0;
		List<float> weights = new List<float>();
		List<string> items = new List<string>();
		int i;
		int j;
		float numChosen;
		float curr;
		float factor;
		
		// Names not listed add no weight and no entry.
		for(i=0; i<godScript.currentItems.Count; i++) {
			curr = maxWeight;
			if(godScript.currentItems[i]=="invisible") {
				maxWeight+=1;
				weights.Add(maxWeight);
				items.Add("invisible");
			} else if(godScript.currentItems[i]=="invisible+") {
				maxWeight+=1;
				weights.Add(maxWeight);
				items.Add("invisible+");
			} else if(godScript.currentItems[i]=="sprint") {
				maxWeight+=1;
				weights.Add(maxWeight);
				items.Add("sprint");
			} else if(godScript.currentItems[i]=="sprint+") {
				maxWeight+=1;
				weights.Add(maxWeight);
				items.Add("sprint+");
			} else if(godScript.currentItems[i]=="blocks") {
				maxWeight+=1;
				weights.Add(maxWeight);
				items.Add("blocks");
			} else if(godScript.currentItems[i]=="blocks+") {
				maxWeight+=1;
				weights.Add(maxWeight);
				items.Add("blocks+");
			} else if(godScript.currentItems[i]=="teleport") {
				maxWeight+=1;
				weights.Add(maxWeight);
				items.Add("teleport");
			} else if(godScript.currentItems[i]=="teleport+") {
				maxWeight+=1;
				weights.Add(maxWeight);
				items.Add("teleport+");
			} else if(godScript.currentItems[i]=="dig") {
				maxWeight+=1;
				weights.Add(maxWeight);
				items.Add("dig");
			} else if(godScript.currentItems[i]=="dig+") {
				maxWeight+=1;
				weights.Add(maxWeight);
				items.Add("dig+");
			} else if(godScript.currentItems[i]=="hologram") {
				maxWeight+=1;
				weights.Add(maxWeight);
				items.Add("hologram");
			} else if(godScript.currentItems[i]=="stun") {
				maxWeight+=1;
				weights.Add(maxWeight);
				items.Add("stun");
			} else if(godScript.currentItems[i]=="freebie") {
				maxWeight+=0.5f;
				weights.Add(maxWeight);
				items.Add("freebie");
			} else if(godScript.currentItems[i]=="freebie+") {
				maxWeight+=0.5f;
				weights.Add(maxWeight);
				items.Add("freebie+");
			} else if(godScript.currentItems[i]=="quickcharge") {
				maxWeight+=0.5f;
				weights.Add(maxWeight);
				items.Add("quickcharge");
			} else if(godScript.currentItems[i]=="quickcharge+") {
				maxWeight+=0.5f;
				weights.Add(maxWeight);
				items.Add("quickcharge+");
			} else if(godScript.currentItems[i]=="armor") {
				maxWeight+=0.5f;
				weights.Add(maxWeight);
				items.Add("armor");
			}
			
			// factor is the weight this iteration just added; it is 0 for a name that matched
			// nothing.
			factor = maxWeight-curr;
			
			// Recent picks are stored by weight-list index, so every repeat of this item's index in
			// the last ten picks multiplies its weight by 0.6.
			for(j=0; j<recentSpawns.Count; j++)
				if(recentSpawns[j]==weights.Count-1)
					factor *= 0.6f;
			
			// Rewrites the running total with the damped weight. For example, sprint at index 0
			// appearing twice in recentSpawns gives factor 1×0.6×0.6 = 0.36, so its bound becomes
			// 0.36. The entry is written only when factor is above 0, so an unmatched name never
			// overwrites the previous item's bound.
			maxWeight = curr+factor;
			if(factor>0)
				weights[weights.Count-1] = maxWeight;;
		}
		
		// With no recognized items maxWeight is 0. A draw equal to maxWeight matches no bound. In
		// both cases the method falls through to return the empty string.
		numChosen = UnityEngine.Random.Range(0, maxWeight);
		
		for(i=0; i<weights.Count; i++)
			if(numChosen<weights[i]) {
				// The list index is stored, not the name. Once more than ten are held, the oldest
				// is dropped.
				recentSpawns.Add(i);
				if(recentSpawns.Count>10)
					recentSpawns.RemoveAt(0);
				return items[i];
			}
		
		// Callers guard against this with Length checks, so an empty result leaves the box's look
		// unchanged.
		return string.Empty;
	}
	public void  Awake (){
		// Floors world x and z to index the grid, so the box must sit inside the map's bounds.
		string curTile = GodControl.map[(int)Mathf.Floor(this.transform.position.x), (int)Mathf.Floor(this.transform.position.z)];
		
		// Created lazily once and then shared by every box.
		if(recentSpawns==null)
			recentSpawns = new List<int>();
		
		godScript = GameObject.FindWithTag("God").GetComponent(typeof(GodControl)) as GodControl;
		// Only "gadget" tiles roll an item; other tiles and the tagger keep the myItem set on the
		// component.
		if(myItem!="tagger" && curTile=="gadget") {
			myItem = WeightedRandom();
			
			// Half of the rolled "+" items are reduced to their base name, for example "dig+"
			// becomes "dig".
			if(myItem.Length>0 && myItem.Substring(myItem.Length-1, 1)=="+" && UnityEngine.Random.value<0.5f)
				myItem = myItem.Substring(0, myItem.Length-1);
		}
	}
	public void  Start (){
		string curTile = GodControl.map[(int)Mathf.Floor(this.transform.position.x), (int)Mathf.Floor(this.transform.position.z)];
		
		// The tutorial key follows the tile type, with the tagger getting its own start message.
		if(curTile=="gadget") {
			if(myItem!="tagger")
				TutorialControl.ShowTutorial("gadget start", this.transform);
			else {
				TutorialControl.ShowTutorial("tagger start", this.transform);
			}
		} else if(curTile=="health")
			TutorialControl.ShowTutorial("health box", this.transform);
		else if(curTile=="inventory"||curTile=="scanner"||curTile=="multiplier") {
			TutorialControl.ShowTutorial("upgrade start", this.transform);
		}
		// Runs after Awake, so the colors reflect the rolled item.
		SetMaterial();
	}
}
