/*
 * Holds static build-variant flags that any code can read; only steamVersion starts true, and the
 * others default to false.
 */
using System;
using UnityEngine;

[Serializable]
public class AlphaVersionControl : MonoBehaviour
{
    [NonSerialized]
    public static bool steamVersion = true;
    [NonSerialized]
    public static bool alphaVersion;
    [NonSerialized]
    public static bool betaVersion;
    [NonSerialized]
    public static bool demoVersion;
    public AlphaVersionControl() 
    {
    }
    public virtual void Main()
    {
    }
}
