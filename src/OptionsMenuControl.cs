using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The options window of the menu (the optionsMenu prefab). It builds its rows from the menu's
/// sub item prefabs: a slider row a value (the three volumes, the video preset, each video
/// option, the mouse sensitivity), a button row an action to bind to a key through cInput, and
/// a button that restarts the tutorial. Values apply as they change; they are saved when the
/// menu sets closeOptions, and the window then removes itself.
/// </summary>
[System.Serializable]
public class OptionsMenuControl : MonoBehaviour
{
	[HideInInspector]
	public blindGUILayer menuContainer;
	[HideInInspector]
	public bool closeOptions;

	// The actions ControllerControl binds.
	private static string[] actions = new string[]{"MoveUp", "MoveDown", "MoveLeft", "MoveRight", "Steal", "Crouch", "UseGadget", "DropGadget",
		"Next Gadget", "Previous Gadget", "CameraLeft", "CameraRight", "Pause", "Fullscreen"};
	private static string[] presetNames = new string[]{"Low", "Medium", "High", "Highest"};
	private static string[] videoNames = new string[]{"lighting", "shadows", "antialiasing", "ssao", "vsync", "anisotropic", "resolution"};
	private static string[] videoTitles = new string[]{"Lighting", "Shadows", "Antialiasing", "Ambient occlusion", "V-sync", "Texture filtering", "Resolution"};

	// Rows are 55 apart, y counted up from the bottom as in the menu's lists; the window shows
	// visibleRows of them and scrolls to keep the selected one in view.
	private static float topRow = 900;
	private static float rowSpacing = 55;
	private static int visibleRows = 14;

	private List<GameObject> rows;
	private List<blindGUITexturedContainer> rowSelectables;
	private List<CustomSlider> sliders;
	private List<blindGUIButton> bindButtons;
	private blindGUIButton tutorialButton;
	private bool tutorialRestarted;
	private int bindingAction = -1;
	private int scroll;

	private CustomSlider dragSlider;
	private float dragStart;
	private float dragOffsetStart;

	public virtual void Start()
	{
		int i;
		VideoOption option;

		rows = new List<GameObject>();
		rowSelectables = new List<blindGUITexturedContainer>();
		sliders = new List<CustomSlider>();
		bindButtons = new List<blindGUIButton>();

		AddTitle("AUDIO");
		AddSlider("music", "Music volume", 0, 100, true, Mathf.Round(AudioOptionsControl.musicVolume * 100));
		AddSlider("sounds", "Sound volume", 0, 100, true, Mathf.Round(AudioOptionsControl.soundsVolume * 100));
		AddSlider("voices", "Voice volume", 0, 100, true, Mathf.Round(AudioOptionsControl.voicesVolume * 100));

		// The video options exist once a VideoOptionsControl has woken.
		if (VideoOptionsControl.allVideoOptions != null)
		{
			AddTitle("VIDEO");
			AddSlider("preset", "Video preset", 0, 3, false, Mathf.Min(VideoOptionsControl.graphicsPreset, 3));
			for (i = 0; i < VideoOptionsControl.allVideoOptions.Count; i++)
			{
				option = VideoOptionsControl.allVideoOptions[i];
				AddSlider(option.name, videoTitles[System.Array.IndexOf(videoNames, option.name)], 0, option.values.Length - 1, false, option.currentValue);
			}
		}

		AddTitle("CONTROLS");
		AddSlider("mouse", "Mouse sensitivity", 10, 300, true, Mathf.Round((1 + ControllerControl.mouseSensitivity) * 100));
		for (i = 0; i < actions.Length; i++)
		{
			bindButtons.Add(AddButton());
		}
		tutorialButton = AddButton();

		MenuControllerControl.ResetButtons();
		for (i = 0; i < rowSelectables.Count; i++)
		{
			if (rowSelectables[i] != null)
			{
				MenuControllerControl.AddButton(rowSelectables[i]);
			}
		}

		for (i = 0; i < sliders.Count; i++)
		{
			ShowValue(sliders[i]);
		}
		UpdateLabels();
		Layout();
	}

	private GameObject AddRow(GameObject prefab)
	{
		GameObject row = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		row.transform.parent = transform;
		rows.Add(row);
		return row;
	}

	private void AddTitle(string title)
	{
		GameObject row = AddRow(blindMenuControl.myScript.titleSubItemPrefab);
		((blindGUIText)row.GetComponent(typeof(blindGUIText))).m_text = title;
		rowSelectables.Add(null);
	}

