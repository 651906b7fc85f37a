/*
 * Serializable data holders for level generation: building edges, enemy and sequence layouts
 * scored by fitness, furniture placements, doors, upgrade boxes and obstacle footprints. Apart
 * from FurnitureLayout creating its empty lists, only the Room constructor has logic: it draws a
 * random subset of the given obstacles and makes sure at least one kept obstacle has maxInstances
 * 0.
 */
using UnityEngine;

[System.Serializable]
public class BuildingEdge{
	public Vector2 dir;
	public int pos;
	public GameObject gameObject;
	public Vector3 insideNormal;
	
	public BuildingEdge() {}
}

[System.Serializable]
public class EnemyPosition{
	public string type;
	public Vector2 position;
	
	public EnemyPosition() {}
}

[System.Serializable]
public class EnemyLayout{
	public System.Collections.Generic.List<EnemyPosition> myPositions;
	
	public int tileTraps;
	public float fitness;
	public float elevatorPressure;
	
	public EnemyLayout() {}
}

[System.Serializable]
public class SequenceLayout{
	public System.Collections.Generic.List<Vector2> myPositions;
	public float fitness;
	
	public SequenceLayout() {}
}

[System.Serializable]
public class FurnitureLayout{
	public System.Collections.Generic.List<Vector2> gadgetPositions;
	public System.Collections.Generic.List<Vector2> healthPositions;
	public System.Collections.Generic.List<Vector2> upgradePositions;
	
	public System.Collections.Generic.List<PotentialFurniture> furnitureObjects;
	
	public FurnitureLayout() {
		gadgetPositions     = new System.Collections.Generic.List<Vector2>();
		healthPositions     = new System.Collections.Generic.List<Vector2>();
		upgradePositions    = new System.Collections.Generic.List<Vector2>();
				
		furnitureObjects    = new System.Collections.Generic.List<PotentialFurniture>();
	}
}

[System.Serializable]
public class PotentialFurniture{
	public Obstacle myFurniture;
	public Vector3 myPosition;
	public float myRotation;
	
	public PotentialFurniture() {}
}

[System.Serializable]
public class Door{
	public Vector2 position;
	public int length;
	public Vector2 direction;
	
	public Door() {}
}

[System.Serializable]
public class Room{
	public  System.Collections.Generic.List<Obstacle> furniturePieces;
	
	public Room(System.Collections.Generic.List<Obstacle> myAvailableObstacles) {
		int a;
		// A new list is built so the removals below leave the caller's list unchanged, but it
		// holds the same Obstacle objects.
		var availableObstacles = new System.Collections.Generic.List<Obstacle>();
		for(a = 0;a < myAvailableObstacles.Count;a ++){
			availableObstacles.Add(myAvailableObstacles[a]);
		}
		
		// The integer Random.Range excludes its upper bound, so from 6 obstacles between 3 and 5
		// are kept, and from exactly 3 all 3 stay.
		var numObstacles = Random.Range(3, myAvailableObstacles.Count);
		while(availableObstacles.Count > numObstacles){
			availableObstacles.RemoveAt(Random.Range(0, availableObstacles.Count));
		}
		
		furniturePieces = new System.Collections.Generic.List<Obstacle>();
		var hasUnique = false;
		for(a = 0;a < availableObstacles.Count;a ++){
			furniturePieces.Add(availableObstacles[a]);
			if(furniturePieces[furniturePieces.Count - 1].maxInstances == 0){
				hasUnique = true;
			}
		}
		// If no kept piece already has maxInstances 0, one is picked at random and set to 0;
		// because the objects are shared, this also changes the caller's Obstacle.
		if(!hasUnique){
			furniturePieces[Random.Range(0, furniturePieces.Count)].maxInstances = 0;
		}
		
	}
}

[System.Serializable]
public class UpgradeBox{
	public string type;
	public GameObject myPrefab;
	
	public UpgradeBox() {}
}

[System.Serializable]
public class Obstacle{
	public Vector2[] tiles;
	public bool[] stackableTiles;
	public float value;
	
	public int height;
	public bool floored;
	public GameObject graphic;
	
	/// <summary>
	/// Room treats 0 here as the marker it requires on at least one of its pieces.
	/// </summary>
	public int maxInstances;
	
	public Obstacle() {}
}
