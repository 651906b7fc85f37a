/*
 * Flies the camera from a start pose to an end pose for each array index in turn, with each move
 * lasting a random 5 to 10 seconds and a full-screen fade in and out around it. After the last
 * index it wraps to the first and tells TrophyControl to change plaque. Any key, click or the
 * Steal input sets TransitionControl's action to "menu".
 */
using System;
using UnityEngine;

[Serializable]
public class TrophyCameraControl : MonoBehaviour
{
    public Vector3[] startPositions;
    public Vector3[] startRotations;
    public Vector3[] endPositions;
    public Vector3[] endRotations;
    public GUIStyle transitionStyle;
    public TrophyControl trophyScript;
    private int cAnimation;
    private float animTime;
    private float animTimer;
    private float transitionAlpha;

    public virtual void Start()
    {
        // Starting at -0.15 holds the start pose while the screen fades in; every pose array needs
        // at least startPositions.Length entries.
        this.animTimer = -0.15f;
        this.animTime = UnityEngine.Random.Range(5f, 10f);
        this.cAnimation = UnityEngine.Random.Range(0, this.startPositions.Length);
        this.transform.position = this.startPositions[this.cAnimation];
        this.transform.rotation = Quaternion.Euler(this.startRotations[this.cAnimation]);
    }

    public virtual void Update()
    {
        // With animTime 8, the move takes 8 seconds and each 0.15 fade takes about 1.2 seconds.
        this.animTimer += Time.deltaTime / this.animTime;
        if (!(this.animTimer <= 1.15f))
        {
            this.animTimer = -0.15f;
            this.animTime = UnityEngine.Random.Range(5f, 10f);
            this.cAnimation++;
            if (this.cAnimation >= this.startPositions.Length)
            {
                this.cAnimation = 0;
                this.trophyScript.ChangePlaque();
            }
        }
        else
        {
            float a = this.animTimer;
            if (!(a <= 1f)) a = 1f;
            if (!(a >= 0)) a = 0;
            // Smoothstep easing makes the move start and stop gently; for example, a = 0.25 gives
            // 0.15625.
            a = 3f * a * a - 2f * a * a * a;
            this.transform.position = Vector3.Lerp(this.startPositions[this.cAnimation], this.endPositions[this.cAnimation], a);
            this.transform.rotation = Quaternion.Slerp(Quaternion.Euler(this.startRotations[this.cAnimation]), Quaternion.Euler(this.endRotations[this.cAnimation]), a);
        }
        // Fade alpha is 1 at -0.15 and at 1.15 and 0 during the move; a timer of -0.075 gives 0.5
        // before easing.
        if (!(this.animTimer >= 0)) this.transitionAlpha = this.animTimer / -0.15f;
        else if (!(this.animTimer <= 1f)) this.transitionAlpha = (this.animTimer - 1f) / 0.15f;
        else this.transitionAlpha = 0;
        this.transitionAlpha = 3f * this.transitionAlpha * this.transitionAlpha - 2f * this.transitionAlpha * this.transitionAlpha * this.transitionAlpha;
        if (Input.anyKeyDown || Input.GetKeyDown(KeyCode.Mouse0) || cInput.GetKeyDown("Steal")) TransitionControl.transitionAction = "menu";
    }

    public virtual void OnGUI()
    {
        if (!(this.transitionAlpha <= 0))
        {
            if (!(this.transitionAlpha <= 1f)) this.transitionAlpha = 1f;
            Color color = GUI.color;
            color.a = this.transitionAlpha;
            GUI.color = color;
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, this.transitionStyle);
            color = GUI.color;
            color.a = 1f;
            GUI.color = color;
        }
    }
}
