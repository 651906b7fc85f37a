using UnityEngine;

/// <summary>
/// The "little bird" scene, shown once on a profile's first run (@event "start"): any key goes
/// on to the menu.
/// </summary>
[System.Serializable]
public class LittleBirdControl : MonoBehaviour
{
	public static string @event;

	public virtual void Update()
	{
		if (Input.anyKeyDown && TransitionControl.transitionAction == string.Empty)
		{
			TransitionControl.transitionAction = "menu";
		}
	}
}
