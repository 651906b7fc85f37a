using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keyboard navigation of the blindGUI menus. The menus register their buttons (and slider bars)
/// in currentButtons; MoveUp and MoveDown move selectedButton through them, Steal or Return
/// presses the selected button, Escape presses backButton, and MoveLeft or MoveRight on a slider
/// bar nudge that slider's handle (nudgePower, nudgeTarget). It also counts the Konami code in any
/// scene. One instance in a scene runs it every frame.
/// </summary>
[System.Serializable]
public class MenuControllerControl : MonoBehaviour
{
	public static List<blindGUITexturedContainer> currentButtons = new List<blindGUITexturedContainer>();
	public static int selectedButton;
	public static blindGUIButton backButton;
	public static float nudgePower;
	public static blindGUIButton nudgeTarget;
	public static int konamiCodeIndex;

	public static void AddButton(blindGUITexturedContainer button)
	{
		if (currentButtons.IndexOf(button) == -1)
		{
			currentButtons.Add(button);
		}
	}

	public static void ResetButtons()
	{
		currentButtons = new List<blindGUITexturedContainer>();
		selectedButton = 0;
	}

	/// <summary>The selected button or slider bar, or null.</summary>
	public static blindGUITexturedContainer GetSelected()
	{
		if (selectedButton >= 0 && selectedButton < currentButtons.Count)
		{
			return currentButtons[selectedButton];
		}
		return null;
	}

	public virtual void OnLevelWasLoaded()
	{
		// The buttons of the scene before are gone.
		ResetButtons();
		backButton = null;
		nudgePower = 0;
		nudgeTarget = null;
	}

	public virtual void Update()
	{
		int i;

		nudgePower = 0;
		nudgeTarget = null;

		UpdateKonamiCode();

		// A key pressed to bind it to an action, or typed into a text field, is not a menu key.
		if (cInput.scanning || blindGUITextField.focused != null)
		{
			return;
		}

		// Drop buttons that have been destroyed.
		for (i = 0; i < currentButtons.Count; i++)
		{
			if (currentButtons[i] == null)
			{
				currentButtons.RemoveAt(i);
				if (selectedButton > i)
				{
					selectedButton--;
				}
				i--;
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (backButton != null)
			{
				backButton.Press();
			}
			return;
		}

		if (currentButtons.Count == 0)
		{
			return;
		}

		if (selectedButton >= currentButtons.Count)
		{
			selectedButton = currentButtons.Count - 1;
		}
		if (selectedButton < 0)
		{
			selectedButton = 0;
		}

		if (cInput.GetKeyDown("MoveUp"))
		{
			selectedButton--;
			if (selectedButton < 0)
			{
				selectedButton = currentButtons.Count - 1;
			}
		}
		else if (cInput.GetKeyDown("MoveDown"))
		{
			selectedButton++;
			if (selectedButton >= currentButtons.Count)
			{
				selectedButton = 0;
			}
		}

		blindGUITexturedContainer selected = currentButtons[selectedButton];
		blindGUIButton button = selected as blindGUIButton;

		if (button != null)
		{
			if (cInput.GetKeyDown("Steal") || Input.GetKeyDown(KeyCode.Return))
			{
				button.Press();
			}
		}
		else
		{
			// A slider bar: left and right move its handle.
			SliderControl slider = FindSlider(selected);

			if (slider != null)
			{
				if (cInput.GetKey("MoveLeft"))
				{
					nudgePower -= 1;
				}
				if (cInput.GetKey("MoveRight"))
				{
					nudgePower += 1;
				}
				if (nudgePower != 0)
				{
					nudgeTarget = slider.handle;
				}
			}
		}
	}

	/// <summary>The slider row whose bar this is: the SliderControl on the bar's object or above it.</summary>
	private SliderControl FindSlider(blindGUITexturedContainer bar)
	{
		Transform t = bar.transform;
		SliderControl slider;

		while (t != null)
		{
			slider = (SliderControl)t.GetComponent(typeof(SliderControl));
			if (slider != null && slider.barDisplay == bar)
			{
				return slider;
			}
			t = t.parent;
		}
		return null;
	}

	/// <summary>
	/// Up Up Down Down Left Right Left Right B A (arrow keys or the move keys). konamiCodeIndex is
	/// how many have been typed in a row (other keys are ignored); the last one flashes the screen
	/// and turns on cheat mode.
	/// </summary>
	private void UpdateKonamiCode()
	{
		bool up = Input.GetKeyDown(KeyCode.UpArrow) || cInput.GetKeyDown("MoveUp");
		bool down = Input.GetKeyDown(KeyCode.DownArrow) || cInput.GetKeyDown("MoveDown");
		bool left = Input.GetKeyDown(KeyCode.LeftArrow) || cInput.GetKeyDown("MoveLeft");
		bool right = Input.GetKeyDown(KeyCode.RightArrow) || cInput.GetKeyDown("MoveRight");
		bool b = Input.GetKeyDown(KeyCode.B);
		bool a = Input.GetKeyDown(KeyCode.A);
		bool next;

		if (!up && !down && !left && !right && !b && !a)
		{
			return;
		}

		switch (konamiCodeIndex)
		{
			case 0:
			case 1:
				next = up;
				break;
			case 2:
			case 3:
				next = down;
				break;
			case 4:
			case 6:
				next = left;
				break;
			case 5:
			case 7:
				next = right;
				break;
			case 8:
				next = b;
				break;
			default:
				next = a;
				break;
		}

		if (next)
		{
			konamiCodeIndex++;

			if (konamiCodeIndex == 10)
			{
				konamiCodeIndex = 0;
				TransitionControl.konamiAlpha = 1;
				PlayerControl.cheatMode = true;
			}
		}
		else if (up)
		{
			// Up after Up Up still leaves two Ups typed.
			if (konamiCodeIndex != 2)
			{
				konamiCodeIndex = 1;
			}
		}
		else
		{
			konamiCodeIndex = 0;
		}
	}
}
