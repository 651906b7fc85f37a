/*
 * Unity component that only holds two public flags, both false unless set elsewhere; Start and
 * Main do nothing.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class DoodadControl : MonoBehaviour
{
    public bool checkTile;
    public bool smallDoodad;

    public virtual void Start()
    {
    }

    public virtual void Main()
    {
    }

    public DoodadControl()
    {
        checkTile = false;
        smallDoodad = false;
    }
}
