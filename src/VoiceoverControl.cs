/*
 * Plays voiced story entries and draws their timed subtitles. PlayEntry picks an entry from the
 * storylines of the single persistent instance, parses its subtitle string into sample positions
 * and texts, starts the clip and sets MusicControl.sidechainTarget. Stop, or the clip ending,
 * resets playback and sets that target back to 1. Update drives a transition timer and a
 * hold-to-skip timer, and OnGUI advances subtitles by the audio sample position and places them
 * using the eased timer.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Storyline
{
	public string name;
	public StoryEntry[] entries;
}

[System.Serializable]
public class StoryEntry
{
	public string name;
	public AudioClip audioClip;
	/// <summary>
	/// Segments are separated by a bar, each being a sample position, a comma, then text; only the
	/// first comma splits, so the text may hold commas. For example, 0,Tim:|44100,Hello gives two
	/// subtitles, shown from sample 0 and from sample 44100.
	/// </summary>
	public string subtitleString;
}

[System.Serializable]
public class VoiceoverControl : MonoBehaviour
{
	public Storyline[] storylines;
	public AudioSource audioSource;

	/// <summary>
	/// Set by the first Start; PlayEntry and Stop use it, so that instance must exist before they
	/// are called.
	/// </summary>
	public static VoiceoverControl myScript;
	public static bool playing = false;
	private StoryEntry cEntry;

	/// <summary>
	/// -1 means no subtitle has been reached yet, and an empty string is drawn.
	/// </summary>
	public static int subIndex = -1;
	public static List<Subtitle> subtitles;

	public Color timColor;
	public Color bethColor;
	public static string lastSpeaker = "";

	public GUIStyle subtitleStyle;
	public GUIStyle skipStyle;
	private float transitionTimer = 0;
	private float skipTimer = 0;
	public static float fontSize = 55;

	public static void PlayEntry (int story, int entry)
	{
		fontSize = 55f;
		lastSpeaker = "";
		myScript.cEntry = myScript.storylines[story].entries[entry];
		subtitles = new List<Subtitle>();
		string[] parse = myScript.cEntry.subtitleString.Split("|"[0]);
		string posString;
		Subtitle currentSubtitle;
		for (int i = 0; i < parse.Length; i ++)
		{
			posString = parse[i].Substring(0, parse[i].IndexOf(","));
			currentSubtitle = new Subtitle();
			currentSubtitle.position = int.Parse(posString);
			currentSubtitle.text = parse[i].Substring(posString.Length + 1);
			subtitles.Add(currentSubtitle);
		}

		subIndex = -1;
		// Overwrites the entry's name; OnGUI checks whether this starts with Tim to choose speaker
		// colours.
		myScript.cEntry.name = myScript.storylines[story].name + ": Entry " + (entry + 1);
		myScript.audioSource.clip = myScript.cEntry.audioClip;
		myScript.audioSource.Play();
		playing = true;
		// The first two entries of storyline 5 set the target to 0; all others set it to 0.5.
		if (story == 5 && entry < 2)
			MusicControl.sidechainTarget = 0f;
		else
			MusicControl.sidechainTarget = 0.5f;
	}

	public static void Stop ()
	{
		myScript.audioSource.Stop();
		playing = false;
		MusicControl.sidechainTarget = 1f;
	}

	public void Start ()
	{
		if (myScript == null)
		{
			playing = false;
			myScript = this;
			DontDestroyOnLoad(gameObject);
			audioSource.ignoreListenerVolume = true;
		}
		else if (myScript != this)
			Destroy(gameObject);
	}

	public void Update ()
	{
		if (playing)
		{
			audioSource.volume = AudioOptionsControl.voicesVolume;
			if (!audioSource.isPlaying)
			{
				playing = false;
				MusicControl.sidechainTarget = 1f;
				cEntry = null;
			}

			// While the transition is nearly opaque, the timer climbs to 1 in two seconds;
			// otherwise it drops at full speed, and after playback it drops at half speed. Holding
			// Steal for over a second stops the entry.
			if (TransitionControl.transitionAlpha >= 0.9f)
			{
				transitionTimer += Time.deltaTime * 0.5f;
				if (transitionTimer > 1)
					transitionTimer = 1;
					
				if (cInput.GetKey("Steal"))
				{
					skipTimer += Time.deltaTime;
					if (skipTimer > 1)
						Stop();
				}
				else
					skipTimer = 0;
			}
			else
			{
				transitionTimer -= Time.deltaTime;
				if (transitionTimer < 0)
					transitionTimer = 0;
			}
		}
		else if (transitionTimer > 0)
		{
			transitionTimer -= Time.deltaTime * 0.5f;
			if (transitionTimer < 0)
				transitionTimer = 0;
		}
	}

	public void OnGUI ()
	{
		if (Application.loadedLevelName != "menu")
		{
			GUI.depth = -10;
			if (playing)
			{
				float transScale = 0f;
				if (Application.loadedLevelName == "game" && GodControl.endingLevel != 3)
					transScale = transitionTimer;
				// Smoothstep easing 3t² - 2t³: t = 0.5 gives 0.5 and t = 0.25 gives about 0.156.
				// Outside the game level, or at ending level 3, it stays 0, which keeps subtitles
				// at the top and the skip hint below the screen.
				transScale = 3 * transScale * transScale - 2 * transScale * transScale * transScale;
				string subtitle = null;
				// At most one subtitle advances per OnGUI call, and the font size is fixed when a
				// line starts, from 55 up to 80 at full transition.
				if (subIndex < subtitles.Count - 1)
				{
					if (audioSource.timeSamples >= subtitles[subIndex + 1].position)
					{
						subIndex ++;
						fontSize = 55f + 25f * transScale;
					}
				}
				if (subIndex == -1)
					subtitle = "";
				else
					subtitle = subtitles[subIndex].text;

				// Sizes are given for a 1080-pixel-high screen and scaled to the current height.
				subtitleStyle.fontSize = (int)(fontSize * Screen.height/1080f);

				subtitleStyle.normal.textColor = new Color(0.3f,0.3f,0.3f,1f);

				float subtitleHeight;
				if (TransitionControl.buildingCaption == -1)
					subtitleHeight = 1f/2f;
				else
					subtitleHeight = 0.7f;

				// A grey copy is drawn 2 pixels below and right of the coloured text drawn after
				// it, as a shadow.
				GUI.Box (new Rect(2,Screen.height * subtitleHeight * transScale + 2, Screen.width, 1), subtitle, subtitleStyle);
	
				if (cEntry.name.IndexOf("Tim") != 0)
					subtitleStyle.normal.textColor = Color.white;
				else
				{
					// A line that is exactly Tim: or Beth: sets the colour for the lines after it;
					// bracketed lines stay white.
					if (subtitle == "Tim:")
						lastSpeaker = "tim";
					else if (subtitle == "Beth:")
						lastSpeaker = "beth";
		
					bool doCrazy = false;
					if (subtitle.Length > 0)
					{
						if (subtitle.Substring(0, 1) == "[" || subtitle.Substring(subtitle.Length - 1) == "]")
							doCrazy = true;
					}
		
					if (lastSpeaker == "" || doCrazy == true)
						subtitleStyle.normal.textColor = Color.white;
					else if (lastSpeaker == "tim")
						subtitleStyle.normal.textColor = timColor;
					else
						subtitleStyle.normal.textColor = bethColor;
				}
				
				GUI.Box (new Rect(0,Screen.height * subtitleHeight * transScale, Screen.width, 1), subtitle, subtitleStyle);

				skipStyle.fontSize = (int)(55 * Screen.height/1080f);
				GUI.Box (new Rect(0,Screen.height + 100 - 100 * transScale, Screen.width, 1), "( Hold Eat to skip )", skipStyle);
			}
		}
	}
}
