/*
 * In-scene editor for timing subtitles against an audio clip. Each subtitle's sample position is
 * shown as a TrackMark placed along x from -10 to 10 by its fraction of the clip, and a scrubber
 * shows the playhead the same way. Update handles play/pause, seeking, selecting, moving and
 * deleting marks, adding marks at the playhead and exporting. OnGUI shows an editable text field
 * for the subtitle under the playhead. Start sets the static myScript that TrackMark.ApplyPosition
 * reads for the clip length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Subtitle
{
	/// <summary>
	/// A sample index into the clip at which this subtitle starts showing.
	/// </summary>
	public int position;

	public string text;
}

[Serializable]
public class TrackMark
{
	public Subtitle subtitle;

	public UnityEngine.Transform transform;

	public virtual void ApplyPosition()
	{
		// Multiplying by 1f avoids integer division; position 22,050 in a 44,100-sample clip gives
		// 0.5 and x = 0.
		float percent = subtitle.position * 1f / SubtitleUtility.myScript.audioSource.clip.samples;
		float newX = Mathf.Lerp(-10f, 10f, percent);
		Vector3 v3 = transform.position;
		v3.x = newX;
		transform.position = v3;
	}
}

[Serializable]
public class SubtitleUtility : MonoBehaviour
{
	public GameObject trackMarkPrefab;

	public AudioSource audioSource;

	public UnityEngine.Transform scrubber;

	public List<Subtitle> subtitles;

	public GUIStyle subtitleStyle;

	[NonSerialized]
	public static SubtitleUtility myScript;

	private int subIndex = -1;

	private TrackMark selectedTrack;

	private List<TrackMark> trackMarks;

	/// <summary>
	/// Orders subtitles by ascending sample position for List.Sort.
	/// </summary>
	public virtual int SortSubtitles(Subtitle a, Subtitle b)
	{
		if (a.position > b.position)
		{
			return 1;
		}
		if (a.position < b.position)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Logs every subtitle as position,text pairs joined by |, for example 0,Hello|44100,Bye.
	/// </summary>
	public virtual void Export()
	{
		string str = string.Empty;
		int index = 0;
		while (index < subtitles.Count)
		{
			str = str + subtitles[index].position + "," + subtitles[index].text;
			if (index < subtitles.Count - 1)
			{
				str = str + "|";
			}
			index++;
		}
		Debug.Log(str);
	}

	public virtual void Start()
	{
		TrackMark trackMark = null;
		myScript = this;
		trackMarks = new List<TrackMark>();
		int index = 0;
		while (index < subtitles.Count)
		{
			trackMark = new TrackMark();
			trackMark.subtitle = subtitles[index];
			// Marks start at z = -0.2; ApplyPosition then sets only x.
			trackMark.transform = ((GameObject)UnityEngine.Object.Instantiate(trackMarkPrefab, new Vector3(0f, 0f, -0.2f), Quaternion.identity)).transform;
			trackMark.ApplyPosition();
			trackMarks.Add(trackMark);
			index++;
		}
	}

	public virtual void Update()
	{
		int i;
		Subtitle subtitle = null;
		TrackMark newTrackMark = null;
		if (Input.GetKeyDown(KeyCode.Space))
		{
			if (!audioSource.isPlaying)
			{
				audioSource.Play();
			}
			else
			{
				audioSource.Pause();
			}
		}
		Ray ray;
		RaycastHit hit;
		Vector3 trackPosition;
		if (Input.GetKeyDown(KeyCode.Mouse0))
		{
			ray = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f));
			// Hits within 50 units under layer mask 256 select the clicked mark, raising it to y
			// 0.5 and lowering any previous one to 0; a click on nothing clears the selection.
			if (Physics.Raycast(ray, out hit, 50f, 256))
			{
				i = 0;
				while (i < trackMarks.Count)
				{
					if (trackMarks[i].transform == hit.transform)
					{
						if (selectedTrack != null)
						{
							trackPosition = selectedTrack.transform.position;
							trackPosition.y = 0f;
							selectedTrack.transform.position = trackPosition;
						}
						selectedTrack = trackMarks[i];
						trackPosition = selectedTrack.transform.position;
						trackPosition.y = 0.5f;
						selectedTrack.transform.position = trackPosition;
					}
					i++;
				}
			}
			else
			{
				if (selectedTrack != null)
				{
					trackPosition = selectedTrack.transform.position;
					trackPosition.y = 0f;
					selectedTrack.transform.position = trackPosition;
				}
				selectedTrack = null;
			}
		}
		// With nothing selected, the arrows move the playhead: Shift jumps to the first or last
		// sample, while holding an arrow moves 200,000 samples per second and stops playback at
		// either end.
		if (selectedTrack == null)
		{
			if (Input.GetKey(KeyCode.LeftShift))
			{
				if (Input.GetKeyDown(KeyCode.LeftArrow))
				{
					audioSource.timeSamples = 0;
				}
				if (Input.GetKeyDown(KeyCode.RightArrow))
				{
					audioSource.timeSamples = audioSource.clip.samples - 1;
				}
			}
			else
			{
				if (Input.GetKey(KeyCode.LeftArrow))
				{
					audioSource.timeSamples = (int)(audioSource.timeSamples - (200000 * Time.deltaTime));
					if (audioSource.timeSamples < 0)
					{
						audioSource.timeSamples = 0;
						audioSource.Stop();
					}
				}
				if (Input.GetKey(KeyCode.RightArrow))
				{
					audioSource.timeSamples = (int)(audioSource.timeSamples + (200000 * Time.deltaTime));
					if (audioSource.timeSamples >= audioSource.clip.samples)
					{
						audioSource.timeSamples = audioSource.clip.samples - 1;
						audioSource.Stop();
					}
				}
			}
		}
		else
		{
			// With a mark selected, the arrows move it 50,000 samples per second, kept within 0 to
			// samples − 1.
			if (Input.GetKey(KeyCode.LeftArrow))
			{
				selectedTrack.subtitle.position = (int)(selectedTrack.subtitle.position - (50000 * Time.deltaTime));
				if (selectedTrack.subtitle.position < 0)
				{
					selectedTrack.subtitle.position = 0;
				}
				selectedTrack.ApplyPosition();
			}
			if (Input.GetKey(KeyCode.RightArrow))
			{
				selectedTrack.subtitle.position = (int)(selectedTrack.subtitle.position + (50000 * Time.deltaTime));
				if (selectedTrack.subtitle.position >= audioSource.clip.samples)
				{
					selectedTrack.subtitle.position = audioSource.clip.samples - 1;
				}
				selectedTrack.ApplyPosition();
			}
			// A moved mark may pass another: the list is kept in order for OnGUI and Export.
			if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow)) subtitles.Sort(this.SortSubtitles);
			if (Input.GetKeyDown(KeyCode.Delete))
			{
				// Removes the mark from both lists and from the scene; the order of the remaining
				// subtitles is unchanged.
				trackMarks.Remove(selectedTrack);
				subtitles.Remove(selectedTrack.subtitle);
				UnityEngine.Object.Destroy(selectedTrack.transform.gameObject);
				selectedTrack = null;
			}
		}
		if (Input.GetKeyDown(KeyCode.M))
		{
			// A new subtitle starts at the playhead with a random number as its text, then the
			// list is sorted again.
			subtitle = new Subtitle();
			subtitle.position = audioSource.timeSamples;
			subtitle.text = UnityEngine.Random.Range(0, 1000000) + string.Empty;
			newTrackMark = new TrackMark();
			newTrackMark.subtitle = subtitle;
			newTrackMark.transform = ((GameObject)UnityEngine.Object.Instantiate(trackMarkPrefab, new Vector3(0f, 0f, -0.2f), Quaternion.identity)).transform;
			newTrackMark.ApplyPosition();
			subtitles.Add(subtitle);
			trackMarks.Add(newTrackMark);
			subtitles.Sort(this.SortSubtitles);
		}
		if (Input.GetKeyDown(KeyCode.E))
		{
			Export();
		}
		// The scrubber uses the same clip-fraction mapping as the marks.
		float percent = audioSource.timeSamples * 1f / audioSource.clip.samples;
		float newX = Mathf.Lerp(-10f, 10f, percent);
		Vector3 v3 = scrubber.position;
		v3.x = newX;
		scrubber.position = v3;
	}

	/// <summary>
	/// subIndex is the last subtitle at or before the playhead, or -1 before the first. It moves
	/// one step at a time until it stops changing, which relies on the list being sorted; positions
	/// 0, 1000 and 5000 with the playhead at 3000 settle on 1.
	/// </summary>
	public virtual void OnGUI()
	{
		bool found;
		// A deletion can shrink the list below the cached index, so it is pulled back into range
		// first.
		if (subIndex >= subtitles.Count)
		{
			subIndex = subtitles.Count - 1;
		}
		for (; ; )
		{
			found = false;
			if (subIndex >= 0)
			{
				if (audioSource.timeSamples < subtitles[subIndex].position)
				{
					subIndex--;
					found = true;
				}
			}
			if (subIndex < subtitles.Count - 1)
			{
				if (audioSource.timeSamples >= subtitles[subIndex + 1].position)
				{
					subIndex++;
					found = true;
				}
			}
			if (!found)
			{
				break;
			}
		}
		if (subIndex != -1)
		{
			// Text typed into the field is written straight into that subtitle.
			subtitles[subIndex].text = GUI.TextField(new Rect(0f, Screen.height * 7f / 8f, Screen.width, Screen.height / 8f), subtitles[subIndex].text, subtitleStyle);
		}
	}
}
