/*
 * Plays adaptive music from looping stems grouped into three layers, sneak, caution and engage,
 * blended by an intensity from 0 to 1. Only the first MusicControl survives scene loads. Awake
 * copies the inspector stem lists to statics, and both Awake and OnLevelWasLoaded rebuild the
 * layers with MusicLayer.PickStems before choosing targets. Each Update works out intensity from
 * health, extra intensity or boss stage, and calls SetActiveLayer for the target stems and
 * volumes. It then brings the playing stems in line with those targets, creating and destroying
 * audio sources and keeping them sample-aligned to the first. Intensity, volume and sidechain
 * values are static so other scripts can reach them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One loopable music part: its tags decide which layers may use it, and its blacklist names stems
/// it may not share a layer with, checked both ways.
/// </summary>
[Serializable]
public class MusicStem
{
	public string name;

	public AudioClip audioClip;

	public List<string> blacklist;

	public List<string> tags;
}

/// <summary>
/// Playback state for one stem: targetVolume drives the source volume in Update, replaced marks
/// stems from discarded layers, and audioSource is set only for playing stems.
/// </summary>
[Serializable]
public class StemInfo
{
	public float volume = 0;

	public float targetVolume = 1f;

	public bool exiting = false;

	public bool replaced = false;

	public AudioClip audioClip;

	public AudioSource audioSource;
}

[Serializable]
public class MusicLayer
{
	public List<MusicStem> myStems;

	public List<StemInfo> myStemInfo;

	/// <summary>
	/// Builds the candidate stems for the given tags, then draws up to k distinct stems at random,
	/// each with a target volume from 0.5 to 0.75. With fewer candidates than k, the layer gets
	/// fewer stems; with none, it stays empty.
	/// </summary>
	public virtual void PickStems(int k, List<string> requiredTags)
	{
		myStems = new List<MusicStem>();
		myStemInfo = new List<StemInfo>();
		int index;
		int index2;
		bool pass;
		StemInfo stemInfo = null;
		MusicStem musicStem = null;
		List<MusicStem> validStems = new List<MusicStem>();
		// On the boss level each layer gets one fixed boss stem, chosen by the first tag only; any
		// other first tag leaves the layer empty.
		if (GodControl.endingLevel == 2)
		{
			if (requiredTags[0] == "sneak")
			{
				validStems.Add(MusicControl.staticBossStems[0]);
			}
			else if (requiredTags[0] == "caution")
			{
				validStems.Add(MusicControl.staticBossStems[1]);
			}
			else if (requiredTags[0] == "engage")
			{
				validStems.Add(MusicControl.staticBossStems[2]);
			}
		}
		else
		{
			index = 0;
			// A stem passes if it has every required tag and neither it nor any stem already
			// accepted blacklists the other, so earlier stems win. If A comes before B and A
			// blacklists B, B is rejected.
			while (index < MusicControl.staticStems.Count)
			{
				musicStem = MusicControl.staticStems[index];
				pass = true;
				index2 = 0;
				while (index2 < requiredTags.Count)
				{
					if (musicStem.tags.IndexOf(requiredTags[index2]) == -1)
					{
						pass = false;
						break;
					}
					index2++;
				}
				index2 = 0;
				while (index2 < validStems.Count)
				{
					if (validStems[index2].blacklist.IndexOf(musicStem.name) != -1)
					{
						pass = false;
						break;
					}
					if (musicStem.blacklist.IndexOf(validStems[index2].name) != -1)
					{
						pass = false;
						break;
					}
					index2++;
				}
				if (pass)
				{
					validStems.Add(musicStem);
				}
				index++;
			}
		}
		index = 0;
		// Each drawn stem is removed from the candidates, so no stem repeats within a layer.
		while (index < k)
		{
			if (validStems.Count > 0)
			{
				index2 = UnityEngine.Random.Range(0, validStems.Count);
				myStems.Add(validStems[index2]);
				stemInfo = new StemInfo();
				stemInfo.targetVolume = UnityEngine.Random.Range(0.5f, 0.75f);
				myStemInfo.Add(stemInfo);
				validStems.RemoveAt(index2);
			}
			index++;
		}
	}
}

[Serializable]
public class MusicControl : MonoBehaviour
{
	public List<MusicStem> stems;

	public List<MusicStem> bossStems;

	public GameObject trackPrefab;

	public float statusBuffer;

	[NonSerialized]
	public static List<MusicStem> staticStems;

	[NonSerialized]
	public static List<MusicStem> staticBossStems;

	[NonSerialized]
	public static int activeLayer = 0;

	[NonSerialized]
	public static bool hasSpawned = false;

	/// <summary>
	/// Kept in 0..1 by the clamp in Update; 0 targets sneak stems only, and 1 is almost entirely
	/// engage.
	/// </summary>
	[NonSerialized]
	public static float intensity = 0f;

	[NonSerialized]
	public static float intensityFalloff;

	/// <summary>
	/// Decays by 0.2 per second in Update and is smoothed before use; Mathf.Lerp clamps its effect
	/// to 0..1, so negative values add nothing.
	/// </summary>
	[NonSerialized]
	public static float extraIntensity = 0f;

	private float smoothedExtraIntensity = 0f;

	private float fadeSpeed = 10f;

	private float engageFadeSpeed = 10f;

	/// <summary>
	/// The reconcile loop in Update runs at least this many times, even when fewer stems are
	/// playing.
	/// </summary>
	private int hardMaximumStems = 5;

	/// <summary>
	/// Caps both the stems per layer and the target stems chosen in each SetActiveLayer call.
	/// </summary>
	private int maximumStems = 4;

	private List<MusicStem> activeStems;

	private List<StemInfo> activeStemInfo;

	private List<MusicLayer> musicLayers;

	private List<MusicStem> targetStems;

	private List<StemInfo> targetStemInfo;

	private int stemsExiting = 0;

	private int loopPosition = 0;

	/// <summary>
	/// Each clip is split into 64 equal measures to work out currentMeasure.
	/// </summary>
	private float measuresPerLoop = 64f;

	private int currentMeasure = -1;

	[NonSerialized]
	public static float globalVolume = 1f;

	[NonSerialized]
	public static float sidechainTarget = 1f;

	/// <summary>
	/// Moves toward sidechainTarget at one unit per second and scales every stem's volume.
	/// </summary>
	private float sidechainValue = 1f;

	public static void ReportIntensity(float amplitude, float threshold)
	{
	}

	/// <summary>
	/// Replaces the three layers with new random picks; index 0 is sneak, 1 caution and 2 engage,
	/// which matches the intensity mapping in SetActiveLayer.
	/// </summary>
	public virtual void PickLayers()
	{
		MusicLayer musicLayer = null;
		int index;
		int stemIndex;
		List<string> tags = null;
		// The playing stems of the old layers are flagged as replaced before the layers are
		// discarded so Update frees their audio rather than leaving it to a delayed destroy.
		if (musicLayers != null)
		{
			index = 0;
			while (index < musicLayers.Count)
			{
				stemIndex = 0;
				while (stemIndex < musicLayers[index].myStemInfo.Count)
				{
					if (activeStems.IndexOf(musicLayers[index].myStems[stemIndex]) != -1)
					{
						activeStemInfo[activeStems.IndexOf(musicLayers[index].myStems[stemIndex])].replaced = true;
					}
					stemIndex++;
				}
				index++;
			}
		}
		musicLayers = new List<MusicLayer>();
		index = 0;
		while (index < 3)
		{
			tags = new List<string>();
			if (index == 0)
			{
				tags.Add("sneak");
			}
			else if (index == 1)
			{
				tags.Add("caution");
			}
			else if (index == 2)
			{
				tags.Add("engage");
			}
			musicLayer = new MusicLayer();
			// Asks for 2 to maximumStems stems; the int overload of Random.Range excludes its
			// upper bound, hence the +1.
			musicLayer.PickStems(UnityEngine.Random.Range(2, maximumStems + 1), tags);
			musicLayers.Add(musicLayer);
			index++;
		}
		AudioSource layerSource = null;
		index = 0;
		while (index < musicLayers.Count)
		{
			stemIndex = 0;
			while (stemIndex < musicLayers[index].myStems.Count)
			{
				// Each picked clip is played and stopped on a throwaway source that is then
				// destroyed; none of these sources stays alive.
				layerSource = (AudioSource)((GameObject)UnityEngine.Object.Instantiate(trackPrefab, Vector3.zero, Quaternion.identity)).GetComponent(typeof(AudioSource));
				layerSource.clip = musicLayers[index].myStems[stemIndex].audioClip;
				layerSource.ignoreListenerVolume = true;
				layerSource.ignoreListenerPause = true;
				layerSource.Play();
				layerSource.Stop();
				UnityEngine.Object.Destroy(layerSource.gameObject);
				stemIndex++;
			}
			index++;
		}
	}

	/// <summary>
	/// Places intensity between two neighbouring layers and fills targetStems by alternating
	/// between them, one stem per turn, until maximumStems is reached. Each layer's share is its
	/// stem count times its blend weight, given out as volumes of at most 1. At intensity 0.75 the
	/// position is 1.4925, so caution and engage are used with fraction 0.4925. With three stems
	/// each, the shares are 1.52 and 1.48, giving caution volumes 1 and 0.52 and engage volumes 1
	/// and 0.48.
	/// </summary>
	public virtual void SetActiveLayer()
	{
		int index;
		StemInfo stemInfo = null;
		// The factor 1.99 keeps the second index at 2 or below at intensity 1, since the floor of
		// 1.99 is 1, so all three layers must exist.
		MusicLayer firstLayer = musicLayers[(int)Mathf.Floor(intensity * 1.99f)];
		MusicLayer secondLayer = musicLayers[(int)(Mathf.Floor(intensity * 1.99f) + 1)];
		float fraction = (intensity * 1.99f) - Mathf.Floor(intensity * 1.99f);
		float[] blend = new float[]
		{
			(1f - fraction) * firstLayer.myStems.Count,
			fraction * secondLayer.myStems.Count
		};
		targetStems = new List<MusicStem>();
		targetStemInfo = new List<StemInfo>();
		int currentLayer = 0;
		MusicLayer currentLayered = null;
		int currentStem = 0;
		index = 0;
		while (index < 2 * Mathf.Max(firstLayer.myStems.Count, secondLayer.myStems.Count))
		{
			if (targetStems.Count >= maximumStems)
			{
				break;
			}
			if (currentLayer == 0)
			{
				currentLayered = firstLayer;
			}
			else
			{
				currentLayered = secondLayer;
			}
			// A layer whose share is used up adds nothing, so at intensity 0 (fraction 0) only
			// first-layer stems are targeted.
			if (currentLayered.myStems.Count > currentStem && blend[currentLayer] > 0f)
			{
				targetStems.Add(currentLayered.myStems[currentStem]);
				stemInfo = new StemInfo();
				stemInfo.targetVolume = Mathf.Min(blend[currentLayer], 1f);
				blend[currentLayer] = blend[currentLayer] - stemInfo.targetVolume;
				targetStemInfo.Add(stemInfo);
			}
			if (currentLayer == 0)
			{
				currentLayer = 1;
			}
			else
			{
				currentLayer = 0;
				currentStem++;
			}
			index++;
		}
	}

	/// <summary>
	/// The first instance becomes the persistent player; any later one destroys itself and skips
	/// setup, so the statics stay tied to the first.
	/// </summary>
	public virtual void Awake()
	{
		bool removeSelf = false;
		if (!hasSpawned)
		{
			hasSpawned = true;
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
		}
		else
		{
			removeSelf = true;
			UnityEngine.Object.Destroy(gameObject);
		}
		if (!removeSelf)
		{
			activeLayer = 0;
			staticStems = stems;
			staticBossStems = bossStems;
			activeStems = new List<MusicStem>();
			activeStemInfo = new List<StemInfo>();
			PickLayers();
			SetActiveLayer();
		}
	}

	/// <summary>
	/// Each new scene gets newly picked layers and a reset sidechain; stems from the old layers
	/// keep playing until Update drops them.
	/// </summary>
	public virtual void OnLevelWasLoaded()
	{
		activeLayer = 0;
		PickLayers();
		SetActiveLayer();
		sidechainTarget = 1f;
	}

	public virtual void Update()
	{
		globalVolume = AudioOptionsControl.musicVolume;
		// The sidechain moves by elapsed time, using GodControl.realDeltaTime in the game scene
		// and Time.deltaTime elsewhere, and snaps to the target instead of overshooting.
		if (sidechainValue > sidechainTarget)
		{
			if (Application.loadedLevelName == "game")
			{
				sidechainValue -= GodControl.realDeltaTime;
			}
			else
			{
				sidechainValue -= Time.deltaTime;
			}
			if (sidechainValue <= sidechainTarget)
			{
				sidechainValue = sidechainTarget;
			}
		}
		if (sidechainValue < sidechainTarget)
		{
			if (Application.loadedLevelName == "game")
			{
				sidechainValue += GodControl.realDeltaTime;
			}
			else
			{
				sidechainValue += Time.deltaTime;
			}
			if (sidechainValue >= sidechainTarget)
			{
				sidechainValue = sidechainTarget;
			}
		}
		// Comma and period change the music volume by 0.1.
		if (Input.GetKeyDown(KeyCode.Comma))
		{
			globalVolume -= 0.1f;
		}
		if (Input.GetKeyDown(KeyCode.Period))
		{
			globalVolume += 0.1f;
		}
		// Global volume stays in 0..1 after the keyboard nudges, and the music volume option keeps
		// it for the next frame.
		if (globalVolume < 0)
		{
			globalVolume = 0f;
		}
		if (globalVolume > 1)
		{
			globalVolume = 1f;
		}
		AudioOptionsControl.musicVolume = globalVolume;
		if (Application.loadedLevelName == "game")
		{
			if (GodControl.levelStatus != "playing")
			{
				intensity = 0;
			}
		}
		else
		{
			intensity = 0;
		}
		if (Application.loadedLevelName == "game")
		{
			smoothedExtraIntensity = Mathf.Lerp(smoothedExtraIntensity, extraIntensity, 3f * GodControl.realDeltaTime);
			if (GodControl.endingLevel != 2 && GodControl.endingLevel != 3)
			{
				// Intensity rises as health falls, then smoothed extra intensity pulls it up to
				// 75% of the remaining headroom. Health 0.6 gives 0.4, and a smoothed extra of 1
				// makes it 0.4 + 0.6 × 0.75 = 0.85.
				intensity = 1f - Mathf.Clamp01(PlayerControl.health);
				intensity = Mathf.Lerp(intensity, intensity + ((1f - intensity) * 0.75f), smoothedExtraIntensity);
			}
			else if (GodControl.endingLevel == 2)
			{
				// Boss level: eases to 0 until the intro timer reaches 1. It then eases toward
				// stage / 2 (stage 0 gives 0, 1 gives 0.5, 2 gives 1), and back to 0 from stage 3
				// on.
				if (CameraControl.bossIntroTimer < 1)
				{
					intensity = Mathf.Lerp(intensity, 0f, Time.deltaTime);
				}
				else if (BossControl.currentStage < 3)
				{
					intensity = Mathf.Lerp(intensity, Mathf.Lerp(0f, 1f, BossControl.currentStage / 2f), Time.deltaTime);
				}
				else
				{
					intensity = Mathf.Lerp(intensity, 0f, Time.deltaTime);
				}
			}
			else if (GodControl.endingLevel == 3)
			{
				intensity = 0;
			}
		}
		else
		{
			intensity = Mathf.Lerp(intensity, 0f, 2f * Time.deltaTime);
		}
		// The clamp keeps SetActiveLayer's layer indices within 0..2.
		intensity = Mathf.Clamp01(intensity);
		extraIntensity -= Time.deltaTime / 5f;
		SetActiveLayer();
		int index;
		StemInfo newStemInfo = null;
		if (activeStems.Count > 0)
		{
			// The first playing stem is the timing reference. A 2,822,400-sample clip has
			// 44,100-sample measures, so sample 100,000 falls in measure 2.
			loopPosition = activeStemInfo[0].audioSource.timeSamples;
			if (Mathf.Floor(loopPosition / (activeStemInfo[0].audioSource.clip.samples / measuresPerLoop)) != currentMeasure)
			{
				currentMeasure = (int)Mathf.Floor(loopPosition / (activeStemInfo[0].audioSource.clip.samples / measuresPerLoop));
			}
		}
		else
		{
			loopPosition = 0;
			currentMeasure = -1;
		}
		index = 0;
		float activeAllowed;
		// Removing a stem steps index back one so the stem that shifts into its slot is still
		// checked.
		while (index < Mathf.Max(activeStems.Count, hardMaximumStems))
		{
			if (index < activeStems.Count)
			{
				activeAllowed = 1f - TransitionControl.transitionAlpha;
				// Volume is target × music volume × (1 − transition alpha) × sidechain; for
				// example 0.5 × 0.8 × 1 × 1 = 0.4.
				activeStemInfo[index].audioSource.volume = (activeStemInfo[index].targetVolume * globalVolume) * activeAllowed * sidechainValue;
				// A stem more than 220 samples away from the reference is snapped back so the
				// layers stay in step.
				if (Mathf.Abs(activeStemInfo[index].audioSource.timeSamples - loopPosition) > 220)
				{
					activeStemInfo[index].audioSource.timeSamples = loopPosition;
				}
				if (targetStems.IndexOf(activeStems[index]) == -1)
				{
					// Stems from discarded layers are destroyed at once and unused assets are
					// released; other dropped stems are destroyed at the end of the frame.
					if (activeStemInfo[index].replaced)
					{
						UnityEngine.Object.DestroyImmediate(activeStemInfo[index].audioSource.gameObject);
						Resources.UnloadUnusedAssets();
					}
					else
					{
						UnityEngine.Object.Destroy(activeStemInfo[index].audioSource.gameObject);
					}
					activeStems.RemoveAt(index);
					activeStemInfo.RemoveAt(index);
					index = index - 1;
				}
				else
				{
					activeStemInfo[index].volume = activeStemInfo[index].targetVolume;
				}
			}
			index++;
		}
		index = 0;
		// A newly targeted stem gets a fresh source, parented to this persistent object so it
		// survives scene loads and started at the reference sample. Stems already playing just
		// take the new target volume.
		while (index < targetStems.Count)
		{
			if (activeStems.IndexOf(targetStems[index]) == -1)
			{
				activeStems.Add(targetStems[index]);
				newStemInfo = new StemInfo();
				newStemInfo.targetVolume = targetStemInfo[index].targetVolume;
				newStemInfo.audioSource = (AudioSource)((GameObject)UnityEngine.Object.Instantiate(trackPrefab, Vector3.zero, Quaternion.identity)).GetComponent(typeof(AudioSource));
				newStemInfo.audioSource.clip = targetStems[index].audioClip;
				newStemInfo.audioSource.ignoreListenerVolume = true;
				newStemInfo.audioSource.ignoreListenerPause = true;
				newStemInfo.audioSource.transform.parent = transform;
				newStemInfo.audioSource.Play();
				newStemInfo.audioSource.timeSamples = loopPosition;
				activeStemInfo.Add(newStemInfo);
			}
			else
			{
				activeStemInfo[activeStems.IndexOf(targetStems[index])].targetVolume = targetStemInfo[index].targetVolume;
			}
			index++;
		}
	}
}
