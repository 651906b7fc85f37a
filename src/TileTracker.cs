/*
 * Stores inspector-set tile coordinates, a value and a storyPedestal flag, and has no behaviour of
 * its own.
 */
using System;
using UnityEngine;

[Serializable]
public class TileTracker : MonoBehaviour
{
    public Vector2[] tiles;
    public float value;
    public bool storyPedestal;
    public TileTracker() 
    {
    }
    public virtual void Main()
    {
    }
}
