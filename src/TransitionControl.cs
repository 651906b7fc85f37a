/*
 * Drives and draws the full-screen cover used between scenes, plus a separate overlay driven by
 * the static konamiAlpha. Update moves the shared static transitionAlpha toward 0 while
 * transitionAction is empty and toward 1 while it names a scene, and loads that scene once the
 * screen is covered. OnGUI paints the cover with an eased alpha and, on top of it, a loading
 * phrase, a generated campaign intro or a building caption. Other scripts start a transition by
 * setting these statics. Generated text is cached in cIntro until the fade-out clears it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TransitionControl : MonoBehaviour {
	
	public GUIStyle transitionStyle;
	public GUIStyle introStyle;
	/// <summary>
	/// Alpha change per second, so a full fade lasts 1/transitionSpeed seconds; at 0.15 that is
	/// about 6.7 seconds.
	/// </summary>
	public float transitionSpeed;
	public GUIStyle konamiStyle;
	/// <summary>
	/// Opacity of the konamiStyle overlay. Update fades it out and OnGUI draws it.
	/// </summary>
	public static float konamiAlpha;
	
	/// <summary>
	/// Holds either a key ("loading", "shuffling", "goodbye") that OnGUI swaps for a random phrase
	/// from that key's list, or the phrase already chosen.
	/// </summary>
	[HideInInspector]
	public static string loadingText = string.Empty;
	[HideInInspector]
	public static bool showIntro;
	
	[HideInInspector]
	public static float transitionAlpha;
	[HideInInspector]
	public static string transitionAction;
	/// <summary>
	/// Caption text that OnGUI builds once per transition and redraws every frame, until the
	/// fade-out empties it.
	/// </summary>
	[HideInInspector]
	public static string cIntro = string.Empty;
	
	/// <summary>
	/// Counts the first frames. Fading starts only once the count passes 1, so the first two Update
	/// calls leave alpha untouched.
	/// </summary>
	int stalled;
	[HideInInspector]
	public static int buildingCaption = -1;
	/// <summary>
	/// Seconds the fully covered screen has been held for captions 0, 2 and 3.
	/// </summary>
	float buildingPauseTimer;
	/// <summary>
	/// Keeps the overlay at full strength for one Update before it starts fading.
	/// </summary>
	bool konamiStalled;
	
	/// <summary>
	/// Each scene opens fully covered, with no pending action and time at normal speed, so Update
	/// fades it in.
	/// </summary>
	public virtual void Awake () {
		Time.timeScale = 1;
		transitionAction = string.Empty;
		transitionAlpha = 1;
	}
	
	public virtual void Update () {
		// After a one-frame hold the overlay fades at 2 per second, so a full overlay is gone in
		// half a second.
		if (konamiAlpha > 0) {
			if (konamiStalled) {
				konamiAlpha -= 2 * Time.deltaTime;
				if (konamiAlpha < 0) {
					konamiAlpha = 0;
					konamiStalled = false;
				}
			} else {
				konamiStalled = true;
			}
		}
		// In ending level 3, any outgoing transition is slowed to 0.15 per second.
		if (GodControl.endingLevel == 3 && transitionAction != string.Empty) {
			transitionSpeed = 0.15f;
		}
		if (stalled > 1) {
			if (transitionAction == string.Empty) {
				if (transitionAlpha > 0) {
					// In the game scene the fade advances by GodControl.realDeltaTime, and only
					// while that value is positive; other scenes use Time.deltaTime.
					if (Application.loadedLevelName == "game") {
						if (GodControl.realDeltaTime > 0) {
							transitionAlpha -= GodControl.realDeltaTime * transitionSpeed;
						}
					} else {
						transitionAlpha -= Time.deltaTime * transitionSpeed;
					}
					// Once the screen is clear, all caption state is reset, so the next transition
					// builds fresh text.
					if (transitionAlpha <= 0) {
						transitionAlpha = 0;
						loadingText = string.Empty;
						cIntro = string.Empty;
						showIntro = false;
						buildingCaption = -1;
					}
				}
			} else {
				if (transitionAlpha < 1) {
					if (Application.loadedLevelName == "game") {
						if (GodControl.realDeltaTime > 0) {
							transitionAlpha += GodControl.realDeltaTime * transitionSpeed;
						}
					} else {
						transitionAlpha += Time.deltaTime * transitionSpeed;
						// Intermission's hurry flag adds a second step each frame, doubling the
						// fade-in speed.
						if (Application.loadedLevelName == "intermission" && IntermissionControl.hurryUp) {
							transitionAlpha += Time.deltaTime * transitionSpeed;
						}
					}
					if (transitionAlpha >= 1) {
						// Once covered, quitting happens at once. Any other action waits until no
						// voiceover is playing, then loads transitionAction and saves preferences.
						if (transitionAction == "quit") {
							Application.Quit();
						} else if (VoiceoverControl.playing == false) {
							if (Application.loadedLevelName == "game") {
								if (LevelControl.gameType == "challenge" || LevelControl.gameType == "single") {
									// Holding Crouch while leaving a won challenge or single level
									// reroutes the menu load to a fresh game, shown with a
									// shuffling message.
									if (transitionAction == "menu" && GodControl.levelStatus == "victory" && cInput.GetKey("Crouch")) {
										Debug.Log("Resetting");
										loadingText = "shuffling";
										transitionAction = "game";
									}
								}
							}
							if (buildingCaption == -1) {
								Application.LoadLevel(transitionAction);
								JSONPlayerPrefs.Save();
							} else if (buildingCaption == 0 || buildingCaption == 2 || buildingCaption == 3) {
								// In the game scene the hold runs on real time, as the fade does.
								if (Application.loadedLevelName == "game") {
									buildingPauseTimer += GodControl.realDeltaTime;
								} else {
									buildingPauseTimer += Time.deltaTime;
								}
								// Pinning alpha just below 1 brings the next frame back into this
								// branch, so the timer keeps counting until 1.5 seconds have
								// passed.
								transitionAlpha = 0.999f;
								if (buildingPauseTimer > 1.5f) {
									buildingPauseTimer = 0;
									Application.LoadLevel(transitionAction);
									JSONPlayerPrefs.Save();
								}
							} else {
								Application.LoadLevel(transitionAction);
								JSONPlayerPrefs.Save();
							}
						}
					}
				} else {
					// If alpha is already at 1 when the frame starts, for instance because a
					// voiceover blocked the load, it drops to 0.999 so the next frame runs the
					// load check again.
					transitionAlpha = 0.999f;
				}
			}
		} else {
			stalled += 1;
		}
	}
	
	public virtual void OnGUI () {
		int introIndex;
		int variant;
		string s;
		if (konamiAlpha > 0) {
			Color color = GUI.color;
			color.a = konamiAlpha;
			GUI.color = color;
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, konamiStyle);
			color = GUI.color;
			color.a = 1;
			GUI.color = color;
		}
		if (transitionAlpha > 0) {
			// Each key is replaced by one random phrase. The phrase no longer matches any key, so
			// the choice stays fixed for the rest of the transition.
			if (loadingText == "loading") {
				string[] loadArray = new string[7] {"Loading...","Preparing...","Thinking...","Working...","Computing...","Calculating...","Designing..."};
				loadingText = loadArray[Random.Range(0, loadArray.Length)];
			} else if (loadingText == "shuffling") {
				string[] loadArray = new string[4] {"Shuffling...","Mixing...","Jumbling...","Scattering..."};
				loadingText = loadArray[Random.Range(0, loadArray.Length)];
			} else if (loadingText == "goodbye") {
				string[] loadArray = new string[8] {"Goodbye","Fare well","Best of luck","Enjoy your day","Until next time","See you later","Bye-bye","See you around"};
				loadingText = loadArray[Random.Range(0, loadArray.Length)];
			}
			if (VoiceoverControl.playing == true) {
				loadingText = string.Empty;
			}
			// Sizes scale with screen height relative to 1080, in integer math: at a height of 720
			// the font is 70*720/1080 = 46.
			transitionStyle.fontSize = 70 * Screen.height / 1080;
			transitionStyle.padding.left = 35 * Screen.height / 1080;
			transitionStyle.padding.bottom = 25 * Screen.height / 1080;
			GUI.depth = -2;
			// Smoothstep easing 3a^2 - 2a^3: an alpha of 0.5 stays 0.5 and 0.25 becomes about
			// 0.156, so the cover eases in and out at both ends.
			float easedAlpha = 3 * transitionAlpha * transitionAlpha - 2 * transitionAlpha * transitionAlpha * transitionAlpha;
			Color color = GUI.color;
			color.a = easedAlpha;
			GUI.color = color;
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), loadingText, transitionStyle);
			string[] introWords = null;
			introIndex = 0;
			float thisChance;
			string introString = null;
			// The intro is assembled only while cIntro is empty, from five word slots. The last
			// slot is added half the time, and the text always ends with "...".
			if (showIntro == true) {
				introStyle.fontSize = 80 * Screen.height / 1080;
				if (cIntro == string.Empty) {
					introIndex = 1;
					introString = string.Empty;
					introWords = new string[] {"You wake up ","You find yourself ","You snap out of it ","The day begins ","You are born ","You become self-aware ","You are activated ","Your eyes open ","Something flashes and you are ","Inexplicably, you are ","Suddenly, you are ","You realize that you are "};
					introIndex *= introWords.Length;
					// Each slot avoids the word stored under its CampaignIntro key. With 12 words
					// and a stored 4, the roll covers 0 to 10 and any value of 4 or more shifts up
					// by one, so 4 is never picked. The new pick is then stored.
					if(JSONPlayerPrefs.HasKey("CampaignIntro_1") == false) {
						// Both bounds are ints, so Random.Range excludes the upper bound.
						thisChance = Random.Range(0, introWords.Length);
					} else {
						thisChance = Random.Range(0, introWords.Length-1);
						if (thisChance >= JSONPlayerPrefs.GetInt("CampaignIntro_1")) {
							thisChance += 1;
						}
					}
					JSONPlayerPrefs.SetInt("CampaignIntro_1", (int)thisChance);
					introString += introWords[(int)thisChance];
					introWords = new string[] {"in a ","inside of a ","inside a ","somewhere in a ","within a ","somewhere within a "};
					introIndex *= introWords.Length;
					if(JSONPlayerPrefs.HasKey("CampaignIntro_2") == false) {
						thisChance = Random.Range(0, introWords.Length);
					} else {
						thisChance = Random.Range(0, introWords.Length-1);
						if (thisChance >= JSONPlayerPrefs.GetInt("CampaignIntro_2")) {
							thisChance += 1;
						}
					}
					JSONPlayerPrefs.SetInt("CampaignIntro_2", (int)thisChance);
					introString += introWords[(int)thisChance];
					introWords = new string[] {"large ","strange ","hostile ","dangerous ","volatile ","giant ","curious ","new "};
					introIndex *= introWords.Length;
					if(JSONPlayerPrefs.HasKey("CampaignIntro_3") == false) {
						thisChance = Random.Range(0, introWords.Length);
					} else {
						thisChance = Random.Range(0, introWords.Length-1);
						if (thisChance >= JSONPlayerPrefs.GetInt("CampaignIntro_3")) {
							thisChance += 1;
						}
					}
					JSONPlayerPrefs.SetInt("CampaignIntro_3", (int)thisChance);
					introString += introWords[(int)thisChance];
					introWords = new string[] {"building","room","place","storage area","jungle","playground","habitat","structure","maze","office complex","company campus","workplace"};
					introIndex *= introWords.Length;
					if(JSONPlayerPrefs.HasKey("CampaignIntro_4") == false) {
						thisChance = Random.Range(0, introWords.Length);
					} else {
						thisChance = Random.Range(0, introWords.Length-1);
						if (thisChance >= JSONPlayerPrefs.GetInt("CampaignIntro_4")) {
							thisChance += 1;
						}
					}
					JSONPlayerPrefs.SetInt("CampaignIntro_4", (int)thisChance);
					s = introWords[(int)thisChance].Substring(0, 1);
					List<string> vowels = new List<string>{"a","e","i","o","u"};
					// Swaps a trailing " a " for " an " when the chosen word starts with a
					// lowercase vowel.
					if (vowels.IndexOf(s) != -1 && introString.Substring(introString.Length-3, 3) == " a ") {
						introString = introString.Substring(0, introString.Length-3) + " an ";
					}
					introString += introWords[(int)thisChance];
					introWords = new string[] {" you haven't seen before"," that you almost recognize"," you aren't familiar with"," of some sort"," with nice floors"," with strange decorations"," with tacky decorations"," with pleasant colors",". You feel hungry",". Your survival instincts kick in",". You brace yourself"};
					introIndex *= introWords.Length + 1;
					if(Random.value < 0.5f) {
						if(JSONPlayerPrefs.HasKey("CampaignIntro_5") == false) {
							thisChance = Random.Range(0, introWords.Length);
						} else {
							thisChance = Random.Range(0, introWords.Length-1);
							if (thisChance >= JSONPlayerPrefs.GetInt("CampaignIntro_5")) {
								thisChance += 1;
							}
						}
						JSONPlayerPrefs.SetInt("CampaignIntro_5", (int)thisChance);
						introString += introWords[(int)thisChance];
					}
					introString += "...";
					cIntro = introString;
				}
				GUI.Box(new Rect( Screen.width/4f, 0, Screen.width/2f, Screen.height ), cIntro, introStyle);
			}
			string firstLetter = null;
			variant = 0;
			// Building captions share the same cache. Caption 5 is one whole phrase, while 0 to 4
			// are built from three random parts.
			if (buildingCaption != -1) {
				introStyle.fontSize = 80 * Screen.height / 1080;
				if (cIntro == string.Empty) {
					if (buildingCaption == 5) {
						introWords = new string[] {"Something is different","This place is special","You can sense something","This building doesn't feel normal","Something new"};
						s = introWords[Random.Range(0, introWords.Length)];
					} else {
						introIndex = 1;
						s = string.Empty;
						if (buildingCaption == 0) {
							introWords = new string[] {"Having eaten enough food, ","With a full fuel tank, ","Feeling nourished, ","Feeling full, ","Satisfied with your meal, "};
						} else if (buildingCaption == 1) {
							introWords = new string[] {"You think that ","You're pretty sure that ","It seems that ","You believe that ","Somehow, you know that "};
						} else if (buildingCaption == 2) {
							// Rolls 0 to 5 and splits the values evenly, choosing singular or
							// plural subjects so that the verb list below agrees with them.
							variant = Random.Range(0, 6);
							if (variant < 3) {
								variant = 0;
							} else {
								variant = 1;
							}
							if (variant == 0) {
								introWords = new string[] {"The situation ","Today ","This day "};
							} else {
								introWords = new string[] {"Your odds ","These buildings ","These encounters "};
							}
						} else if (buildingCaption == 3) {
							introWords = new string[] {"You think about ","You consider ","You stop to ponder ","You pause to wonder about "};
						} else if (buildingCaption == 4) {
							introWords = new string[] {"This place ","This building ","This area ","This office ","This one "};
						}
						introIndex *= introWords.Length;
						thisChance = Random.Range(0, introWords.Length);
						s += introWords[(int)thisChance];
						if (buildingCaption == 0) {
							introWords = new string[] {"you head ","you begin traveling ","you start moving ","you look to the ","you roll to the "};
						} else if (buildingCaption == 1) {
							introWords = new string[] {"there are no Sentries ","there are no guards ","you won't be getting shot "};
						} else if (buildingCaption == 2) {
							if (variant == 1) {
								introWords = new string[] {"seem to be ","are ","are definitely ","must be ","feel like they are "};
							} else {
								introWords = new string[] {"seems to be ","is ","is definitely ","must be ","feels like it is "};
							}
						} else if (buildingCaption == 3) {
							introWords = new string[] {"what you've done","how far you've come","how well you're doing","how much you've grown","your accomplishments"};
						} else if (buildingCaption == 4) {
							// Variant 0 pairs negative verbs with pleasant endings, and variant 1
							// pairs positive verbs with harsh ones, giving for example "This place
							// doesn't seem easy...".
							variant = Random.Range(0, 2);
							if (variant == 0) {
								introWords = new string[] {"doesn't seem ","probably isn't ","doesn't feel ","isn't going to be "};
							} else {
								introWords = new string[] {"seems ","is probably ","feels ","is going to be "};
							}
						}
						introIndex *= introWords.Length;
						thisChance = Random.Range(0, introWords.Length);
						s += introWords[(int)thisChance];
						// For caption 0, "Feeling full, " + "you roll to the " + "West" + "..."
						// gives "Feeling full, you roll to the West...".
						if (buildingCaption == 0) {
							introWords = new string[] {"North","South","East","West"};
						} else if (buildingCaption == 1) {
							introWords = new string[] {"here","in this building","in this area","this time","in this place"};
						} else if (buildingCaption == 2) {
							introWords = new string[] {"getting worse","getting rougher","getting harder","getting tougher"};
						} else if (buildingCaption == 3) {
							// The empty first entry lets caption 3 end right after its second
							// part.
							introWords = new string[] {string.Empty,", and press on",", and continue forward",", but only for a moment",", and get back to business"};
						} else if (buildingCaption == 4) {
							if (variant == 0) {
								introWords = new string[] {"too friendly","easy","simple","so nice"};
							} else {
								introWords = new string[] {"pretty abrasive","dangerous","problematic","bad"};
							}
						}
						introIndex *= introWords.Length;
						thisChance = Random.Range(0, introWords.Length);
						s += introWords[(int)thisChance];
						if (buildingCaption != 0 && buildingCaption != 1 && buildingCaption != 2 && buildingCaption != 3 && buildingCaption != 4) {
							firstLetter = null;
							introWords = new string[] {"building","room","place","storage area","jungle","playground","habitat","structure","maze","office complex","company campus","workplace"};
							introIndex *= introWords.Length;
							thisChance = Random.Range(0, introWords.Length);
							firstLetter = introWords[(int)thisChance].Substring(0, 1);
							List<string> vowels = new List<string>{"a","e","i","o","u"};
							if(vowels.IndexOf(firstLetter) != -1 && s.Substring(s.Length-3, 3) == " a ") {
								s = s.Substring(0, s.Length-3) + " an ";
							}
							s += introWords[(int)thisChance];
						}
						if (buildingCaption != 0 && buildingCaption != 1 && buildingCaption != 2 && buildingCaption != 3 && buildingCaption != 4) {
							introWords = new string[] {" you haven't seen before"," that you almost recognize"," you aren't familiar with"," of some sort"," with nice floors"," with strange decorations"," with tacky decorations"," with pleasant colors",". You feel hungry",". Your survival instincts kick in",". Time to go"};
							introIndex *= introWords.Length + 1;
							if(Random.value < 0.5f) {
								thisChance = Random.Range(0, introWords.Length);
								s += introWords[(int)thisChance];
							}
						}
					}
					s += "...";
					cIntro = s;
				}
				GUI.Box(new Rect( Screen.width/4f, 0, Screen.width/2f, Screen.height ), cIntro, introStyle);
			}
			// Restores full GUI alpha so that later GUI drawing is not faded.
			color = GUI.color;
			color.a = 1;
			GUI.color = color;
		}
	}
}
