/*
 * Draws a jittered line from transform1 toward transform2, or toward a stored offset. The line
 * fades out as its energy drains and destroys its object once the energy drops below zero. Each
 * frame with time running rebuilds every vertex with new jitter. Nothing updates while timeScale
 * is 0.
 */
using UnityEngine;

[System.Serializable]
public class LineConnectorControl : MonoBehaviour {
    public LineConnectorControl() {
    }
    public LineRenderer myRenderer;
    public int numberOfPoints;
    public float startingEnergy;
    public float jitter;
    public Vector3 targetOffset;
    public Transform transform1;
    public Transform transform2;
    private bool started;
    private float energy;
    public virtual void Start() {
        started = false;
        energy = startingEnergy;
        myRenderer.SetVertexCount(numberOfPoints);
    }
    public virtual void Update() {
        int i;
        float falloff;
        float fade;
        if (!(Time.timeScale == 0)) {
            started = true;
            if (((transform1 != null) && (transform2 != null))) {
                transform.position = transform1.position;
                targetOffset = transform2.position - transform.position;
                // Pins the line's end at world height 1, whatever the height of transform2.
                targetOffset.y = (1 - transform.position.y);
            }
            else {
                if ((transform1 != null)) {
                    // With only transform1, subtracting the start's movement from the offset keeps
                    // the far end fixed in the world.
                    targetOffset -= (transform1.position - transform.position);
                    transform.position = transform1.position;
                }
            }
            if (!(PlayerControl.freebieTeleport)) {
                // Energy drains at 1.5 per second, and a freebie teleport holds it steady.
                energy -= (Time.deltaTime * 1.5f);
            }
            i = 0;
            for (; i < numberOfPoints; i++) {
                Vector3 point = Vector3.Lerp(Vector3.zero, targetOffset, ((i + 0f) / (numberOfPoints - 1)));
                // The jitter tapers to 0 at both ends. With 5 points, i = 0 gives 0, i = 1 gives
                // 0.5 and i = 2 gives 1. numberOfPoints must be at least 2, because this divides
                // by numberOfPoints - 1.
                falloff = (1 - (Mathf.Abs(i - ((numberOfPoints - 1) / 2f)) / ((numberOfPoints - 1) / 2f)));
                myRenderer.SetPosition(i, (point + (UnityEngine.Random.insideUnitSphere * jitter * falloff)));
            }
            fade = (energy / 0.75f);
            if (fade > 1) {
                fade = 1;
            }
            if (fade < 0) {
                fade = 0;
            }
            // At energy 0.375, the fade is 0.5 before and after smoothstep, giving start width
            // 0.05 and visibility on about half the frames.
            fade = ((3 * fade * fade) - (2 * fade * fade * fade));
            myRenderer.SetWidth(0.1f * fade, 0.02f * fade);
            if (!(UnityEngine.Random.value >= fade)) {
                myRenderer.enabled = true;
            }
            else {
                myRenderer.enabled = false;
            }
            if (energy < 0) {
                UnityEngine.Object.Destroy(gameObject);
            }
        }
    }
}
