/*
 * Fades a building edge's combined meshes in and out as the camera moves. Each frame it turns the
 * camera's position relative to myPosition and myNormal into a visibility value, then clamps and
 * smooths it. At full visibility the renderers switch to solidMaterial; below that they use the
 * fade copy with _Alpha set, and they are hidden at zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BuildingEdgeControl : MonoBehaviour
{
    public List<Renderer> renderers;
    public Material solidMaterial;
    public Material fadeMaterial;
    public Vector3 myNormal;
    public Vector3 myPosition;
    public float viewDot;
    private bool fpsMode;
    public BuildingEdgeControl() => this.viewDot = 1;
    public virtual void Start()
    {
        this.renderers = new List<Renderer>();
        // Each edge fades its own copy of the fade material, set in place every frame.
        this.fadeMaterial = new Material(this.fadeMaterial);
    }
    public virtual void Update() 
    {
        if (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.fpsMode) this.fpsMode = true;
        int i;
        // Renderers are gathered the first time the list is empty. If no child mesh name contains
        // "Combined", this search repeats every frame.
        if (this.renderers.Count == 0)
        {
            this.renderers = new List<Renderer>();
            var meshFilters = this.gameObject.GetComponentsInChildren<MeshFilter>();
            i = 0;
            for (; i < meshFilters.Length; i++)
            {
                if (meshFilters[i].mesh.name.Contains("Combined"))
                {
                    this.renderers.Add(meshFilters[i].gameObject.renderer);
                    meshFilters[i].gameObject.renderer.material = this.fadeMaterial;
                }
            }
        }
        // Normals pointing almost straight down use the height difference instead: an edge 0.2
        // units above the camera gives 0.6 after scaling.
        if (Vector3.Dot(this.myNormal, Vector3.up) < -0.9f)
        {
            if (GodControl.endingLevel != 2) this.viewDot = this.myPosition.y - Camera.main.transform.position.y; else this.viewDot = -CameraControl.cameraScript.bossCam.transform.localPosition.y;
            this.viewDot *= 3f;
        }
        else
        {
            this.viewDot = Vector3.Dot((Camera.main.transform.position - this.myPosition).normalized, this.myNormal.normalized);
            this.viewDot *= 5f;
            // When endingLevel is 2, the value is pulled toward 1 as bossIntroTimer falls. At 0.75
            // the weight is 1, so viewDot becomes 1; at 1.0 the weight is 0 and viewDot is
            // unchanged.
            if (GodControl.endingLevel == 2) this.viewDot = Mathf.Lerp(this.viewDot, 1f, 1 - (CameraControl.bossIntroTimer - 0.75f) / 0.25f);
        }
        if (this.viewDot > 1) this.viewDot = 1;
        if (this.viewDot < 0) this.viewDot = 0;
        // Smoothstep 3x²−2x³ eases the clamped value: 0.5 stays 0.5, and 0.25 becomes 0.15625.
        this.viewDot = 3 * this.viewDot * this.viewDot - 2 * this.viewDot * this.viewDot * this.viewDot;
        i = 0;
        for (; i < this.renderers.Count; i++)
        {
            // fpsMode is only ever set to true, so once an fps operation is detected these
            // renderers stay solid.
            if (this.viewDot >= 1 || this.fpsMode)
            {
                this.renderers[i].material = this.solidMaterial;
                this.renderers[i].enabled = true;
            }
            else
            {
                this.renderers[i].material = this.fadeMaterial;
                // All renderers share one fade material copy, so this _Alpha applies to every one
                // of them.
                this.fadeMaterial.SetFloat("_Alpha", this.viewDot);
                if (!(this.viewDot > 0)) this.renderers[i].enabled = false; else this.renderers[i].enabled = true;
            }
        }
    }
    public virtual void Main()
    {
    }
}
