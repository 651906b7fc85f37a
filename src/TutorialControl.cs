/*
 * Tracks which tutorial topics the player has seen, storing each as a "tutorial_"+topic key in
 * JSONPlayerPrefs, and shows at most one tooltip per unseen topic at a time. Awake builds the
 * topic list and loads the seen flags. ShowTutorial queues a Tooltip and writes its key at once.
 * CloseTutorial or a timeout flags it for removal, and Update positions, flashes, fades and
 * finally destroys it, marking the topic seen. All of this lives in static lists shared by every
 * caller, so Awake must run before any static method. UnlockLevel and Unlock only hold serialized
 * data.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TutorialControl : MonoBehaviour {
	public blindGUILayer tutorialLayer;
	public GameObject tooltipPrefab;
	public Texture[] tutorialBackgrounds;
	/// <summary>
	/// Awake resets all three to true, and CloseTutorial sets canCrouch or canEat back to true when
	/// the "player start" or "player move" tooltip closes.
	/// </summary>
	public static bool canCrouch=true;
	public static bool canSpawn=true;
	public static bool canEat=true;

	[System.NonSerialized]
	public static List<string>allTopics;
	[System.NonSerialized]
	public static List<bool>seenTopics;
	
	[System.NonSerialized]
	public static List<Tooltip>currentTooltips;
	[System.NonSerialized]
	public static TutorialControl myScript;

	public void Awake(){
		canSpawn=true;
		canCrouch=true;
		canEat=true;
		myScript=(TutorialControl)GetComponent(typeof(TutorialControl));
		currentTooltips=new List<Tooltip>();
		int i=0;
		allTopics=new List<string>(new string[]{"player start",
		                        		"player move",
		                        		"use gadget",
		                       			 "elevator start",
							    		"elevator ready",
		                        		"furniture",
		                        		"upgrade start",
		                        		"upgrade unlock",
							    		"inventory",
		                        		"scanner",
							    		"scanner activate",
		                        		"multiplier",
							    		"health box",
		                        		"gadget start",
		                        		"pick up gadget",
		                        		"guard",
		                        		"recharging",
							    		"freebie",
							    		"sequence start",
							    		"tagger start",
							    		"pick up tagger",
						        	    "story pedestal",
							    		"mashy smashy start"});
		seenTopics=new List<bool>();
		
		// A topic counts as seen when its key exists at all, whatever value it holds.
		for(i=0;i<allTopics.Count;i++){
			seenTopics.Add(false);
			if(JSONPlayerPrefs.HasKey("tutorial_"+allTopics[i]))seenTopics[i]=true;
			else seenTopics[i]=false;
		}
	}
	
	/// <summary>
	/// Clears every seen flag and topic key, plus the item keys, then saves; tooltips already on
	/// screen stay in currentTooltips.
	/// </summary>
	public static void RestartTutorial(){
		int i=0;
		for(i=0;i<allTopics.Count;i++){
			seenTopics[i]=false;
			JSONPlayerPrefs.DeleteKey("tutorial_"+allTopics[i]);
		}
		JSONPlayerPrefs.DeleteKey("Item_invisible");
		JSONPlayerPrefs.DeleteKey("Item_invisible+");
		JSONPlayerPrefs.DeleteKey("Item_sprint");
		JSONPlayerPrefs.DeleteKey("Item_sprint+");
		JSONPlayerPrefs.DeleteKey("Item_blocks");
		JSONPlayerPrefs.DeleteKey("Item_blocks+");
		JSONPlayerPrefs.DeleteKey("Item_teleport");
		JSONPlayerPrefs.DeleteKey("Item_teleport+");
		JSONPlayerPrefs.DeleteKey("Item_dig");
		JSONPlayerPrefs.DeleteKey("Item_dig+");
		JSONPlayerPrefs.DeleteKey("Item_stun");
		JSONPlayerPrefs.DeleteKey("Item_freebie");
		JSONPlayerPrefs.DeleteKey("Item_freebie+");
		JSONPlayerPrefs.DeleteKey("Item_quickcharge");
		JSONPlayerPrefs.DeleteKey("Item_quickcharge+");
		JSONPlayerPrefs.DeleteKey("Item_armor");
		// encounteredItems is only replaced with an empty list when it already exists.
		if(InventorySlotControl.encounteredItems!=null)InventorySlotControl.encounteredItems=new List<string>();
		JSONPlayerPrefs.Save();
	}
	public static void MarkAllTutorialsRead(){
		
		int i=0;
		for(i=0;i<allTopics.Count;i++){
			seenTopics[i]=true;
			JSONPlayerPrefs.SetInt("tutorial_"+allTopics[i],1);
		}
		JSONPlayerPrefs.SetInt("Item_invisible",1);
		JSONPlayerPrefs.SetInt("Item_invisible+",1);
		JSONPlayerPrefs.SetInt("Item_sprint",1);
		JSONPlayerPrefs.SetInt("Item_sprint+",1);
		JSONPlayerPrefs.SetInt("Item_blocks",1);
		JSONPlayerPrefs.SetInt("Item_blocks+",1);
		JSONPlayerPrefs.SetInt("Item_teleport",1);
		JSONPlayerPrefs.SetInt("Item_teleport+",1);
		JSONPlayerPrefs.SetInt("Item_dig",1);
		JSONPlayerPrefs.SetInt("Item_dig+",1);
		JSONPlayerPrefs.SetInt("Item_stun",1);
		JSONPlayerPrefs.SetInt("Item_freebie",1);
		JSONPlayerPrefs.SetInt("Item_freebie+",1);
		JSONPlayerPrefs.SetInt("Item_quickcharge",1);
		JSONPlayerPrefs.SetInt("Item_quickcharge+",1);
		JSONPlayerPrefs.SetInt("Item_armor",1);
		
		// These sixteen names match the "Item_" keys set above, with the prefix removed.
		InventorySlotControl.encounteredItems=new List<string>(new string[]{"invisible","invisible+","sprint","sprint+","blocks","blocks+","teleport","teleport+","dig","dig+","stun","freebie","freebie+","quickcharge","quickcharge+","armor"});

	}
	public static void ShowTutorial(string topic,Transform targetTransform){
		
		// i is reused as the loop counter below once the topic is known to exist; an unknown topic
		// is only logged.
		int i=allTopics.IndexOf(topic);
		bool updateCurrentTooltipStack=true;
		if(i!=-1){
			if(!seenTopics[i]){
				for(i=0;i<currentTooltips.Count;i++){
					if(currentTooltips[i].topic==topic){
						updateCurrentTooltipStack=false;
						break;
					}
				}
				// The key is saved when the tooltip is queued, but seenTopics only turns true
				// after the tooltip fades out in Update, so HasReadTutorial returns false while it
				// is showing.
				if(updateCurrentTooltipStack){
					JSONPlayerPrefs.SetInt("tutorial_"+topic,1);
					currentTooltips.Add(new Tooltip(topic,targetTransform));
				}
			}
		}else{
			Debug.Log("Tutorial topic \""+topic+"\" not found.  Is there a typo?");
		}
	}

	/// <summary>
	/// Only flags the first tooltip with this topic; Update then fades it out. A topic with no
	/// tooltip on screen is ignored.
	/// </summary>
	public static void CloseTutorial(string topic){
		
		int i=0;
		Tooltip currentTooltip=null;

		for(i=0;i<currentTooltips.Count;i++){
			currentTooltip=currentTooltips[i];
			if(currentTooltip.topic==topic){
				if(topic=="player start")canCrouch=true;
				if(topic=="player move")canEat=true;
				
				currentTooltip.deleteMe=true;
				break;
			}
		}
	}
	
	/// <summary>
	/// Linear search; an unknown topic is logged and reported as unread.
	/// </summary>
	public static bool HasReadTutorial(string topic){
		
		int i=0;;
		for(i=0;i<allTopics.Count;i++){
			if(allTopics[i]==topic)return seenTopics[i];
		}
		Debug.Log("tutorial "+topic+" not found");
		return false;
		
	}
	public void Update(){
		
		int i=0;
		int k=0;
		Vector2 pos;
		Tooltip currentTooltip = null;

		// Rebuilt every frame so each tooltip can count how many earlier tooltips in the list
		// share its target transform.
		List<Transform> knownTransforms=new List<Transform>();
		List<int> frameCounts=new List<int>();
		
		Vector3 targetVector;

		for(i=0;i<currentTooltips.Count;i++){
			currentTooltip=currentTooltips[i];
			if(currentTooltip.myTransform!=null){
				//tooltip offset
				k=knownTransforms.IndexOf(currentTooltip.myTransform);
				// Stacking example: three tooltips on one transform get target heights 0, 2 and 4
				// units above it.
				if(k==-1){
					knownTransforms.Add(currentTooltip.myTransform);
					frameCounts.Add(0);
					targetVector=Vector3.zero;
				}else{
					frameCounts[k]++;
					targetVector=Vector3.up*frameCounts[k]*2.0f;
				}
				// Moving down eases in at 4*deltaTime per frame; moving up snaps straight to the
				// target.
				if(targetVector.y<=currentTooltip.myStackVector.y){
					currentTooltip.myStackVector=Vector3.Lerp(currentTooltip.myStackVector,targetVector,4.0f*Time.deltaTime);
				}else{
					currentTooltip.myStackVector=targetVector;
				}
				
				pos=Camera.main.WorldToScreenPoint(currentTooltip.myTransform.position+currentTooltip.positionOffset+currentTooltip.myStackVector);
				
				// Flips y to top-down, moves the origin to screen centre, then scales to a
				// 1080-pixel reference height. On a 1280x720 screen the factor is 1.5, and a point
				// at (640,360) becomes (0,0), then (0,-220) after the lift below.
				pos.y=(Screen.height-pos.y);
				pos.x=pos.x-Screen.width/2.0f;
				pos.y=pos.y-Screen.height/2.0f;
				
				pos.y=pos.y*(1080f/Mathf.Min(Screen.height,1080));
				pos.x=pos.x*(1080f/Mathf.Min(Screen.height,1080));
				
				pos.y=pos.y-220;
				currentTooltip.myUIBox.m_offset=pos;
				currentTooltip.myBackground.m_offset=pos+new Vector2(0,20);

				
				// Frame-based flash: the timer runs 2, 1, 0, -1, then resets and switches
				// textures, so each background holds for about three unpaused frames.
				if(!GodControl.paused){
					if(currentTooltip.oscillator){
						currentTooltip.oscillatorTimer--;
						if(currentTooltip.oscillatorTimer<0){
							currentTooltip.oscillatorTimer=2;
							currentTooltip.oscillator=false;
						}
												currentTooltip.myBackground.m_backgroundTexture=tutorialBackgrounds[0];

					}else{
						currentTooltip.oscillatorTimer--;
						if(currentTooltip.oscillatorTimer<0){
							currentTooltip.oscillatorTimer=2;
							currentTooltip.oscillator=true;
						}
												currentTooltip.myBackground.m_backgroundTexture=tutorialBackgrounds[1];

					}
				}
				
				                        		}else{
				// The target transform is gone, so the tooltip fades out.
				currentTooltip.deleteMe=true;
			}
			
			// Only a positive timer counts down; zero or less means the tooltip never times out.
			if(currentTooltip.timer>0){
				currentTooltip.timer-=Time.deltaTime;
				if(currentTooltip.timer<=0){
					currentTooltip.deleteMe=true;
					// A repeatable tooltip that times out is not marked seen, so the key
					// ShowTutorial wrote is taken back.
					if(currentTooltip.repeatable){
						currentTooltip.dontMarkRead=true;
						JSONPlayerPrefs.DeleteKey("tutorial_"+currentTooltip.topic);
					}
				}
			}
			// Fades in over 1.5 seconds and out at the same rate, with the background alpha kept
			// equal to the box's.
			if(!currentTooltip.deleteMe){
				if(currentTooltip.myUIBox.m_alpha<1.0f){
					currentTooltip.myUIBox.m_alpha+=Time.deltaTime*1.0f/1.5f;
				}else{
					currentTooltip.myUIBox.m_alpha=1.0f;
				}
				currentTooltip.myBackground.m_alpha=currentTooltip.myUIBox.m_alpha;

			}else if(currentTooltip.myUIBox.m_alpha>0){
				currentTooltip.myUIBox.m_alpha-=Time.deltaTime*1.0f/1.5f;
				currentTooltip.myBackground.m_alpha=currentTooltip.myUIBox.m_alpha;
			}else{
				
				if(!currentTooltip.dontMarkRead){
					for(k=0;k<allTopics.Count;k++){
						if(allTopics[k]==currentTooltip.topic)seenTopics[k]=true;
					}
				}
				// Destroys the parent of the UI box, then removes the entry and steps i back so
				// the next tooltip is not skipped.
				Object.Destroy(currentTooltip.myUIBox.transform.parent.gameObject);
				currentTooltips.RemoveAt(i);
				i--;
			}
		}
		
	}
}

/// <summary>
/// Serialized data holders.
/// </summary>
[System.Serializable]
public class UnlockLevel{
	public Unlock[] myUnlocks;
	public string hint;
	public string unlockList;
}

[System.Serializable]
public class Unlock{
	public string type;
	public string title;
	public int index;
}
