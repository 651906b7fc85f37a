using UnityEngine;

/// <summary>
/// One pie timer on the HUD (made by InterfaceControl.AddTimer): how long invisibility or a sprint
/// has left, or how long a stunned guard stays down. Each frame it reads its source, sets fill (the
/// part left, 1 to 0) and timeLeft, and fades its container with it. When the effect is over it
/// removes itself.
/// </summary>
[System.Serializable]
public class PieTimerControl : MonoBehaviour {
	[HideInInspector]
	public Timer myTimer;
	[HideInInspector]
	public float fill;
	[HideInInspector]
	public float timeLeft;
	
	public virtual void Update() {
		bool finished = false;
		float total = 1;
		if (myTimer.type == "invisible") {
			timeLeft = PlayerControl.invisibilityTimer;
			if (GodControl.heroScript != null)
				total = GodControl.heroScript.invisibleTime;
			finished = PlayerControl.invisibility != 2;
		} else if (myTimer.type == "sprint") {
			timeLeft = PlayerControl.sprintTimer;
			if (GodControl.heroScript != null)
				total = GodControl.heroScript.sprintTime;
			finished = PlayerControl.sprint == 0;
		} else {
			// A stunned guard: GodControl stuns for 10 seconds.
			if (myTimer.myTargetScript == null || myTimer.myTarget == null)
				finished = true;
			else {
				timeLeft = myTimer.myTargetScript.stunTimer;
				total = 10;
				finished = timeLeft <= 0;
			}
		}
		if (finished) {
			InterfaceControl.RemoveTimer(myTimer);
			Destroy(gameObject);
			return;
		}
		fill = total > 0 ? Mathf.Clamp01(timeLeft/total) : 0;
		if (myTimer.myContainer != null)
			myTimer.myContainer.m_alpha = 0.25f + 0.75f*fill;
	}
}
