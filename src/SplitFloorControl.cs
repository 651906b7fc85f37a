/*
 * Holds an inspector-set array of floor panel transforms and has no behaviour of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class SplitFloorControl : MonoBehaviour
{
    public Transform[] floorPanels;
    public SplitFloorControl() 
    {
    }
    public virtual void Main()
    {
    }
}
