/*
 * Runs a short-lived block effect whose timer counts down from 1 at timerSpeed per second. While
 * the game is unpaused, child renderers flicker out as the timer falls, child transforms jitter,
 * and the first child can slide toward targetOffset. The object destroys itself once the timer
 * drops below zero.
 */
using System;
using UnityEngine;

[Serializable]
public class TeleportBlockControl : MonoBehaviour
{
    public float timerSpeed;
    public float jitter;
    public Vector3 targetOffset;
    public AnimationCurve movingBlockCurve;
    private Vector3 startPosition;
    private float timer;
    private Renderer[] renderers;
    private Transform[] transforms;
    public TeleportBlockControl() 
    {
        this.targetOffset = Vector3.zero;
        this.timer = 1;
    }
    public virtual void Start() 
    {
        this.renderers = this.GetComponentsInChildren<Renderer>();
        this.transforms = this.GetComponentsInChildren<Transform>();
        this.startPosition = Vector3.zero;
    }
    public virtual void Update() 
    {
        float progress;
        this.timer -= this.timerSpeed * Time.deltaTime;
        if (Time.timeScale != 0)
        {
            var index = 0;
            for (; index < this.renderers.Length; index++)
            {
                // With a nonzero targetOffset, the first renderer stays on until the timer drops
                // to one third. Every other renderer shows with probability timer², because the
                // square root of a uniform value is below t with chance t². At timer 0.5, that is
                // 25% of frames.
                if (index == 0 && this.targetOffset != Vector3.zero) if (this.timer > 0.33333334f) this.renderers[index].enabled = true; else this.renderers[index].enabled = false; else if (Mathf.Pow(UnityEngine.Random.value, 0.5f) < this.timer) this.renderers[index].enabled = true; else this.renderers[index].enabled = false;
            }
            // Starts at 1 to skip this object's own transform, which GetComponentsInChildren
            // returns first.
            var transformIndex = 1;
            for (; transformIndex < this.transforms.Length; transformIndex++)
            {
                if (transformIndex == 1 && this.targetOffset != Vector3.zero)
                {
                    // At timer 1, progress is 1−(1.5−0.5)=0; at timer 1/3 it reaches 1. The slide
                    // therefore runs over the first two thirds of the countdown, shaped by the
                    // curve.
                    progress = 1f - Mathf.Max(0f, this.timer * 1.5f - 0.5f);
                    progress = this.movingBlockCurve.Evaluate(progress);
                    this.transforms[transformIndex].position = this.transform.position + this.targetOffset * progress;
                }
                else this.transforms[transformIndex].position = this.transforms[transformIndex].position + UnityEngine.Random.insideUnitSphere * this.jitter * Time.deltaTime;
            }
            if (this.timer < 0) UnityEngine.Object.Destroy(this.gameObject);
        }
    }
    public virtual void Main()
    {
    }
}
