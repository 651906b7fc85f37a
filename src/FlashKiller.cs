/*
 * Optionally hides the renderer for the first frame, then shows it every frame after that, and
 * destroys the object once timer has counted down to zero.
 */
using UnityEngine;

[System.Serializable]
public class FlashKiller : MonoBehaviour {
	public int timer;
	public bool hideFirstFrame;
	
	bool stalled;
	
	public virtual void  Awake (){
		if(hideFirstFrame){
			renderer.enabled = false;
		}
	}
	
	public virtual void  Update (){
		if(hideFirstFrame){
			hideFirstFrame = false;
		}else{
			renderer.enabled = true;
		}
	}
	
	public virtual void  LateUpdate (){
		if(timer == 0){
			// The stall delays destruction by one LateUpdate after timer reaches 0.
			if(!stalled){
				stalled = true;
			}else if(gameObject != null){
				Destroy(gameObject);
			}
		}else{
			timer --;
		}
	}
}
