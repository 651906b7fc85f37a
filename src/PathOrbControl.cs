/*
 * Unity component that destroys its game object once Pathfinding.orbTicker differs from the value
 * copied in Start.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class PathOrbControl : MonoBehaviour
{
    public bool ticker;

    public virtual void Start()
    {
        this.ticker = Pathfinding.orbTicker;
    }

    public virtual void Update()
    {
        // Checked every frame, so a flip of the shared ticker removes this orb on the next Update.
        if ((this.ticker != Pathfinding.orbTicker))
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }
    }

    public virtual void Main()
    {
    }

    public PathOrbControl()
    {
        ticker = false;
    }
}
