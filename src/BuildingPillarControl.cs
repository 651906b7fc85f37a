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
    public virtual void Start() => ((Component) this).renderer.material = this.fadeMaterial = new Material(this.fadeMaterial);
    public virtual void Update() 
    {
        float num = Vector3.Dot((((Component) Camera.main).transform.position - ((Component) this).transform.position).normalized, this.myNormal.normalized);
        num += 0.35f;
        // A dot product of -0.1 gives (0.25)*4 = 1, fully solid; -0.35 or below gives 0.
        num *= 4;
        if (num > 1) num = 1;
        if (num < 0) num = 0;
        num = 3 * num * num - 2 * num * num * num;
        if (num >= 1)
        {
            ((Component) this).renderer.material = this.solidMaterial;
            ((Component) this).renderer.enabled = true;
        }
        else
        {
            ((Component) this).renderer.material = this.fadeMaterial;
            this.fadeMaterial.SetFloat("_Alpha", num);
            if (!(num > 0)) ((Component) this).renderer.enabled = false; else ((Component) this).renderer.enabled = true;
        }
    }
    public virtual void Main()
    {
    }
}
