using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The story entries. In the game (beside GodControl) AddStory picks the entry a story pedestal
/// holds: the entries are found in order, storyline after storyline. In the menu (the storyWindow
/// prefab) it lists the entries found so far, plays the one chosen and shows its subtitles as
/// they come, since VoiceoverControl draws none in the menu. cEntry is the entry playing there;
/// the menu clears it to stop, and sets closeStories to close the window.
/// </summary>
[System.Serializable]
public class StoryWindowControl : MonoBehaviour
{
	public static StoryEntry cEntry;
	public static bool closeStories;
	public static int lastStory;
	public static int lastEntry;

	[HideInInspector]
	public AudioSource buttonClickSound;
	[HideInInspector]
	public blindGUILayer rootLayer;

	// Storyline 7 is the ending's (GuardControl.cs plays it at the end), never found on a floor.
	private static int endingStory = 7;

	private List<blindGUIButton> entryButtons;
	private List<int> entryStories;
	private List<int> entryNumbers;
	private blindGUIText subtitleDisplay;

	/// <summary>
	/// Finds entry number index of all the storylines before the ending, counted in order, and
	/// sets lastStory and lastEntry to it; false when there are not that many (they are then the
	/// last one).
	/// </summary>
	public static bool FindEntry(int index)
	{
		Storyline[] storylines = VoiceoverControl.myScript.storylines;
		int s;

		lastStory = 0;
		lastEntry = 0;
		for (s = 0; s < storylines.Length && s < endingStory; s++)
		{
			if (storylines[s].entries.Length == 0)
			{
				continue;
			}
			lastStory = s;
			if (index < storylines[s].entries.Length)
			{
				lastEntry = index;
				return true;
			}
			index -= storylines[s].entries.Length;
			lastEntry = storylines[s].entries.Length - 1;
		}
		return false;
	}

	/// <summary>The pedestal just eaten holds the next entry (storiesFound has just been raised).</summary>
	public virtual void AddStory()
	{
		FindEntry(UnlockControl.storiesFound - 1);
	}

	public virtual void Start()
	{
		// In the game there is no window: the menu gives it its layer.
		if (rootLayer == null)
		{
			return;
		}

		blindMenuControl menu = blindMenuControl.myScript;
		GameObject row;
		blindGUIButton button;
		int i;

		entryButtons = new List<blindGUIButton>();
		entryStories = new List<int>();
		entryNumbers = new List<int>();
		cEntry = null;

		row = MakeRow(menu.titleSubItemPrefab, 900);
		((blindGUIText)row.GetComponent(typeof(blindGUIText))).m_text = "STORY";

		for (i = 0; i < UnlockControl.storiesFound; i++)
		{
			if (!FindEntry(i))
			{
				break;
			}
			row = MakeRow(menu.buttonSubItemPrefab, 840 - i * 45);
			button = (blindGUIButton)row.GetComponent(typeof(blindGUIButton));
			((blindGUIText)row.GetComponentInChildren(typeof(blindGUIText))).m_text = VoiceoverControl.myScript.storylines[lastStory].name + ": Entry " + (lastEntry + 1);
			button.m_buttonClickDelegate = EntryClick;
			entryButtons.Add(button);
			entryStories.Add(lastStory);
			entryNumbers.Add(lastEntry);
			MenuControllerControl.AddButton(button);
		}

		subtitleDisplay = (blindGUIText)MakeRow(menu.textSubItemPrefab, 100).GetComponent(typeof(blindGUIText));
		subtitleDisplay.m_text = string.Empty;

		rootLayer.UpdateLayout();
	}

	private GameObject MakeRow(GameObject prefab, float y)
	{
		GameObject row = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		row.transform.parent = transform;
		((blindGUIParentElement)row.GetComponent(typeof(blindGUIParentElement))).m_offset.y = y;
		return row;
	}

	public virtual void EntryClick(blindGUIButton sender)
	{
		int i = entryButtons.IndexOf(sender);

		buttonClickSound.pitch = 1.25f;
		buttonClickSound.PlayOneShot(buttonClickSound.clip, AudioOptionsControl.soundsVolume);

		VoiceoverControl.PlayEntry(entryStories[i], entryNumbers[i]);
		cEntry = VoiceoverControl.myScript.storylines[entryStories[i]].entries[entryNumbers[i]];
	}

	public virtual void Update()
	{
		if (entryButtons == null)
		{
			return;
		}

		if (closeStories)
		{
			if (cEntry != null)
			{
				cEntry = null;
				if (VoiceoverControl.playing)
				{
					VoiceoverControl.Stop();
				}
			}
			Destroy(gameObject);
			return;
		}

		if (cEntry != null && !VoiceoverControl.playing)
		{
			// It has played to its end.
			cEntry = null;
		}

		if (cEntry == null)
		{
			subtitleDisplay.m_text = string.Empty;
		}
		else
		{
			// The line whose sample position playback has reached.
			while (VoiceoverControl.subIndex < VoiceoverControl.subtitles.Count - 1 && VoiceoverControl.myScript.audioSource.timeSamples >= VoiceoverControl.subtitles[VoiceoverControl.subIndex + 1].position)
			{
				VoiceoverControl.subIndex++;
			}

			if (VoiceoverControl.subIndex == -1)
			{
				subtitleDisplay.m_text = string.Empty;
			}
			else
			{
				subtitleDisplay.m_text = VoiceoverControl.subtitles[VoiceoverControl.subIndex].text;
			}
		}
	}
}