	private void AddSlider(string name, string title, float min, float max, bool percentage, float value)
	{
		SubMenuItem item = new SubMenuItem();
		item.type = "slider";
		item.gameObject = AddRow(blindMenuControl.myScript.sliderSubItemPrefab);

		CustomSlider slider = new CustomSlider();
		slider.mySubItem = item;
		slider.Setup();
		slider.name = name;
		slider.minValue = min;
		slider.maxValue = max;
		slider.percentage = percentage;
		slider.forceInteger = true;
		slider.titleDisplay.m_text = title + " - ";
		slider.handle.m_buttonClickDelegate = SliderClick;
		sliders.Add(slider);
		rowSelectables.Add(slider.barDisplay);

		SetSlider(slider, value);
	}

	private blindGUIButton AddButton()
	{
		GameObject row = AddRow(blindMenuControl.myScript.buttonSubItemPrefab);
		blindGUIButton button = (blindGUIButton)row.GetComponent(typeof(blindGUIButton));
		button.m_buttonClickDelegate = ButtonClick;
		rowSelectables.Add(button);
		return button;
	}

	/// <summary>Puts the slider at this value: its handle from -150 to 150 across the range.</summary>
	private void SetSlider(CustomSlider slider, float value)
	{
		slider.currentValue = value;
		if (slider.maxValue > slider.minValue)
		{
			slider.handle.m_offset.x = Mathf.Lerp(-150, 150, (value - slider.minValue) / (slider.maxValue - slider.minValue));
		}
		else
		{
			slider.handle.m_offset.x = -150;
		}
	}

	private void ShowValue(CustomSlider slider)
	{
		if (slider.name == "preset")
		{
			if (VideoOptionsControl.graphicsPreset > 3)
			{
				// No preset value: moving the handle anywhere applies one.
				slider.currentValue = -1;
				slider.valueDisplay.m_text = "Custom";
			}
			else
			{
				slider.valueDisplay.m_text = presetNames[(int)slider.currentValue];
			}
		}
		else if (slider.percentage)
		{
			slider.valueDisplay.m_text = slider.currentValue + "%";
		}
		else
		{
			slider.valueDisplay.m_text = VideoOptionsControl.GetDescriptiveValue(slider.name);
		}
	}

	public virtual void SliderClick(blindGUIButton sender)
	{
		for (int i = 0; i < sliders.Count; i++)
		{
			if (sliders[i].handle == sender)
			{
				dragSlider = sliders[i];
				dragStart = Input.mousePosition.x;
				dragOffsetStart = sender.m_offset.x;
			}
		}
	}

	public virtual void ButtonClick(blindGUIButton sender)
	{
		AudioSource click = blindMenuControl.myScript.buttonClickSound;
		click.pitch = 1.25f;
		click.PlayOneShot(click.clip, AudioOptionsControl.soundsVolume);

		int i = bindButtons.IndexOf(sender);

		if (i != -1)
		{
			if (!cInput.scanning)
			{
				cInput.ChangeKey(actions[i]);
				bindingAction = i;
			}
		}
		else if (sender == tutorialButton)
		{
			TutorialControl.RestartTutorial();
			tutorialRestarted = true;
		}
		UpdateLabels();
	}

	/// <summary>The handle has moved: take the value it shows now and apply it.</summary>
	private void SliderMoved(CustomSlider slider)
	{
		blindGUIButton handle = slider.handle;

		if (handle.m_offset.x < -150) { handle.m_offset.x = -150; }
		if (handle.m_offset.x > 150) { handle.m_offset.x = 150; }

		float value = Mathf.Round(Mathf.Lerp(slider.minValue, slider.maxValue, (handle.m_offset.x + 150) / 300));

		if (value == slider.currentValue)
		{
			return;
		}
		slider.currentValue = value;

		if (slider.name == "music")
		{
			AudioOptionsControl.musicVolume = value / 100;
		}
		else if (slider.name == "sounds")
		{
			AudioOptionsControl.soundsVolume = value / 100;
		}
		else if (slider.name == "voices")
		{
			AudioOptionsControl.voicesVolume = value / 100;
		}
		else if (slider.name == "mouse")
		{
			ControllerControl.mouseSensitivity = value / 100 - 1;
		}
		else if (slider.name == "preset")
		{
			VideoOptionsControl.graphicsPreset = (int)value;
			VideoOptionsControl.ApplyPreset();
			VideoOptionsControl.ApplyVideoSettings(false);

			// The preset has set the options: show them.
			for (int i = 0; i < sliders.Count; i++)
			{
				if (VideoOptionsControl.GetIndex(sliders[i].name) != -1)
				{
					SetSlider(sliders[i], VideoOptionsControl.GetIndex(sliders[i].name));
					ShowValue(sliders[i]);
				}
			}
		}
		else
		{
			// One video option: the options no longer follow a preset.
			VideoOptionsControl.SetOption(slider.name, (int)value);
			VideoOptionsControl.graphicsPreset = 4;
			VideoOptionsControl.ApplyVideoSettings(false);

			for (int i = 0; i < sliders.Count; i++)
			{
				if (sliders[i].name == "preset")
				{
					ShowValue(sliders[i]);
				}
			}
		}

		ShowValue(slider);

		AudioSource tick = blindMenuControl.myScript.sliderTickSound;
		if (!tick.isPlaying)
		{
			tick.Play();
		}
	}

