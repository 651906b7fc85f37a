using UnityEngine;

/// <summary>
/// The popup under a challenge or operation row of the menu. Its child button is the play button
/// (the menu wires it when the row is unlocked); infoDisplay shows the row's title and best time
/// or high score. It sits at myPosition and removes itself once deleteMe is set.
/// </summary>
[System.Serializable]
public class ChallengePopupControl : MonoBehaviour
{
	public blindGUIText infoDisplay;

	[HideInInspector]
	public int challengeIndex = -1;
	[HideInInspector]
	public int myOperationIndex;
	[HideInInspector]
	public float myPosition;
	[HideInInspector]
	public bool deleteMe;

	public virtual void Awake()
	{
		// The menu picks the operation before it opens an operation popup, and never gives the
		// popup its index; a challenge popup is given challengeIndex after this.
		myOperationIndex = ChallengeControl.selectedOperationIndex;
	}

	public virtual void Update()
	{
		// Back to the main menu takes the popup away with the list it belongs to.
		if (deleteMe || (blindMenuControl.menuState != "challenges" && blindMenuControl.menuState != "operations"))
		{
			Destroy(gameObject);
			return;
		}

		blindGUIParentElement root = (blindGUIParentElement)GetComponent(typeof(blindGUIParentElement));

		if (root != null)
		{
			root.m_offset.y = myPosition;
		}

		if (infoDisplay != null)
		{
			if (challengeIndex != -1)
			{
				Challenge challenge = ChallengeControl.selectedChallenge;

				if (challengeIndex >= UnlockControl.GetUnlockedChallenges())
				{
					infoDisplay.m_text = "Locked";
				}
				else if (challenge.fastestTime == 999999)
				{
					infoDisplay.m_text = challenge.title + "\nNot completed";
				}
				else
				{
					infoDisplay.m_text = challenge.title + "\nBest time: " + (Mathf.Round(challenge.fastestTime * 100) / 100f) + " s";
				}
			}
			else
			{
				Operation operation = ChallengeControl.allOperations[myOperationIndex];

				if (!UnlockControl.IsOperationUnlocked(myOperationIndex))
				{
					infoDisplay.m_text = "Locked";
				}
				else if (operation.highScore == -1)
				{
					infoDisplay.m_text = operation.title + "\n" + operation.levels.Count + " floors\nNot completed";
				}
				else
				{
					infoDisplay.m_text = operation.title + "\n" + operation.levels.Count + " floors\nHigh score: " + (Mathf.Round(operation.highScore * 100) / 100f);
				}
			}
		}
	}
}
