using UnityEngine;

/// <summary>
/// The "intermission" scene between the buildings of a campaign or an operation, behind the
/// building caption TransitionControl draws. A campaign is saved here (the keys Continue reads);
/// Steal, or the end of a short wait, goes on to the next building, and Steal also sets hurryUp,
/// which makes TransitionControl fade out twice as fast.
/// </summary>
[System.Serializable]
public class IntermissionControl : MonoBehaviour
{
	public static bool hurryUp;

	public float waitTime = 4;

	private float timer;

	public virtual void Awake()
	{
		hurryUp = false;
		timer = 0;
	}

	public virtual void Start()
	{
		if (LevelControl.gameType == "campaign")
		{
			// A save from an earlier building may hold more gadgets than this one writes.
			LevelControl.DeleteSaveData();
			LevelControl.SaveCampaign();
		}
	}

	public virtual void Update()
	{
		timer += Time.deltaTime;

		if (TransitionControl.transitionAction == string.Empty)
		{
			if (cInput.GetKeyDown("Steal"))
			{
				hurryUp = true;
				GoOn();
			}
			else if (timer > waitTime)
			{
				GoOn();
			}
		}
	}

	private void GoOn()
	{
		TransitionControl.loadingText = "loading";
		TransitionControl.transitionAction = "game";
	}
}