	private void UpdateLabels()
	{
		if (!cInput.scanning)
		{
			bindingAction = -1;
		}

		for (int i = 0; i < bindButtons.Count; i++)
		{
			blindGUIText label = (blindGUIText)bindButtons[i].GetComponentInChildren(typeof(blindGUIText));

			if (i == bindingAction)
			{
				label.m_text = actions[i] + ": press a key (Escape cancels)";
			}
			else
			{
				label.m_text = actions[i] + ": " + cInput.GetText(actions[i], 1);
			}
		}

		if (tutorialRestarted)
		{
			((blindGUIText)tutorialButton.GetComponentInChildren(typeof(blindGUIText))).m_text = "Tutorial restarted";
		}
		else
		{
			((blindGUIText)tutorialButton.GetComponentInChildren(typeof(blindGUIText))).m_text = "Restart tutorial";
		}
	}

	/// <summary>Places the rows, scrolled so that the selected one is shown; the others are moved off the screen.</summary>
	private void Layout()
	{
		int i;
		int selected = -1;
		blindGUIParentElement element;
		bool shown;

		if (MenuControllerControl.GetSelected() != null)
		{
			selected = rowSelectables.IndexOf(MenuControllerControl.GetSelected());
		}
		if (selected != -1)
		{
			if (selected < scroll)
			{
				scroll = selected;
			}
			if (selected >= scroll + visibleRows)
			{
				scroll = selected - visibleRows + 1;
			}
		}
		// A section title right above the first row shown is shown too, while the selected row
		// stays in view.
		if (scroll > 0 && rowSelectables[scroll - 1] == null && selected < scroll - 1 + visibleRows)
		{
			scroll--;
		}

		for (i = 0; i < rows.Count; i++)
		{
			element = (blindGUIParentElement)rows[i].GetComponent(typeof(blindGUIParentElement));
			shown = i >= scroll && i < scroll + visibleRows;

			if (shown)
			{
				element.m_offset.y = topRow - (i - scroll) * rowSpacing;
			}
			else
			{
				element.m_offset.y = -1200;
			}

			foreach (Component button in rows[i].GetComponentsInChildren(typeof(blindGUIButton)))
			{
				((blindGUIButton)button).m_enabled = shown;
			}
		}

		menuContainer.UpdateLayout();
	}

	public virtual void Update()
	{
		int i;

		if (closeOptions)
		{
			SaveOptions();
			Destroy(gameObject);
			return;
		}

		// Keyboard nudges of a slider's handle (120 units a second), and mouse drags.
		for (i = 0; i < sliders.Count; i++)
		{
			if (MenuControllerControl.nudgeTarget == sliders[i].handle && MenuControllerControl.nudgePower != 0)
			{
				sliders[i].handle.m_offset.x = sliders[i].handle.m_offset.x + MenuControllerControl.nudgePower * 120 * Time.deltaTime;
				SliderMoved(sliders[i]);
			}
		}

		if (dragSlider != null)
		{
			dragSlider.handle.m_offset.x = dragOffsetStart + (Input.mousePosition.x - dragStart) * (1920f / Screen.width) * 1.3f;
			SliderMoved(dragSlider);

			if (Input.GetMouseButtonUp(0))
			{
				dragSlider = null;
			}
		}

		UpdateLabels();
		Layout();
	}

	private void SaveOptions()
	{
		JSONPlayerPrefs.SetFloat("Mouse Sensitivity", ControllerControl.mouseSensitivity);
		AudioOptionsControl.SaveAudioOptions();
		if (VideoOptionsControl.allVideoOptions != null)
		{
			VideoOptionsControl.SaveVideoSettings();
		}
	}
}
