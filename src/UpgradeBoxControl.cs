/*
 * Unlocks an upgrade box once the level goal is met. It waits until the objective is complete or
 * "none" and enough obstacles have been stolen. It then flickers between the locked and normal
 * looks, settles on normal, shows the unlock tutorial and removes this component.
 */
using System;
using UnityEngine;

[Serializable]
public class UpgradeBoxControl : MonoBehaviour
{
    public Material lockedMaterial;
    public Material normalMaterial;
    public Renderer myRenderer;
    public Light myLight;
    public Color lockedLightColor;
    public Color normalLightColor;
    private float flickerTimer;
    private GodControl godScript;
    private bool flickering;
    public UpgradeBoxControl() 
    {
    }
    public virtual void Start() => this.godScript = (GodControl) GameObject.FindWithTag("God").GetComponent(typeof(GodControl));
    public virtual void Update() 
    {
        if (!this.flickering)
        {
            // Both conditions must hold. For example, with 20 total obstacles and a burglaryGoal
            // of 0.5, ten obstacles must be stolen.
            if (GodControl.objectiveComplete || GodControl.objective == "none") if (GodControl.stolenObstacles >= GodControl.totalObstacles * this.godScript.burglaryGoal)
            {
                TutorialControl.CloseTutorial("upgrade start");
                this.flickering = true;
            }
        }
        else
        {
            // flickerTimer rises by 1 every 2.5 seconds. Each frame the normal look appears with
            // probability equal to the timer, so the box drifts from mostly locked to mostly
            // normal.
            this.flickerTimer += Time.deltaTime / 2.5f;
            if (UnityEngine.Random.value < this.flickerTimer)
            {
                this.myRenderer.material = this.normalMaterial;
                this.myLight.color = this.normalLightColor;
            }
            else
            {
                this.myRenderer.material = this.lockedMaterial;
                this.myLight.color = this.lockedLightColor;
            }
            if (this.flickerTimer > 1)
            {
                this.myRenderer.material = this.normalMaterial;
                this.myLight.color = this.normalLightColor;
                TutorialControl.ShowTutorial("upgrade unlock", this.transform);
                // Removing only this component leaves the box in its normal look and stops any
                // further checks.
                UnityEngine.Object.Destroy(this);
            }
        }
    }
    public virtual void Main()
    {
    }
}
