/*
 * On start, sets up cInput: it sets the analogue deadzone, blocks the number-row keys, maps named
 * actions to default keys and pairs some of them into Horizontal, Vertical and Camera axes. It
 * then loads the saved mouse sensitivity into a static field shared by every instance.
 */
using UnityEngine;

[System.Serializable]
public class ControllerControl : MonoBehaviour {
	[System.NonSerialized]
	public static float mouseSensitivity;
	
	public virtual void  Start (){
		cInput.deadzone = 0.19f;
		
		cInput.ForbidKey(KeyCode.Alpha0);
		cInput.ForbidKey(KeyCode.Alpha1);
		cInput.ForbidKey(KeyCode.Alpha2);
		cInput.ForbidKey(KeyCode.Alpha3);
		cInput.ForbidKey(KeyCode.Alpha4);
		cInput.ForbidKey(KeyCode.Alpha5);
		cInput.ForbidKey(KeyCode.Alpha6);
		cInput.ForbidKey(KeyCode.Alpha7);
		cInput.ForbidKey(KeyCode.Alpha8);
		cInput.ForbidKey(KeyCode.Alpha9);
		
		//MOVEMENT
		cInput.SetKey("MoveLeft", "A");
		cInput.SetKey("MoveRight", "D");
		// SetAxis takes the negative key before the positive one, so MoveLeft drives Horizontal
		// negative, and MoveDown does the same for Vertical.
		cInput.SetAxis("Horizontal", "MoveLeft", "MoveRight", 5);
		
		cInput.SetKey("MoveUp", "W");
		cInput.SetKey("MoveDown", "S");
		cInput.SetAxis("Vertical", "MoveDown", "MoveUp", 5);
		
		cInput.SetKey("Steal", "Space");
		cInput.SetKey("Crouch", "LeftShift");
		
		cInput.SetKey("UseGadget", "Mouse0");
		cInput.SetKey("DropGadget", "F");
		
		cInput.SetKey("CameraLeft", "Z");
		cInput.SetKey("CameraRight", "C");
		cInput.SetAxis("Camera", "CameraLeft", "CameraRight");
		
		cInput.SetKey("Next Gadget", "E");
		cInput.SetKey("Previous Gadget", "Q");
		
		cInput.SetKey("Pause", "P");
		cInput.SetKey("Fullscreen", "M");
		
		// With no saved value, sensitivity is reset to 0 rather than keeping any earlier static
		// value.
		if(JSONPlayerPrefs.HasKey("Mouse Sensitivity")){
			mouseSensitivity = JSONPlayerPrefs.GetFloat("Mouse Sensitivity");
		}else{
			mouseSensitivity = 0;
		}
	}
}
