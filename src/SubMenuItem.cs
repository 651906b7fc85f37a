/*
 * Serializable menu entry with timers; Apply reparents its object under the shared static sub-menu
 * layer.
 */
using UnityEngine;
using System;

[Serializable]
public class SubMenuItem {
    public string name;
    public string type;
    public GameObject gameObject;
    public float enterTimer;
    public float exitTimer;
    public virtual void Apply(){
    	gameObject.transform.parent = blindMenuControl.staticSubMenuLayer;
    }
}
