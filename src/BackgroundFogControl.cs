/*
 * Turns global fog off only while the attached camera renders, and restores the previous setting
 * afterwards so that other cameras still draw fog.
 */
using System;
using UnityEngine;

[Serializable]
public class BackgroundFogControl : MonoBehaviour
{
    public float myFogDistance;
    private bool oldFogValue;
    public BackgroundFogControl() 
    {
    }
    public virtual void OnPreRender() 
    {
        this.oldFogValue = RenderSettings.fog;
        RenderSettings.fog = false;
    }
    public virtual void OnPostRender() => RenderSettings.fog = this.oldFogValue;
    public virtual void Main()
    {
    }
}
