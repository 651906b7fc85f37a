/*
 * Holds the scene-wide state for a level: inspector-assigned prefabs, textures, materials, sounds
 * and tuning numbers, plus static fields that the rest of the game reads and writes directly.
 * Those statics include the string tile map, the open-tile list, the tileObjects grid, enemy and
 * trap lists, and level flags. Static methods reach instance data such as prefabs and containers
 * through the static myScript reference, so it must be non-null before they run. SpawnBossGadget
 * picks a random open tile away from the boss, places a gadget box there, and records it in map,
 * openTiles and tileObjects so later placement skips that tile. CompareLayouts and
 * CompareSequences are ascending fitness comparers for List.Sort.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[Serializable]

public partial class GodControl : MonoBehaviour {
	/// <summary>
	/// HideInInspector hides the field in the Unity inspector, but because it is public Unity still
	/// serializes it.
	/// </summary>
	[HideInInspector]
	public GameObject hero;
	public string[] unlockedItems;
	public Obstacle[] allObstacles;
	public Obstacle[] allObstacles2;
	public Obstacle[] allObstacles3;
	public Obstacle storyPedestal;
	public UpgradeBox[] upgrades;
	public GameObject[] doodads;
	public GameObject[] smallDoodads;
	public GameObject[] doodads2;
	public GameObject[] smallDoodads2;
	public GameObject[] wallDoodads;
	public float wallDoodadSpawnChance;
	public GameObject[] bgDoodads;
	public GameObject[] groundTiles;
	public float doodadSpawnChance;
	public float bgDoodadSpawnChance;
	
	public LevelControl levelScript;
	
	/// <summary>
	/// Static, so any script can reach the player component without a scene lookup, which leaves
	/// the value shared across every GodControl instance.
	/// </summary>
	public static PlayerControl heroScript;
	/// <summary>
	/// SpawnBossGadget dereferences this to get gadgetBoxPrefab, obstacleContainer and
	/// gadgetSpawnEffect, so it must be assigned before any static spawn call.
	/// </summary>
	public static GodControl myScript; //lol

	public static string levelStatus; // interlevel 		burglaried		burgled
	public static string objective; //job		randomDrops		eatALot
	public static bool objectiveComplete = false;
	public static bool foodComplete;
	public static bool overdrive = false;

	public Texture2D paletteTexture;
	public Texture2D originalPalette;
	public Texture2D[] floorTextures;
	public Texture2D[] originalFloors;
	[HideInInspector]
	public Texture2D originalFloor;
	public Texture2D[] floorNormals;
	public Material floorMaterial;

	//prefabs:
	public Transform deferredLightsContainer;
	public GameObject deferredLightPrefab;
	public GameObject floorPrefab;
	public GameObject ceilingPrefab;

	public GameObject splitFloorPrefab;
	public GameObject lowWallPrefab;
	public GameObject highWallPrefab;
	public GameObject wallWindowPrefab;
	public GameObject wallWindowlessPrefab;
	public GameObject buildingEdgeCapPrefab;
	public GameObject buildingPillarPrefab;
	public GameObject buildingLowerPillarPrefab;
	public Material buildingWallSolidMaterial;
	public Material buildingWallFadeMaterial;
	public GameObject buildingWallPrefab;
	public float buildingWallHeight;

	public GameObject groundPrefab;
	
	public GameObject buildingAOPrefab;

	public GameObject heroPrefab;
	public GameObject hologramPrefab;
	public GameObject guardPrefab;
	public GameObject laserPrefab;
	public GameObject tileTrapPrefab;
	public GameObject slidingWallPrefab;
	
	public GameObject spotlightPrefab;
	public GameObject thiefPrefab;
	public GameObject startPrefab;

	public GameObject permawallPrefab;
	public GameObject permawallLinePrefab;
	public GameObject permawallCornerPrefab;
	public GameObject permawallTPrefab;
	public GameObject permawallCrossPrefab;
	
	public GameObject permawallPrefab2;
	public GameObject permawallLinePrefab2;
	public GameObject permawallCornerPrefab2;
	public GameObject permawallTPrefab2;
	public GameObject permawallCrossPrefab2;
	
	public GameObject permawallPrefab3;
	public GameObject permawallLinePrefab3;
	public GameObject permawallCornerPrefab3;
	public GameObject permawallTPrefab3;
	public GameObject permawallCrossPrefab3;

	public GameObject gadgetBoxPrefab;
	public GameObject gadgetSpawnEffect;
	public GameObject healthPackPrefab;
	public GameObject[] distantBuildingPrefabs;
	
	public GameObject teleportBlockPrefab;

	public GameObject bonusPrefab;
	public GameObject endingGatePrefab;

	public GameObject bossPrefab;

	public ParticleSystem teleportFromEffect;
	public ParticleSystem teleportToEffect;
	public ParticleSystem obstacleStealParticleEffect;
	public ParticleSystem obstacleSmashParticleEffect;

	public GameObject blockPrefab;
	public GameObject keyPrefab;
	public GameObject sequencePadPrefab;	

	//level info:
	public static int levelWidth;
	public static int levelHeight;
	public float buildingSpread = 110; //how far freeform buildings spawn
	
	public int startingLevelWidth;
	public int startingLevelHeight;
	public int startingGuards;
	public float burglaryGoal; //gash earned to complete
	public float objectSpawnChance;
	
	public int targetGadgets;
	public float gadgetSpawnChance;
	public int numberOfGadgets;
	public int numberOfHealthPacks;
	public int numberOfUpgrades;
	
	public float numberOfWalls;
	public int maxWallIterations;
	public float trapMinRadius;
	public float trapMaxRadius;

	public float healthPackValue;
	
	//object info:
	public static string[,] map;
	/// <summary>
	/// Candidate tiles for random placement; SpawnBossGadget removes the tile it uses, so that same
	/// entry is never picked again.
	/// </summary>
	public static List<Vector2> openTiles;
	public static List<Vector2> nonRoadTiles; //used to figure out if tiles are on a road
	
	/// <summary>
	/// Indexed [x, y, layer]; SpawnBossGadget stores its box in layer 0, so code that looks up what
	/// occupies a tile reads that slot.
	/// </summary>
	public static GameObject[,,] tileObjects;
	
	public static GameObject key;
	
	[HideInInspector]
	public GameObject startFlag;
	
	public static int totalObstacles;
	private GameObject obstacleContainer;
	
	public static int totalFood;
	public static int stolenObstacles;
	public static GameObject staticHero; //static optimization!
	
	public Transform floor;
	
	public static List<Transform> holograms;
	public static List<Transform> enemies;
	public static List<Transform> untaggedEnemies;
	public static List<Transform> taggedEnemies;
	public static List<Transform> traps;
		
	public CameraControl cameraScript;
	public Camera cam;
	public int iconSize;
	
	public static float realDeltaTime;
	private float resetTimer = 0.0f;
	private float lastFrameTime = 0.0f;

	public static float progressNormalized;
	public static float healingMult;
	public static float scanlineAlpha = 0;
	public static string upgradeText;
	public static float upgradeTextTimer;
	
	public static Vector2 heroSpawnPosition;
	
	public static Color[] paletteColors;
	public static Color carpetColor;
	
	private GameObject[] floorContainers;
	private GameObject[] ceilingContainers;
	private GameObject wallContainer;
	public int clusterVertTarget;
	
	public static Transform tagBox;

	private GameObject bgContainer;
	private GameObject groundContainer;
	
	private GameObject tileTrapContainer;
	private GameObject distantBuildingContainer;
	
	public AudioSource gadgetBoxSound;
	public AudioSource healthBoxSound;
	public AudioSource upgradeBoxSound;
	public AudioSource itemSelectSound;
	public AudioSource bonusSound;
	public AudioSource levelCompleteSound;
	public AudioSource elevatorDingSound;
	
	public static float challengeTimer;
	
	public static bool gotFoodBonus;
	
	private int floorHeight;
	
	private float gTimeScale;
	
	public static string[] staticItems;
	
	private float floorDisplayAlpha = 0;
	private float buildingDisplayAlpha = 0;
	
	public static Vector2 lastBlock;
	
	public GUIStyle upgradeStyle;
	
	//what is unlocked?
	[HideInInspector]
	public List<string> currentItems;
	[HideInInspector]
	public List<Vector2> unshuffledOpenTiles;
	
	public static bool paused;
	public static bool storyLevel;
	public static int sequenceLength; 
	
	public static int totalTags; //for challenge levels where players have to tag X guards => stop timer
	public static List<Transform> sequenceTargets; //guards you have to tag to get to end of level
	
	public static int blockTeleportTimer; //so we can purge all teleport blocks after level end
	
	//constructing obstacle types
	private List<Obstacle> availableObstacles;
	
	public static int furnitureSet;
	
	public static int currentBuildingNumber;
	public static int currentFloorNumber;
	public static bool newBuilding;
	private float roundDisplayTimer;
	
	//ADVANCED WALL GEN
	
	private List<Vector2> allPermawallTiles;
	
	private List<GameObject> allObstacleClusters;
	private List<GameObject> allWallClusters;
	
	private List<GameObject> allClusteredObstacles;
	
	private List<GameObject> clusterTargets;
	
	private bool setupClusters = false;
	
	private bool specialLevel;
	
	private List<Door> allDoors; //all doors that need to form connections during room gen
	
	private int[,] roomMap;
	private List<Room> allRooms;

	//special levels

	private bool spawnedStoryPedestal;
	
	//endless levels
	public static int endingLevel;
	public static GameObject cBoss;
	public static BossControl cBossScript;

	private Vector3 bossSpawnPosition;
	
	//sequence levels
	private List<Vector2> sequenceSpawnPositions;
	
	private GameObject aoContainer;
	
	public static MonoBehaviour ssao;
	
	private StoryWindowControl storyWindow;

	public static int unpauseTicker;
	
	public static bool maxFood;
	
	//endless a-z
	public static int endingLevelSeed;
	
	private float unusedAssetTimer = 1;
	
	public static int smashedFood;
	
	//obstacle regen table sorting
	public virtual int CompareLayouts(EnemyLayout a, EnemyLayout b)
	{
		// Sorting with this comparer gives ascending fitness, so the lowest-fitness layout comes
		// first: fitness 2 against 5 returns -1 and 2 is placed first. Equal fitness returns 0,
		// and List.Sort is not stable, so layouts with tied fitness may end up in any order.
		if (a.fitness < b.fitness) //a gets sorted in elements before b if it returns -1, a gets sorted after b if it returns +1
		{
			return -1;
		}

		else if (a.fitness > b.fitness)
		{
			return +1;
		}

		else
		{
			return 0;
		}
	}
	
	//guard sequence regen table sorting
	public virtual int CompareSequences(SequenceLayout a, SequenceLayout b)
	{
		// Same ascending ordering as CompareLayouts, here applied to guard sequences: lowest
		// fitness first, ties in no fixed order.
		if (a.fitness < b.fitness) //a gets sorted in elements before b if it returns -1, a gets sorted after b if it returns +1
		{
			return -1;
		}

		else if (a.fitness > b.fitness)
		{
			return +1;
		}

		else
		{
			return 0;
		}
	}
	
	/// <summary>
	/// Makes a single attempt. It returns false if the chosen tile fails the checks, and then
	/// changes nothing, so the caller has to call again to keep trying. openTiles must be
	/// non-empty, because Random.Range(0, 0) returns 0 and openTiles[0] would then throw.
	/// </summary>
	public static bool SpawnBossGadget(string type) {
		int randomTile;
		Vector2 spot;
		// The integer Random.Range excludes its maximum, so the index always lies in 0 to Count -
		// 1.
		randomTile = Random.Range(0, openTiles.Count);
		spot = openTiles[randomTile];
		
		// Measured from the tile centre at height 0 to the boss position, so the boss's own height
		// also adds to the distance. Example: tile (4, 6) has centre (4.5, 0, 6.5); with the boss
		// at (6.5, 0, 6.5) the distance is 2, which is not above 3, so the tile is rejected.
		float distanceFromBoss = (cBoss.transform.position - new Vector3(spot.x+0.5f, 0, spot.y+0.5f)).magnitude;
		
		// Both conditions must hold. A tile listed in openTiles whose map entry is no longer "air"
		// is rejected but stays in the list.
		if(distanceFromBoss > 3 && map[(int)spot.x, (int)spot.y] == "air") {
			// Removes by the same index that was read, so exactly that entry leaves the list even
			// if the same position appears elsewhere in it.
			openTiles.RemoveAt(randomTile);
			map[(int)spot.x, (int)spot.y] = "gadget"; //importat to set here so that roads don't spawn on top of gadget box
			
			// The box sits at the tile centre with y 0.5, matching the centre offset used in the
			// distance check.
			GameObject newBox = (GameObject)Instantiate(myScript.gadgetBoxPrefab, new Vector3(spot.x + 0.5f, 0.5f, spot.y + 0.5f), Quaternion.identity);
			
			// The TileTracker records which tile the box covers and gives it a value of 0.
			TileTracker tt = (TileTracker)newBox.AddComponent(typeof(TileTracker));
			tt.tiles = new Vector2[] { spot };
			tt.value = 0;
			
			// Parenting under obstacleContainer groups the box with the other spawned obstacles in
			// the hierarchy.
			newBox.transform.parent = myScript.obstacleContainer.transform;
			
			((GadgetBoxControl)newBox.GetComponent(typeof(GadgetBoxControl))).myItem = type; 
			((GadgetBoxControl)newBox.GetComponent(typeof(GadgetBoxControl))).SetMaterial();
			
			// Registers the box in the lookup grid so code that reads tileObjects finds it at this
			// tile.
			tileObjects[(int)spot.x, (int)spot.y, 0] = newBox;
			
			// The spawn effect is created at the box position and is not parented, so it does not
			// move with the box.
			Instantiate(myScript.gadgetSpawnEffect, newBox.transform.position, Quaternion.identity);
			//last tile so no need to reduce count
			return true;
		} else {
			// A rejected attempt leaves openTiles, map and tileObjects exactly as they were before
			// the call.
			return false;
		}
	}
}
