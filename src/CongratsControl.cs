using UnityEngine;

[System.Serializable]
public class CongratsControl : MonoBehaviour {
     public void Start () {
	}
	
	// Update is called once per frame
     public void Update () {
		// Go back to menu at any key
		if(Input.anyKeyDown && TransitionControl.transitionAlpha <= 0) TransitionControl.transitionAction = "menu";
	}
}
