/*
 * Makes the lens flare on this object flicker by picking a random brightness from 1 to 2 on each
 * unpaused frame.
 */
using UnityEngine;

[System.Serializable]
public class LaserFlareControl : MonoBehaviour {
    public LaserFlareControl() {
    }
    private LensFlare myFlare;
    public virtual void Start() {
        myFlare = ((LensFlare)(gameObject.GetComponent(typeof(LensFlare))));
    }
    public virtual void Update() {
        if (!(GodControl.paused)) {
            myFlare.brightness = UnityEngine.Random.Range(1f, 2f);
        }
    }
}
