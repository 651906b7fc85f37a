using UnityEngine;

/// <summary>
/// The elevator on the start tile (startPrefab). A level opens with the platform raised: the hero,
/// still hidden, rolls about to scout while the level status is "elevator arrive". Once the hero has
/// spawned onto the platform, it comes down to the floor (platformPosition 0) and the level turns
/// "playing" (with the elevator's ding). At victory (with the level-complete sound) it rises
/// again, carrying the hero (PlayerControl rides platformPosition).
/// It also shows the elevator tutorials: how to look around while scouting, and that the hero can
/// come back here to finish once the floor is done.
/// </summary>
[System.Serializable]
public class ElevatorControl : MonoBehaviour {
	public Transform platform;
	public float startHeight = 3;
	public float platformSpeed = 2;
	
	[System.NonSerialized]
	public static float platformPosition;
	
	private bool rising;
	
	public virtual void Awake() {
		platformPosition = startHeight;
	}
	
	public virtual void Start() {
		if (GodControl.levelStatus == "elevator arrive")
			TutorialControl.ShowTutorial("elevator start", transform);
	}
	
	public virtual void Update() {
		if (GodControl.levelStatus == "elevator arrive") {
			if (PlayerControl.spawned) {
				TutorialControl.CloseTutorial("elevator start");
				platformPosition -= platformSpeed*Time.deltaTime;
				if (platformPosition <= 0) {
					// Exactly 0: the hero, the eating code and the level clock wait for it.
					platformPosition = 0;
					GodControl.levelStatus = "playing";
					if (GodControl.myScript.elevatorDingSound != null)
						GodControl.myScript.elevatorDingSound.Play();
				}
			}
		} else if (GodControl.levelStatus == "victory") {
			if (!rising) {
				rising = true;
				TutorialControl.CloseTutorial("elevator ready");
				if (GodControl.myScript.levelCompleteSound != null)
					GodControl.myScript.levelCompleteSound.Play();
			}
			platformPosition += platformSpeed*Time.deltaTime;
		} else if (GodControl.levelStatus == "playing") {
			if (LevelComplete())
				TutorialControl.ShowTutorial("elevator ready", transform);
		}
		if (platform != null)
			platform.localPosition = new Vector3(platform.localPosition.x, platformPosition, platform.localPosition.z);
	}
	
	/// <summary>
	/// The same rule as the hero's done lights: no mandatory item left lying about, the objective met
	/// (or none, outside mashy-smashy operations) and the food goal reached; on the boss floor, the
	/// boss beaten. The final floor is not left by the elevator.
	/// </summary>
	private bool LevelComplete() {
		if (GodControl.endingLevel == 3)
			return false;
		if (GodControl.endingLevel == 2)
			return BossControl.currentStage == 5;
		bool mashySmashy = LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.mashySmashyMode;
		float goal = GodControl.myScript.burglaryGoal;
		return PlayerControl.droppedMandatories == 0
			&& (GodControl.objectiveComplete || (GodControl.objective == "none" && !mashySmashy))
			&& (GodControl.stolenObstacles >= GodControl.totalObstacles*goal || goal == 0 || GodControl.totalObstacles == 0);
	}
}
