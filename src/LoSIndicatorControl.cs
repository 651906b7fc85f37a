/*
 * Destroys its own object once more than 1/60 s of real time has passed since Start, so it lasts
 * about one frame at 60 fps and ignores timeScale.
 */
using UnityEngine;

[System.Serializable]
public class LoSIndicatorControl : MonoBehaviour {
    public LoSIndicatorControl() {
    }
    public Material losIndicatorMaterial;
    public float scrollSpeed;
    private float counter;
    public virtual void Start() {
        counter = Time.realtimeSinceStartup;
    }
    public virtual void Update() {
        if ((Time.realtimeSinceStartup > (counter + 0.016666668f))) {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
