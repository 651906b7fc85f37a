/*
 * Shows the teleport plane only while the player is teleporting, starting it hidden and matching
 * the teleport flag on every frame.
 */
using UnityEngine;

[System.Serializable]
public class LaserTeleportControl : MonoBehaviour {
    public LaserTeleportControl() {
    }
    public Renderer myTeleportPlane;
    public virtual void Start() {
        myTeleportPlane.enabled = false;
    }
    public virtual void Update() {
        myTeleportPlane.enabled = PlayerControl.teleporting;
    }
}
