/*
 * Keeps one plaque renderer visible at a time: Start picks a random one and disables the rest, and
 * each ChangePlaque call moves to the next index, wrapping to 0 after the last.
 */
using System;
using UnityEngine;

[Serializable]
public class TrophyControl : MonoBehaviour
{
    public Renderer[] plaques;
    private int selectedPlaque;

    public virtual void Start()
    {
        this.selectedPlaque = UnityEngine.Random.Range(0, this.plaques.Length);
        for (int a = 0; a < this.plaques.Length; a++) if (a != this.selectedPlaque) this.plaques[a].enabled = false;
    }

    public virtual void ChangePlaque()
    {
        this.selectedPlaque++;
        if (this.selectedPlaque >= this.plaques.Length) this.selectedPlaque = 0;
        for (int a = 0; a < this.plaques.Length; a++) if (a != this.selectedPlaque) this.plaques[a].enabled = false; else this.plaques[a].enabled = true;
    }
}
