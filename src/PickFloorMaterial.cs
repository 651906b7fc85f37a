/*
 * Gives each floor object that has a renderer its own Bumped Specular material, with a random
 * texture and matching normal map taken from the GodControl on the object tagged God. furnitureSet
 * 1, 2 or 3 selects one of three fixed index groups, and any other value uses index 0.
 */
using UnityEngine;

[System.Serializable]
public class PickFloorMaterial : MonoBehaviour {
	public void Start () {
		if ( renderer != null ) {
			renderer.material = new Material(Shader.Find("Bumped Specular"));
			
			GodControl godScript = (GodControl)GameObject.FindWithTag("God").GetComponent (typeof(GodControl));
			int[] iceList = {0,1,6,7,10,11};
			int[] stoneList = {2,3,4,5,8,9};
			int[] earthList = {12,13,14,15,16,17};
			int randomInt = 0;
			if ( GodControl.furnitureSet == 1 ) randomInt = iceList[Random.Range(0,iceList.Length)];
				else if ( GodControl.furnitureSet == 2 ) randomInt = stoneList[Random.Range(0,stoneList.Length)]; 
					else if ( GodControl.furnitureSet == 3 ) randomInt = earthList[Random.Range(0,earthList.Length)];
					
			renderer.material.mainTexture = godScript.floorTextures[randomInt];
			renderer.material.SetTexture("_BumpMap", godScript.floorNormals[randomInt]);
		}
	}
}
