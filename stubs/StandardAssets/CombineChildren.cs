// Stand-in for the CombineChildren script of Unity's standard assets, not the original: at Start
// it merges the meshes of the MeshFilters at and below its object into one mesh named
// "Combined mesh" on its own object (in its local space), drawn with the first merged renderer's
// material, and turns the merged children's renderers off.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CombineChildren : MonoBehaviour
{
	public virtual void Start()
	{
		Matrix4x4 toLocal = transform.worldToLocalMatrix;
		List<CombineInstance> combine = new List<CombineInstance>();
		List<Renderer> merged = new List<Renderer>();
		Material material = null;
		foreach (MeshFilter filter in GetComponentsInChildren<MeshFilter>())
		{
			Renderer renderer = filter.GetComponent<Renderer>();
			if (filter.sharedMesh == null || renderer == null || !renderer.enabled)
			{
				continue;
			}
			CombineInstance instance = new CombineInstance();
			instance.mesh = filter.sharedMesh;
			instance.transform = toLocal * filter.transform.localToWorldMatrix;
			combine.Add(instance);
			merged.Add(renderer);
			if (material == null)
			{
				material = renderer.sharedMaterial;
			}
		}
		if (combine.Count == 0)
		{
			return;
		}
		Mesh mesh = new Mesh();
		mesh.name = "Combined mesh";
		mesh.CombineMeshes(combine.ToArray());
		foreach (Renderer renderer in merged)
		{
			renderer.enabled = false;
		}
		MeshFilter ownFilter = GetComponent<MeshFilter>();
		if (ownFilter == null)
		{
			ownFilter = gameObject.AddComponent<MeshFilter>();
		}
		ownFilter.sharedMesh = mesh;
		Renderer ownRenderer = GetComponent<Renderer>();
		if (ownRenderer == null)
		{
			ownRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		ownRenderer.sharedMaterial = material;
		ownRenderer.enabled = true;
	}
}
