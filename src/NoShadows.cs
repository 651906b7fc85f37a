using UnityEngine;

/// <summary>
/// Turns shadow receiving off on every renderer at or below this object. It runs in Start, after
/// a CombineChildren added before it has merged the children, so the combined mesh is covered too.
/// </summary>
[System.Serializable]
public class NoShadows : MonoBehaviour {
	public virtual void Start() {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
			renderers[i].receiveShadows = false;
	}
}
