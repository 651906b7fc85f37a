using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The custom level's enemy or item picker (enemyPickerPrefab, itemPickerPrefab). It builds its
/// rows from the menu's button sub item: one button a letter that adds that letter to
/// blindMenuControl.customEnemyValue (or customItemValue), one that removes the last letter and
/// one that closes the picker, which clears blindMenuControl.pickerOpen. The letters are the ones
/// LevelData reads.
/// </summary>
[System.Serializable]
public class PickerControl : MonoBehaviour
{
	public bool itemPicker;

	private static string[] enemyLetters = new string[]{"s", "l", "f", "w", "o", "b"};
	private static string[] enemyNames = new string[]{"Guard", "Laser", "Floor trap", "Sliding wall", "Spotlight", "Thief"};
	private static string[] itemLetters = new string[]{"i", "I", "s", "S", "b", "B", "t", "T", "d", "D", "x", "f", "F", "q", "Q", "a", "r"};
	private static string[] itemNames = new string[]{"Invisible", "Invisible+", "Sprint", "Sprint+", "Blocks", "Blocks+", "Teleport", "Teleport+", "Dig", "Dig+",
		"Stun", "Freebie", "Freebie+", "Quickcharge", "Quickcharge+", "Armor", "Random"};

	private blindGUIText valueText;
	private List<blindGUIButton> letterButtons;
	private blindGUIButton removeButton;
	private blindGUIButton doneButton;
	private blindGUIButton oldBackButton;

	public virtual void Start()
	{
		blindMenuControl menu = blindMenuControl.myScript;
		string[] letters = itemPicker ? itemLetters : enemyLetters;
		string[] names = itemPicker ? itemNames : enemyNames;
		int i;
		// Two columns of rows, y counted up from the bottom as in the menu's lists.
		int rows = (letters.Length + 3) / 2;
		float top = 150 + rows * 50;

		valueText = (blindGUIText)MakeRow(menu.textSubItemPrefab, -250, top + 60).GetComponent(typeof(blindGUIText));

		MenuControllerControl.ResetButtons();
		letterButtons = new List<blindGUIButton>();

		for (i = 0; i < letters.Length; i++)
		{
			letterButtons.Add(MakeButton(names[i], -250 + (i % 2) * 500, top - (i / 2) * 50));
		}
		removeButton = MakeButton("Remove last", -250, top - rows * 50 + 50);
		doneButton = MakeButton("Done", 250, top - rows * 50 + 50);

		oldBackButton = MenuControllerControl.backButton;
		MenuControllerControl.backButton = doneButton;

		menu.menuContainer.UpdateLayout();
	}

	private GameObject MakeRow(GameObject prefab, float x, float y)
	{
		GameObject row = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		row.transform.parent = transform;
		blindGUIParentElement element = (blindGUIParentElement)row.GetComponent(typeof(blindGUIParentElement));
		element.m_offset.x = x;
		element.m_offset.y = y;
		return row;
	}

	private blindGUIButton MakeButton(string label, float x, float y)
	{
		GameObject row = MakeRow(blindMenuControl.myScript.buttonSubItemPrefab, x, y);
		blindGUIButton button = (blindGUIButton)row.GetComponent(typeof(blindGUIButton));
		((blindGUIText)row.GetComponentInChildren(typeof(blindGUIText))).m_text = label;
		button.m_buttonClickDelegate = PickerButtonClick;
		MenuControllerControl.AddButton(button);
		return button;
	}

	public virtual void PickerButtonClick(blindGUIButton sender)
	{
		string value = itemPicker ? blindMenuControl.customItemValue : blindMenuControl.customEnemyValue;
		string[] letters = itemPicker ? itemLetters : enemyLetters;
		int i = letterButtons.IndexOf(sender);

		AudioSource click = blindMenuControl.myScript.buttonClickSound;
		click.pitch = 1.25f;
		click.PlayOneShot(click.clip, AudioOptionsControl.soundsVolume);

		if (i != -1)
		{
			value += letters[i];
		}
		else if (sender == removeButton)
		{
			if (value.Length > 0)
			{
				value = value.Substring(0, value.Length - 1);
			}
		}
		else if (sender == doneButton)
		{
			Close();
			return;
		}

		if (itemPicker)
		{
			blindMenuControl.customItemValue = value;
		}
		else
		{
			blindMenuControl.customEnemyValue = value;
		}
	}

	public virtual void Update()
	{
		if (itemPicker)
		{
			valueText.m_text = "Items: " + blindMenuControl.customItemValue;
		}
		else
		{
			valueText.m_text = "Enemies: " + blindMenuControl.customEnemyValue;
		}
	}

	/// <summary>
	/// Back to the custom level menu, which then builds its rows again and adds them to the
	/// navigation after the two picker buttons and Back; the button that opened this is selected.
	/// </summary>
	private void Close()
	{
		blindMenuControl menu = blindMenuControl.myScript;

		MenuControllerControl.ResetButtons();
		MenuControllerControl.AddButton(menu.enemySelectButton);
		MenuControllerControl.AddButton(menu.itemSelectButton);
		MenuControllerControl.AddButton(oldBackButton);
		MenuControllerControl.selectedButton = itemPicker ? 1 : 0;
		MenuControllerControl.backButton = oldBackButton;

		blindMenuControl.pickerOpen = false;
		blindMenuControl.cPicker = null;
		Destroy(gameObject);
	}
}
