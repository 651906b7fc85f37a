/*
 * Fades a single pillar by how far the camera sits in front of it along myNormal. It uses the same
 * clamp, smoothstep and solid/fade swap as building edges.
 */
using System;
using UnityEngine;

[Serializable]
public class BuildingPillarControl : MonoBehaviour
{
    public Vector3 myNormal;
    public Material fadeMaterial;
    public Material solidMaterial;
    public BuildingPillarControl() 
    {
    }
    // Each pillar fades its own copy of the fade material, set in place every frame.
    public virtual void Start() => this.renderer.material = this.fadeMaterial = new Material(this.fadeMaterial);
    public virtual void Update() 
    {
        float alpha = Vector3.Dot((Camera.main.transform.position - this.transform.position).normalized, this.myNormal.normalized);
        // The offset and scale keep the pillar solid while the dot is at least −0.1 and hidden
        // from −0.35 down. For example, a dot of −0.225 gives 0.5 before smoothing.
        alpha += 0.35f;
        alpha *= 4;
        if (alpha > 1) alpha = 1;
        if (alpha < 0) alpha = 0;
        alpha = 3 * alpha * alpha - 2 * alpha * alpha * alpha;
        if (alpha >= 1)
        {
            this.renderer.material = this.solidMaterial;
            this.renderer.enabled = true;
        }
        else
        {
            this.renderer.material = this.fadeMaterial;
            this.fadeMaterial.SetFloat("_Alpha", alpha);
            if (!(alpha > 0)) this.renderer.enabled = false; else this.renderer.enabled = true;
        }
    }
    public virtual void Main()
    {
    }
}
