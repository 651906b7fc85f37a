/*
 * Builds one playable floor in Awake from the settings LevelControl and ChallengeControl hold for
 * LevelControl.gameType. It makes scenery, a string[,] tile map, walls, doors, rooms, the hero,
 * the objective, enemies, the building shell, pickups, furniture and floor traps, in that order.
 * The map comes from a challenge's map string or from a rectangle with tiles cut away. Enemies and
 * furniture are each picked from several trial layouts scored with Pathfinding. Each stage labels
 * its claimed tiles in map and removes them from openTiles, the shuffled pool of free air tiles,
 * so later stages draw only from what is left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GodControl : MonoBehaviour
{

    /// <summary>
    /// The order of the steps matters. Each stage removes the tiles it claims from openTiles and
    /// labels them in map before the next stage draws. The Random seed is also changed twice along
    /// the way, so moving a Random call across those points changes which draws repeat for a
    /// building.
    /// </summary>
    public virtual void Awake()
    {
        // With no current level, a default campaign floor at 17x17 is built, so this scene also
        // works when started on its own.
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(LevelControl.cLevel, null))
        {
            // buildingsCompleted is set to 6 between MakeCampaign and MakeCampaignBuilding. The
            // check further down that tests for six completed buildings therefore makes this
            // standalone run an ending level, unless an alpha, beta or infinite flag is set.
            levelScript.MakeCampaign(0);
            LevelControl.cCampaign.buildingsCompleted = 6;
            levelScript.MakeCampaignBuilding();
            LevelControl.cBuilding.levelWidth = 17;
            LevelControl.cBuilding.levelHeight = 17;
            LevelControl.cLevel.levelWidth = 17;
            LevelControl.cLevel.levelHeight = 17;
            // A single inventory slot here also keeps quickcharge out of the item pool further
            // down.
            PlayerControl.health = 2;
            PlayerControl.inventorySlots = 1;
            PlayerControl.inventory = new List<Gadget>();
            PlayerControl.selectedGadget = 0;
            LevelControl.gameType = "campaign";
        }
        // endingLevel is decided further down. Until then, every test of it reads 0.
        unpauseTicker = 0;
        endingLevel = 0;
        // The campaign unlocks furniture sets as buildings are finished. From the seventh building
        // on, any of the three sets can appear.
        if (LevelControl.gameType == "campaign") if (LevelControl.cCampaign.buildingsCompleted < 2) furnitureSet = 1; else if (LevelControl.cCampaign.buildingsCompleted < 4) furnitureSet = 2; else if (LevelControl.cCampaign.buildingsCompleted < 7) furnitureSet = 3; else furnitureSet = UnityEngine.Random.Range(1, 4); else
        {
            // Set 1 is always offered, so the list is never empty when an index is drawn from it.
            List<int> sets = new List<int>();
            sets.Add(1);
            // Outside the campaign, a set is offered only after it has been seen once. The SetInt
            // calls below record that.
            if (JSONPlayerPrefs.HasKey("Furniture Set")) sets.Add(2);
            if (JSONPlayerPrefs.HasKey("Another Furniture Set")) sets.Add(3);
            furnitureSet = sets[UnityEngine.Random.Range(0, sets.Count)];
        }
        // Set 1 keeps the prefabs assigned in the inspector. Sets 2 and 3 swap in their own
        // obstacle and permawall prefabs, and both use the second doodad lists. The swap must
        // happen before PickObstacles and the wall loop read these fields.
        if (furnitureSet == 2)
        {
            this.allObstacles = this.allObstacles2;
            this.permawallPrefab = this.permawallPrefab2;
            this.permawallLinePrefab = this.permawallLinePrefab2;
            this.permawallTPrefab = this.permawallTPrefab2;
            this.permawallCornerPrefab = this.permawallCornerPrefab2;
            this.permawallCrossPrefab = this.permawallCrossPrefab2;
            this.doodads = this.doodads2;
            this.smallDoodads = this.smallDoodads2;
            JSONPlayerPrefs.SetInt("Furniture Set", 1);
        }
        else if (furnitureSet == 3)
        {
            this.allObstacles = this.allObstacles3;
            this.permawallPrefab = this.permawallPrefab3;
            this.permawallLinePrefab = this.permawallLinePrefab3;
            this.permawallTPrefab = this.permawallTPrefab3;
            this.permawallCornerPrefab = this.permawallCornerPrefab3;
            this.permawallCrossPrefab = this.permawallCrossPrefab3;
            this.doodads = this.doodads2;
            this.smallDoodads = this.smallDoodads2;
            JSONPlayerPrefs.SetInt("Another Furniture Set", 1);
        }
        // Save writes the flags set above, so a set drawn now is offered outside the campaign from
        // the next level on.
        JSONPlayerPrefs.Save();
        blockTeleportTimer = 0;
        sequenceLength = 0;
        // staticItems refers to the same array as unlockedItems. Nothing is copied.
        staticItems = this.unlockedItems;
        this.availableObstacles = new List<Obstacle>();
        maxFood = false;
        smashedFood = 0;
        // Each level gets a slightly different shadow light strength, between 0.35 and 0.55.
        VideoOptionsControl.shadowLight.intensity = UnityEngine.Random.Range(0.35f, 0.55f);
        if (LevelControl.gameType == "campaign")
        {
            currentBuildingNumber = LevelControl.cCampaign.buildingsCompleted;
            currentFloorNumber = LevelControl.cBuilding.currentFloor;
            if (currentFloorNumber == 2) newBuilding = true; else newBuilding = false;
        }
        if (LevelControl.gameType == "operation")
        {
            // For cLevelIndex 3, the building is 3 / 2 = 1 and the floor is 3 % 2 = 1.
            currentBuildingNumber = ChallengeControl.selectedOperation.cLevelIndex / 2;
            currentFloorNumber = ChallengeControl.selectedOperation.cLevelIndex % 2;
            if (currentFloorNumber == 2) newBuilding = true; else newBuilding = false;
        }
        // Playing a single level with wallMultiplier 0 unlocks the Wallless operation as soon as
        // the level loads.
        if (LevelControl.gameType == "single" && ChallengeControl.selectedChallenge.wallMultiplier == 0) UnlockControl.UnlockOperation("ELITE: Wallless");
        challengeTimer = 0;
        // Time and pause state are reset so the level starts at normal speed. timeScale is set to
        // 1 again further down.
        UnityEngine.Time.timeScale = 1.0f;
        paused = false;
        this.gTimeScale = 1;
        this.roundDisplayTimer = 0;
        upgradeTextTimer = 0;
        gotFoodBonus = false;
        lastBlock = new Vector2(-1, -1);
        // myScript keeps a reference to this same component, and storyWindow to the
        // StoryWindowControl on the same object.
        myScript = (GodControl)this.gameObject.GetComponent(typeof(GodControl));
        this.storyWindow = (StoryWindowControl)this.gameObject.GetComponent(typeof(StoryWindowControl));
        ssao = (SSAOEffectDepthCutoff)UnityEngine.Camera.main.GetComponent(typeof(SSAOEffectDepthCutoff));
        // The SSAO effect on the main camera is switched to match VideoOptionsControl.SSAO.
        // enabled is only written when it differs.
        if (VideoOptionsControl.SSAO)
        {
            if (!ssao.enabled) ssao.enabled = true;
        }
        else if (ssao.enabled) ssao.enabled = false;
        scanlineAlpha = 0;
        // Each container groups one kind of spawned object so the group can be combined or handled
        // as a whole. The tile trap container's transform is handed to TileTrapControl.
        this.obstacleContainer = new GameObject();
        this.obstacleContainer.name = "Obstacle Container";
        this.bgContainer = new GameObject();
        this.bgContainer.name = "Building Exterior Container";
        this.aoContainer = new GameObject();
        this.aoContainer.name = "Building AO Container";
        this.tileTrapContainer = new GameObject();
        this.tileTrapContainer.name = "Tile Trap Container";
        this.tileTrapContainer.tag = "TileTrap";
        TileTrapControl.trapObject = this.tileTrapContainer.transform;
        this.distantBuildingContainer = new GameObject();
        this.distantBuildingContainer.name = "Distant Building Container";
        // Campaign example: 3 buildings done on floor 2 gives (0.5 + 1) * 2 * 10 + 1 = 31 storeys
        // of exterior wall beneath the floor.
        if (LevelControl.gameType == "building" || LevelControl.gameType == "tutorial") this.floorHeight = LevelControl.cBuilding.currentFloor * 2 + 1; else if (LevelControl.gameType == "campaign") this.floorHeight = (int)((LevelControl.cCampaign.buildingsCompleted / 6f + 1) * LevelControl.cBuilding.currentFloor * 10 + 1); else if (LevelControl.gameType == "operation") this.floorHeight = (int)((LevelControl.cCampaign.buildingsCompleted / 6f + 1) * (ChallengeControl.selectedOperation.cLevelIndex % 2) * 10 + 1); else this.floorHeight = UnityEngine.Random.Range(1, 20);
        this.TintPalette();
        UnityEngine.Time.timeScale = 1;
        realDeltaTime = 0;
        // lastFrameTime is taken from the real-time clock, which keeps running while timeScale is
        // 0.
        this.lastFrameTime = UnityEngine.Time.realtimeSinceStartup;
        bool fits = false;
        bool blocked = false;
        stolenObstacles = 0;
        levelStatus = "elevator arrive";
        objectiveComplete = false;
        foodComplete = false;
        overdrive = false;
        this.resetTimer = 0;
        // Level size and counts come from LevelControl.cLevel in every mode. Challenge, operation
        // and ending-level settings are applied on top of them below.
        levelWidth = LevelControl.cLevel.levelWidth;
        levelHeight = LevelControl.cLevel.levelHeight;
        this.startingGuards = LevelControl.cLevel.spawnEnemies;
        this.burglaryGoal = LevelControl.cLevel.burglaryGoal;
        this.objectSpawnChance = LevelControl.cLevel.objectSpawnChance;
        this.numberOfWalls = LevelControl.cLevel.numberOfWalls;
        // Expected gadget count spread over every tile of the level area.
        this.gadgetSpawnChance = LevelControl.cLevel.targetGadgets / (levelWidth * levelHeight);
        this.numberOfGadgets = (int)LevelControl.cLevel.targetGadgets;
        this.numberOfHealthPacks = LevelControl.cLevel.healthPacks;
        this.numberOfUpgrades = LevelControl.cLevel.upgradeBoxes;
        objective = LevelControl.cLevel.objective;
        // NewLevel's default multiplier of 1 keeps the count. Dig+ levels use 2 to double it, and
        // Wallless levels use 0 to remove every wall.
        if (LevelControl.gameType == "operation") this.numberOfWalls *= ChallengeControl.selectedOperation.cLevel.wallMultiplier;
        // Here a challenge's wallMultiplier replaces the count outright rather than scaling it. A
        // value of -1 keeps the level's own count.
        if (LevelControl.gameType == "challenge" || LevelControl.gameType == "single") if (ChallengeControl.selectedChallenge.wallMultiplier != -1) this.numberOfWalls = ChallengeControl.selectedChallenge.wallMultiplier;
        if (objective == "key") objective = "none";
        // Below half difficulty, the sixth campaign building always has at least one health pack.
        if (LevelControl.gameType == "campaign" && !(LevelControl.cCampaign.descriptiveDifficulty >= 0.5f) && LevelControl.cCampaign.buildingsCompleted == 5 && this.numberOfHealthPacks < 1) this.numberOfHealthPacks = 1;
        // Tag levels get one more box than the level's target gadget count.
        if (objective == "tag") this.numberOfGadgets++;
        // g, h, i, k and r are reused as loop counters and indices by every stage below, so a
        // value left by one stage means nothing in the next. In the tile loops, g is the column
        // and h the row.
        int g = 0;
        int h = 0;
        int i = 0;
        int k = 0;
        int r = 0;
        int s;
        int u;
        float roll = 0;
        Vector2 tile = default(Vector2);
        int corner;
        bool mirrored;
        bool vertical;
        int shape;
        Vector2 cut;
        float caveDistance = 0;
        Vector2 trapCenter;
        float trapRadius;
        int tileTrapCount = 0;
        GameObject spawned = null;
        Vector2 center;
        DoodadControl[] doodadSpots = null;
        Vector3 doodadTile;
        GameObject doodad = null;
        UpgradeBox upgrade = null;
        Bounds spotBounds;
        Vector3 doodadOffset;
        List<Bounds> placedBounds = null;
        GameObject doodadPrefab = null;
        List<Obstacle> candidates = null;
        float angle = 0;
        Obstacle piece = null;
        Obstacle stackPiece = null;
        GameObject placed = null;
        GameObject stacked = null;
        TileTracker tracker = null;
        TileTracker stackTracker = null;
        // gadgetSpots collects the '!' tiles of a challenge map in reading order. Gadget placement
        // uses them first, one per box, before drawing random tiles.
        List<Vector2> gadgetSpots = new List<Vector2>();
        int attempts = 0;
        Vector2 keyPosition = default(Vector2);
        // The sequence stage rebuilds this list. The empty list made here is what remains when the
        // objective is not a sequence.
        this.sequenceSpawnPositions = new List<Vector2>();
        this.groundContainer = new GameObject();
        this.groundContainer.name = "Ground Container";
        // Layer 9 holds the exterior and scenery, the same layer used for the edges, pillars and
        // walls below.
        this.groundContainer.layer = 9;
        // The ground sits floorHeight storeys of buildingWallHeight below the playable floor at y
        // 0, under the centre of the level.
        Vector3 groundCenter = new Vector3(levelWidth / 2f, -this.floorHeight * this.buildingWallHeight, levelHeight / 2f);
        GameObject groundTile = null;
        GameObject groundPrefab = null;
        // A 7x7 grid of ground tiles, 50 units apart, is laid around the building at street depth.
        // The centre tile always uses the first prefab.
        for (g = -3; g <= 3; g++)
        {
            for (h = -3; h <= 3; h++)
            {
                if (g == 0 && h == 0) groundPrefab = this.groundTiles[0]; else groundPrefab = this.groundTiles[UnityEngine.Random.Range(1, this.groundTiles.Length)];
                // Tiles are turned -90 about x and then a random number of quarter turns, so
                // neighbouring copies of one prefab do not line up the same way.
                groundTile = (GameObject)UnityEngine.Object.Instantiate(groundPrefab, groundCenter + new Vector3(g * 50, 0, h * 50), UnityEngine.Quaternion.Euler(-90, UnityEngine.Random.Range(0, 4) * 90, 0));
                groundTile.transform.parent = this.groundContainer.transform;
            }
        }
        // GetComponentsInChildren also returns the container's own transform and every nested
        // child, so markers at any depth inside a tile are found.
        Transform[] children = this.groundContainer.GetComponentsInChildren<Transform>();
        Transform child = null;
        Vector2 doodadOffsetFromCenter;
        for (g = 0; g < children.Length; g++)
        {
            child = children[g];
            if (child.tag == "BG Doodad")
            {
                doodadOffsetFromCenter = new Vector2(child.position.x - groundCenter.x, child.position.z - groundCenter.z);
                // Only doodad markers within 75 units of the centre can spawn scenery. Every
                // marker is removed either way before the tiles are combined.
                if (!(UnityEngine.Random.value >= this.bgDoodadSpawnChance) && !(doodadOffsetFromCenter.magnitude >= 75))
                {
                    doodad = (GameObject)UnityEngine.Object.Instantiate(this.bgDoodads[UnityEngine.Random.Range(0, this.bgDoodads.Length)], child.position + new Vector3(0, 0.01f, 0), UnityEngine.Quaternion.identity);
                    // The doodad is parented to the last ground tile created, not to the tile its
                    // marker was on.
                    doodad.transform.parent = groundTile.transform;
                    doodad.transform.localEulerAngles = child.localEulerAngles;
                    doodad.transform.localScale = child.localScale;
                }
                UnityEngine.Object.DestroyImmediate(child.gameObject);
            }
        }
        // CombineChildren is added after the markers are destroyed, so they are not merged into
        // the ground.
        this.groundContainer.AddComponent(typeof(CombineChildren));
        this.groundContainer.AddComponent(typeof(NoShadows));
        this.groundContainer.AddComponent(typeof(NoCastShadows));
        Transform distantBuilding = null;
        int buildingHeight = 0;
        // The 3x3 loop skips its centre, which gives eight distant buildings around the level,
        // buildingSpread apart. Each is raised by half its height so its base rests on the ground
        // plane.
        for (g = -1; g <= 1; g++)
        {
            for (h = -1; h <= 1; h++) if (g != 0 || h != 0)
                {
                    // Distant building heights are multiples of 5, from 20 to 95.
                    buildingHeight = UnityEngine.Random.Range(4, 20) * 5;
                    distantBuilding = ((GameObject)UnityEngine.Object.Instantiate(this.distantBuildingPrefabs[UnityEngine.Random.Range(0, this.distantBuildingPrefabs.Length)], new Vector3(g * this.buildingSpread + levelWidth / 2f, -this.floorHeight * this.buildingWallHeight + buildingHeight / 2f, h * this.buildingSpread + levelHeight / 2f), UnityEngine.Quaternion.Euler(0, UnityEngine.Random.Range(0, 4) * 90, 0))).transform;
                    distantBuilding.parent = this.distantBuildingContainer.transform;
                    // The footprint is 12 to 39 units on each side, because the integer form of
                    // Random.Range excludes its upper bound.
                    distantBuilding.localScale = new Vector3(UnityEngine.Random.Range(12, 40), buildingHeight, UnityEngine.Random.Range(12, 40));
                    distantBuilding.gameObject.AddComponent(typeof(NoShadows));
                    distantBuilding.gameObject.AddComponent(typeof(NoCastShadows));
                }
        }
        // The third index holds two objects per tile: 0 for walls, pickups and base furniture, and
        // 1 for a piece stacked on top.
        tileObjects = new GameObject[levelWidth, levelHeight, 2];
        holograms = new List<Transform>();
        enemies = new List<Transform>();
        untaggedEnemies = new List<Transform>();
        taggedEnemies = new List<Transform>();
        traps = new List<Transform>();
        TileTrapControl.trapTiles = new List<Vector2>();
        // availableObstacles was reset to an empty list above. PickObstacles is called with the
        // full obstacle count before rooms are built from that list.
        int obstacleCount = this.allObstacles.Length;
        this.PickObstacles(obstacleCount);
        for (g = 0; g < this.unlockedItems.Length; g++)
        {
            fits = true;
            // Digging is not offered on levels with no walls, and quickcharge is not offered with
            // only one inventory slot.
            if (this.numberOfWalls == 0) if (this.unlockedItems[g] == "dig" || this.unlockedItems[g] == "dig+") fits = false;
            if (PlayerControl.inventorySlots == 1) if (this.unlockedItems[g] == "quickcharge" || this.unlockedItems[g] == "quickcharge+") fits = false;
            // When an item's full entry is locked, dropping its last character (such as "+")
            // offers the base item if that is unlocked.
            if (fits) if (UnlockControl.IsItemUnlocked(this.unlockedItems[g])) this.currentItems.Add(this.unlockedItems[g]); else if (UnlockControl.IsItemUnlocked(this.unlockedItems[g].Substring(0, this.unlockedItems[g].Length - 1))) this.currentItems.Add(this.unlockedItems[g].Substring(0, this.unlockedItems[g].Length - 1));
        }
        // The first tutorial floor replaces the whole item pool with sprint.
        if (LevelControl.gameType == "tutorial" && LevelControl.cBuilding.currentFloor == 1)
        {
            this.currentItems = new List<string>();
            this.currentItems.Add("sprint");
        }
        // Seeding with the building's chunk seed makes the setup and shape drawn next repeat for
        // the same building. A later reseed from the clock means everything after the corner pick
        // varies from run to run.
        if (LevelControl.gameType == "building" || LevelControl.gameType == "tutorial" || LevelControl.gameType == "campaign" || LevelControl.gameType == "operation") if (endingLevel != 1 && endingLevel != 3) UnityEngine.Random.seed = LevelControl.cBuilding.chunkSeed;
        // The seventh campaign building is the ending. endingLevel becomes currentFloor + 1, so
        // floor 0 gives ending level 1, floor 1 gives 2 and floor 2 gives 3. Each is 17 by 17,
        // with no guards, upgrades or gadgets and one wall.
        if (LevelControl.gameType == "campaign" && !AlphaVersionControl.alphaVersion && !AlphaVersionControl.betaVersion && !LevelControl.infiniteCampaign && LevelControl.cCampaign.buildingsCompleted == 6)
        {
            endingLevel = LevelControl.cBuilding.currentFloor + 1;
            // The chained assignment writes 17 into both the building data and the local size, so
            // later reads of cBuilding see the same size.
            levelWidth = LevelControl.cBuilding.levelWidth = 17;
            levelHeight = LevelControl.cBuilding.levelHeight = 17;
            this.startingGuards = 0;
            this.numberOfUpgrades = 0;
            this.numberOfGadgets = 0;
            this.numberOfWalls = 1;
        }
        if (LevelControl.gameType == "operation")
        {
            // An operation level sets endingLevel itself, and Boss Run's third level uses 2. Any
            // non-zero value strips guards, upgrades and gadgets the same way as the campaign
            // ending.
            endingLevel = ChallengeControl.selectedOperation.cLevel.endingLevel;
            if (endingLevel != 0)
            {
                this.startingGuards = 0;
                this.numberOfUpgrades = 0;
                this.numberOfGadgets = 0;
                this.numberOfWalls = 1;
            }
        }
        // Ending level 1 is a sequence level with no furniture and four health packs. Level 2 is
        // the boss floor, with furniture at 0.75 and no health packs. Level 3 is a sequence level
        // with one guard, no walls, no furniture and no health packs.
        if (endingLevel == 1)
        {
            this.objectSpawnChance = 0.0f;
            this.numberOfHealthPacks = 4;
            objective = "sequence";
        }
        else if (endingLevel == 2)
        {
            this.objectSpawnChance = 0.75f;
            this.numberOfHealthPacks = 0;
            objective = "none";
        }
        else if (endingLevel == 3)
        {
            this.numberOfHealthPacks = 0;
            this.objectSpawnChance = 0.0f;
            this.startingGuards = 1;
            this.numberOfWalls = 0;
            objective = "sequence";
        }
        // Single mode is always mirrored unless it is an ending level. Other modes are mirrored
        // one time in three. Ending levels are never mirrored.
        if (!(UnityEngine.Random.value >= 2.0f / 3.0f) && LevelControl.gameType != "single" || endingLevel != 0) mirrored = false; else mirrored = true;
        // The building runs along its longer axis. A square level picks an axis at random.
        if (levelWidth > levelHeight) vertical = false; else if (levelWidth < levelHeight) vertical = true; else if (!(UnityEngine.Random.value >= 0.5f)) vertical = true; else vertical = false;
        // Shape 0 leaves the full rectangle. Shapes 1 to 7 cut tiles out of it in the shape loop
        // below.
        shape = UnityEngine.Random.Range(0, 8);
        // Ending levels and operations that force a rectangle use shape 0. This happens before the
        // mirrored remap, which never touches 0.
        if (endingLevel != 0) shape = 0;
        if (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.forceRectangularBuilding) shape = 0;
        // Mirrored buildings move shapes 1 and 3 to 2 and 4, which cut corners in matched pairs.
        if (mirrored) if (shape == 1 || shape == 3) shape++;
        // For a width of 17, Floor(17/2) is 8, and subtracting 3 gives 5. Random.Range then
        // returns a float from 1 to 5, so the cut after Ceil is 1 to 5 tiles.
        cut = new Vector2(UnityEngine.Mathf.Ceil(UnityEngine.Random.Range(1, UnityEngine.Mathf.Floor(levelWidth / 2) - 3)), UnityEngine.Mathf.Ceil(UnityEngine.Random.Range(1, UnityEngine.Mathf.Floor(levelHeight / 2) - 3)));
        if (shape == 5)
        {
            // The centre hole's size must match the level's parity so it sits evenly. For width 17
            // and cut 3, the hole covers columns 7 to 9, with three columns on each side.
            if (cut.x % 2 != levelWidth % 2) cut.x = cut.x + 1;
            if (cut.y % 2 != levelHeight % 2) cut.y = cut.y + 1;
        }
        // Shape 6 cuts a notch in from both ends of a centred band. The band is cut.y thick on
        // horizontal buildings and cut.x thick on vertical ones, so only that value is matched to
        // the level's parity.
        if (shape == 6) if (!vertical)
            {
                if (cut.y % 2 != levelHeight % 2) cut.y = cut.y + 1;
            }
            else if (cut.x % 2 != levelWidth % 2) cut.x = cut.x + 1;
        if (shape == 7)
        {
            // Shape 7's slot is at least 3 tiles wide. It cuts up to twice the cut depth from one
            // side.
            if (!(cut.x >= 3)) cut.x = 3;
            if (!(cut.y >= 3)) cut.y = 3;
            if (vertical)
            {
                if (cut.y % 2 != levelHeight % 2) cut.y = cut.y + 1;
            }
            else if (cut.x % 2 != levelWidth % 2) cut.x = cut.x + 1;
        }
        // map starts with every entry null, and one of the two branches below must fill it.
        // roomMap starts at 0 everywhere and is filled by FloodFill.
        map = new string[levelWidth, levelHeight];
        this.roomMap = new int[levelWidth, levelHeight];
        // corner is 0 to 3 and picks which corner or side a shape cuts. 0 is the low column and
        // low row, 1 the low column and high row, 2 the high column and low row, and 3 the high
        // column and high row.
        corner = UnityEngine.Random.Range(0, 4);
        // The corner is drawn before this reseed, so it still follows the chunk seed. Ending
        // levels 1 and 3 keep the seeded sequence for the rest of the build.
        if (LevelControl.gameType == "building" || LevelControl.gameType == "campaign" || LevelControl.gameType == "operation") if (endingLevel != 1 && endingLevel != 3) UnityEngine.Random.seed = (int)(UnityEngine.Mathf.Floor(UnityEngine.Time.realtimeSinceStartup * 1000) % 1401233);
        // Challenge levels take their tiles from the challenge's map string instead of a cut
        // shape, and can generate that string first from caves.
        if (LevelControl.gameType == "challenge")
        {
            if (ChallengeControl.selectedChallenge.digCaves)
            {
                // Each of the four caves stores a centre column and a radius. Its centre row is
                // worked out from its index inside the tile loop.
                float[,] caves = new float[4, 2];
                bool inCave = false;
                bool placedStart = false;
                for (g = 0; g < 4; g++)
                {
                    // Centre columns are drawn from 3 to width - 4, which keeps each cave's middle
                    // a few tiles from the side edges. For cave 1, (1/3)^1.4 is about 0.21, so its
                    // radius comes to about 3.04.
                    caves[g, 0] = UnityEngine.Random.Range(3f, ChallengeControl.selectedChallenge.levelWidth - 4f);
                    // Cave radii grow from 2.5 to 5 along the chain. The distance check spreads their rows
                    // from 4 to 25.
                    caves[g, 1] = UnityEngine.Mathf.Lerp(2.5f, 5.0f, UnityEngine.Mathf.Pow(g / 3.0f, 1.4f));
                }
                // The string is rebuilt from empty, one character per tile in row order, in the
                // same format the parser below reads: '-' for a cave tile, '|' for rock and '='
                // for the start.
                ChallengeControl.selectedChallenge.map = string.Empty;
                for (h = 0; h < ChallengeControl.selectedChallenge.levelHeight; h++)
                {
                    for (g = 0; g < ChallengeControl.selectedChallenge.levelWidth; g++)
                    {
                        inCave = false;
                        // The inner loop breaks on the first cave that contains the tile. i then
                        // names that cave, and caveDistance holds the distance from its centre,
                        // when the start test below runs.
                        for (i = 0; i < 4; i++)
                        {
                            // Cave 0 is centred on row 4 and cave 3 on row 25. A tile 1.5 from
                            // cave 0's centre lies inside its radius of 2.5.
                            caveDistance = (new Vector2(caves[i, 0], UnityEngine.Mathf.Lerp(4, 25, UnityEngine.Mathf.Pow(i / 3.0f, 1.6f))) - new Vector2(g, h)).magnitude;
                            if (!(caveDistance >= caves[i, 1]))
                            {
                                inCave = true;
                                break;
                            }
                        }
                        if (inCave)
                        {
                            ChallengeControl.selectedChallenge.map = ChallengeControl.selectedChallenge.map + "-";
                            // The start marker goes on the first tile in cave 0 that lies within 2
                            // of its centre.
                            if (i == 0 && !(caveDistance >= 2) && !placedStart)
                            {
                                placedStart = true;
                                // The '-' just added is swapped for '=', so the start tile is
                                // still a cave tile in the parsed map.
                                ChallengeControl.selectedChallenge.map = ChallengeControl.selectedChallenge.map.Substring(0, ChallengeControl.selectedChallenge.map.Length - 1);
                                ChallengeControl.selectedChallenge.map = ChallengeControl.selectedChallenge.map + "=";
                            }
                        }
                        else ChallengeControl.selectedChallenge.map = ChallengeControl.selectedChallenge.map + "|";
                    }
                    // No newline follows the last row, so the map parser below never moves past
                    // the final row.
                    if (h < ChallengeControl.selectedChallenge.levelHeight - 1) ChallengeControl.selectedChallenge.map = ChallengeControl.selectedChallenge.map + "\n";
                }
            }
            // g and h restart at the first column and row. The parser advances g for each
            // character and h for each newline.
            g = 0;
            h = 0;
            string symbol = null;
            // With an empty map string nothing is parsed, and every map entry stays null.
            if (ChallengeControl.selectedChallenge.map != string.Empty)
            {
                for (i = 0; i < ChallengeControl.selectedChallenge.map.Length; i++)
                {
                    // Each character is one tile. A row longer than levelWidth, or more rows than
                    // levelHeight, makes map[g, h] throw IndexOutOfRangeException. An unknown
                    // character leaves its entry null but still advances g.
                    symbol = ChallengeControl.selectedChallenge.map.Substring(i, 1);
                    if (symbol == "\n")
                    {
                        h++;
                        g = 0;
                    }
                    else
                    {
                        // Map characters: '-' air, '|' wall, '+' outside, 'K' key, '=' start, '!'
                        // gadget. g is the column and h is the row.
                        if (symbol == "-") map[g, h] = "air"; else if (symbol == "|") map[g, h] = "permawall"; else if (symbol == "+") map[g, h] = "outside"; else if (symbol == "K")
                        {
                            // A key placed from the map sets key, so the later random key
                            // placement is skipped.
                            key = (GameObject)UnityEngine.Object.Instantiate(this.keyPrefab, new Vector3(g + 0.5f, 0, h + 0.5f), UnityEngine.Quaternion.identity);
                            keyPosition = new Vector2(g, h);
                            map[g, h] = "key";
                        }
                        else if (symbol == "=")
                        {
                            this.startFlag = (GameObject)UnityEngine.Object.Instantiate(this.startPrefab, new Vector3(g + 0.5f, 0, h + 0.5f), UnityEngine.Quaternion.identity);
                            // Placing the start here sets startFlag, so the random hero spawn
                            // further down is skipped.
                            this.hero = staticHero = (GameObject)UnityEngine.Object.Instantiate(this.heroPrefab, new Vector3(g + 0.5f, 0, h + 0.5f), UnityEngine.Quaternion.identity);
                            map[g, h] = "player";
                            heroSpawnPosition = new Vector2(g + 0.5f, h + 0.5f);
                        }
                        else if (symbol == "!")
                        {
                            gadgetSpots.Add(new Vector2(g, h));
                            map[g, h] = "gadget";
                        }
                        g++;
                    }
                }
            }
        }
        // Other modes fill the map from the chosen shape. Every tile starts as air, and a shape
        // only ever turns tiles to outside.
        if (LevelControl.gameType != "challenge")
        {
            for (g = 0; g < levelWidth; g++)
            {
                for (h = 0; h < levelHeight; h++)
                {
                    map[g, h] = "air";
                    // Example for shape 1 with corner 0 and cut (3, 2): tiles with a column below
                    // 3 and a row below 2 are outside, a 3 by 2 block at the origin corner.
                    if (shape == 1)
                    {
                        if (corner == 0)
                        {
                            if (!(g >= cut.x) && !(h >= cut.y)) map[g, h] = "outside";
                        }
                        else if (corner == 1)
                        {
                            if (!(g >= cut.x) && !(h < levelHeight - cut.y)) map[g, h] = "outside";
                        }
                        else if (corner == 2)
                        {
                            if (!(g < levelWidth - cut.x) && !(h >= cut.y)) map[g, h] = "outside";
                        }
                        else if (corner == 3) if (!(g < levelWidth - cut.x) && !(h < levelHeight - cut.y)) map[g, h] = "outside";
                    }
                    else if (shape == 2) if (!vertical)
                        {
                            if (corner % 2 == 0)
                            {
                                if (!(g >= cut.x) && !(h >= cut.y)) map[g, h] = "outside";
                                if (!(g < levelWidth - cut.x) && !(h >= cut.y)) map[g, h] = "outside";
                            }
                            else
                            {
                                if (!(g >= cut.x) && !(h < levelHeight - cut.y)) map[g, h] = "outside";
                                if (!(g < levelWidth - cut.x) && !(h < levelHeight - cut.y)) map[g, h] = "outside";
                            }
                        }
                        else if (corner % 2 == 0)
                        {
                            if (!(g >= cut.x) && !(h >= cut.y)) map[g, h] = "outside";
                            if (!(g >= cut.x) && !(h < levelHeight - cut.y)) map[g, h] = "outside";
                        }
                        else
                        {
                            if (!(g < levelWidth - cut.x) && !(h >= cut.y)) map[g, h] = "outside";
                            if (!(g < levelWidth - cut.x) && !(h < levelHeight - cut.y)) map[g, h] = "outside";
                        }
                    else if (shape == 3) if (corner % 2 == 0)
                        {
                            if (!(g >= cut.x) && !(h >= cut.y)) map[g, h] = "outside";
                            if (!(g < levelWidth - cut.x) && !(h < levelHeight - cut.y)) map[g, h] = "outside";
                        }
                        else
                        {
                            if (!(g < levelWidth - cut.x) && !(h >= cut.y)) map[g, h] = "outside";
                            if (!(g >= cut.x) && !(h < levelHeight - cut.y)) map[g, h] = "outside";
                        }
                    else if (shape == 4)
                    {
                        if (!(g >= cut.x) && !(h >= cut.y)) map[g, h] = "outside";
                        if (!(g >= cut.x) && !(h < levelHeight - cut.y)) map[g, h] = "outside";
                        if (!(g < levelWidth - cut.x) && !(h >= cut.y)) map[g, h] = "outside";
                        if (!(g < levelWidth - cut.x) && !(h < levelHeight - cut.y)) map[g, h] = "outside";
                    }
                    else if (shape == 5)
                    {
                        center = new Vector2(levelWidth / 2.0f, levelHeight / 2.0f);
                        if (!(g < center.x - cut.x / 2.0f) && !(g >= center.x + cut.x / 2.0f) && !(h < center.y - cut.y / 2.0f) && !(h >= center.y + cut.y / 2.0f)) map[g, h] = "outside";
                    }
                    else if (shape == 6)
                    {
                        center = new Vector2(levelWidth / 2.0f, levelHeight / 2.0f);
                        if (!vertical)
                        {
                            if (!(h < center.y - cut.y / 2.0f) && !(h >= center.y + cut.y / 2.0f)) if (g < cut.x || !(g < levelWidth - cut.x)) map[g, h] = "outside";
                        }
                        else if (!(g < center.x - cut.x / 2.0f) && !(g >= center.x + cut.x / 2.0f)) if (h < cut.y || !(h < levelHeight - cut.y)) map[g, h] = "outside";
                    }
                    else if (shape == 7)
                    {
                        center = new Vector2(levelWidth / 2.0f, levelHeight / 2.0f);
                        if (vertical)
                        {
                            if (!(h < center.y - cut.y / 2.0f) && !(h >= center.y + cut.y / 2.0f)) if (corner % 2 == 0)
                                {
                                    if (!(g <= cut.x * 2)) map[g, h] = "outside";
                                }
                                else if (!(g >= levelWidth - cut.x * 2)) map[g, h] = "outside";
                        }
                        else if (!(g < center.x - cut.x / 2.0f) && !(g >= center.x + cut.x / 2.0f)) if (corner % 2 == 0)
                            {
                                if (!(h <= cut.y * 2)) map[g, h] = "outside";
                            }
                            else if (!(h >= levelHeight - cut.y * 2)) map[g, h] = "outside";
                    }
                }
            }
        }
        // Air tiles are listed column by column here. After the shuffle, only openTiles is used.
        this.unshuffledOpenTiles = new List<Vector2>();
        openTiles = new List<Vector2>();
        nonRoadTiles = new List<Vector2>();
        g = 0;
        for (; g < levelWidth; g++)
        {
            h = 0;
            for (; h < levelHeight; h++) if (map[g, h] == "air") this.unshuffledOpenTiles.Add(new Vector2(g, h));
        }
        // This shuffles the list. The loop body picks a random index first, then the increment
        // clause moves that tile to openTiles. The earlier value of g is never used.
        for (; this.unshuffledOpenTiles.Count != 0; openTiles.Add(this.unshuffledOpenTiles[g]), this.unshuffledOpenTiles.RemoveAt(g))
        { g = UnityEngine.Random.Range(0, this.unshuffledOpenTiles.Count); }
        // Challenge maps already contain their walls. Otherwise the boss floor gets its own wall
        // layout, and other levels get walls from the plain routine or the mirrored one, which
        // also takes the building's orientation.
        if (LevelControl.gameType != "challenge") if (endingLevel == 2) makeBossPermawalls(); else if (!mirrored) makePermawalls((int)this.numberOfWalls); else makeMirroredPermawalls((int)this.numberOfWalls, vertical);
        List<Vector2> neighbours = null;
        List<Vector2> diagonals = null;
        Quaternion wallRotation = default(Quaternion);
        GameObject wallPrefab = null;
        Vector3 wallDoodadPosition;
        Vector3 wallDoodadAngles;
        for (g = 0; g < levelWidth; g++)
        {
            // The boss floor gets no wall meshes, because its permawalls turn back into air after
            // furniture placement.
            for (h = 0; h < levelHeight; h++) if (endingLevel != 2) if (map[g, h] == "permawall")
                    {
                        neighbours = new List<Vector2>();
                        diagonals = new List<Vector2>();
                        wallRotation = UnityEngine.Quaternion.identity;
                        for (i = 0; i < 4; i++)
                        {
                            // i steps through the four orthogonal directions: right, left, up and
                            // down in map coordinates.
                            if (i == 0) tile = new Vector2(1, 0); else if (i == 1) tile = new Vector2(-1, 0); else if (i == 2) tile = new Vector2(0, 1); else if (i == 3) tile = new Vector2(0, -1);
                            if (!(g + tile.x < 0) && !(g + tile.x >= levelWidth) && !(h + tile.y < 0) && !(h + tile.y >= levelHeight) && map[(int)(g + tile.x), (int)(h + tile.y)] == "permawall") neighbours.Add(tile);
                        }
                        for (i = 0; i < neighbours.Count; i++)
                        {
                            k = i + 1;
                            // Two perpendicular in-bounds neighbours always give an in-bounds
                            // diagonal, so this index needs no bounds check. Opposite neighbours
                            // sum to zero and are skipped.
                            for (; k < neighbours.Count; k++) if (neighbours[i] + neighbours[k] != Vector2.zero) if (map[(int)(g + neighbours[i].x + neighbours[k].x), (int)(h + neighbours[i].y + neighbours[k].y)] == "permawall") diagonals.Add(neighbours[i] + neighbours[k]);
                        }
                        // The piece depends on the wall neighbours: none gives a single block, a
                        // straight run gives a line, two at a right angle give a corner, three
                        // give a T, four give a cross. A filled diagonal turns a corner, T or
                        // cross back into a plain block so solid wall areas do not show joints.
                        if (neighbours.Count == 0) wallPrefab = this.permawallPrefab; else if (neighbours.Count == 1)
                        {
                            wallPrefab = this.permawallLinePrefab;
                            // The line prefab is turned a quarter when its neighbour is to the
                            // left or right, so that it runs along the row.
                            if (neighbours[0].x != 0) wallRotation = UnityEngine.Quaternion.Euler(0, 90, 0);
                        }
                        else if (neighbours.Count == 2) if (neighbours[0] + neighbours[1] == Vector2.zero)
                            {
                                wallPrefab = this.permawallLinePrefab;
                                if (neighbours[0].x != 0) wallRotation = UnityEngine.Quaternion.Euler(0, 90, 0);
                            }
                            else if (diagonals.Count > 0) wallPrefab = this.permawallPrefab; else
                            {
                                wallPrefab = this.permawallCornerPrefab;
                                // The corner faces the sum of its two neighbours. For neighbours
                                // (1,0) and (0,1), atan2(1,-1) is 135 degrees, which becomes a
                                // rotation of 0.
                                angle = UnityEngine.Mathf.Atan2(neighbours[0].y + neighbours[1].y, -(neighbours[0].x + neighbours[1].x)) * 180 / 3.1415927f;
                                wallRotation = UnityEngine.Quaternion.Euler(0, UnityEngine.Mathf.Round(angle - 135), 0);
                            }
                        else if (neighbours.Count == 3) if (diagonals.Count > 0) wallPrefab = this.permawallPrefab; else
                            {
                                wallPrefab = this.permawallTPrefab;
                                // The T faces its three-way sum. For (1,0), (-1,0), (0,1) the sum
                                // is (0,1), atan2 gives 90 degrees, and the rotation is 270.
                                angle = UnityEngine.Mathf.Atan2(neighbours[0].y + neighbours[1].y + neighbours[2].y, -(neighbours[0].x + neighbours[1].x + neighbours[2].x)) * 180 / 3.1415927f;
                                wallRotation = UnityEngine.Quaternion.Euler(0, UnityEngine.Mathf.Round(angle + 180), 0);
                            }
                        else if (neighbours.Count == 4) if (diagonals.Count == 0) wallPrefab = this.permawallCrossPrefab; else wallPrefab = this.permawallPrefab;
                        // Walls stand at y 1, centred on their tile, and take layer 0 of
                        // tileObjects.
                        tileObjects[g, h, 0] = (GameObject)UnityEngine.Object.Instantiate(wallPrefab, new Vector3(g + 0.5f, 1, h + 0.5f), wallRotation);
                        // children is reused for the new wall's transforms, where doodad markers
                        // are found by name.
                        children = tileObjects[g, h, 0].GetComponentsInChildren<Transform>();
                        // A wall doodad only appears on a side of the wall facing a non-wall tile.
                        // It is found by stepping one tile in the marker's direction from the wall
                        // centre.
                        for (i = 0; i < children.Length; i++) if (children[i].gameObject.name == "Wall Doodad") if (!this.checkWallTile(new Vector2(g, h) + (new Vector2(children[i].position.x, children[i].position.z) - new Vector2(tileObjects[g, h, 0].transform.position.x, tileObjects[g, h, 0].transform.position.z)).normalized, map) && !(UnityEngine.Random.value >= this.wallDoodadSpawnChance))
                                    {
                                        doodad = (GameObject)UnityEngine.Object.Instantiate(this.wallDoodads[UnityEngine.Random.Range(0, this.wallDoodads.Length)], children[i].position, UnityEngine.Quaternion.identity);
                                        wallDoodadPosition = doodad.transform.position;
                                        // Each doodad is raised or lowered by up to 0.2, so a row
                                        // of them does not sit at one height.
                                        wallDoodadPosition.y = wallDoodadPosition.y + UnityEngine.Random.Range(-0.2f, 0.2f);
                                        doodad.transform.position = wallDoodadPosition;
                                        doodad.transform.parent = tileObjects[g, h, 0].transform;
                                        // The doodad is turned to face away from the wall centre,
                                        // using its local offset. It gets a random height and a
                                        // tilt of up to 15 degrees.
                                        angle = UnityEngine.Mathf.Atan2(-doodad.transform.localPosition.z, doodad.transform.localPosition.x) * 180 / 3.1415927f;
                                        wallDoodadAngles = doodad.transform.localEulerAngles;
                                        wallDoodadAngles.y = angle + 90;
                                        doodad.transform.localEulerAngles = wallDoodadAngles;
                                        wallDoodadAngles = doodad.transform.localEulerAngles;
                                        wallDoodadAngles.z = UnityEngine.Random.Range(-15.0f, 15.0f);
                                        doodad.transform.localEulerAngles = wallDoodadAngles;
                                    }
                        // Combining comes after the doodads are parented, so they merge into the
                        // wall's mesh.
                        tileObjects[g, h, 0].AddComponent(typeof(CombineChildren));
                        tileObjects[g, h, 0].AddComponent(typeof(NoShadows));
                        tileObjects[g, h, 0].transform.parent = this.obstacleContainer.transform;
                    }
        }
        this.allDoors = new List<Door>();
        Door door = null;
        for (g = 0; g < levelWidth; g++)
        {
            // Door detection runs over every non-wall tile only after all walls exist, so doors
            // follow the finished wall layout.
            for (h = 0; h < levelHeight; h++) if (!this.checkWallTile(new Vector2(g, h), map))
                {
                    // A one-wide horizontal gap between walls becomes a door. At least one
                    // diagonal must be open, so a tile walled on every side is not a door.
                    if (this.checkWallTile(new Vector2(g + 1, h), map) && this.checkWallTile(new Vector2(g - 1, h), map)) if (!this.checkWallTile(new Vector2(g + 1, h + 1), map) || !this.checkWallTile(new Vector2(g + 1, h - 1), map) || !this.checkWallTile(new Vector2(g - 1, h + 1), map) || !this.checkWallTile(new Vector2(g - 1, h - 1), map))
                        {
                            door = new Door();
                            door.position = new Vector2(g, h);
                            door.direction = Vector2.right;
                            door.length = 1;
                            this.allDoors.Add(door);
                            map[g, h] = "door";
                        }
                    // This is the same test turned a quarter. Walls above and below, with an open
                    // diagonal, make a door running along the column.
                    if (this.checkWallTile(new Vector2(g, h + 1), map) && this.checkWallTile(new Vector2(g, h - 1), map)) if (!this.checkWallTile(new Vector2(g + 1, h + 1), map) || !this.checkWallTile(new Vector2(g - 1, h + 1), map) || !this.checkWallTile(new Vector2(g + 1, h - 1), map) || !this.checkWallTile(new Vector2(g - 1, h - 1), map))
                        {
                            door = new Door();
                            door.position = new Vector2(g, h);
                            door.direction = Vector2.up;
                            door.length = 1;
                            this.allDoors.Add(door);
                            map[g, h] = "door";
                        }
                    // Two-wide gaps become a single door of length 2 that covers both tiles.
                    if (!this.checkWallTile(new Vector2(g + 1, h), map) && this.checkWallTile(new Vector2(g + 2, h), map) && this.checkWallTile(new Vector2(g - 1, h), map)) if (!this.checkWallTile(new Vector2(g + 2, h + 1), map) || !this.checkWallTile(new Vector2(g + 2, h - 1), map) || !this.checkWallTile(new Vector2(g - 1, h + 1), map) || !this.checkWallTile(new Vector2(g - 1, h - 1), map))
                        {
                            door = new Door();
                            door.position = new Vector2(g, h);
                            door.direction = Vector2.right;
                            door.length = 2;
                            this.allDoors.Add(door);
                            map[g, h] = "door";
                            map[g + 1, h] = "door";
                        }
                    // This is the two-wide test along the column. Both tiles of the gap are
                    // labelled door.
                    if (!this.checkWallTile(new Vector2(g, h + 1), map) && this.checkWallTile(new Vector2(g, h + 2), map) && this.checkWallTile(new Vector2(g, h - 1), map)) if (!this.checkWallTile(new Vector2(g + 1, h + 2), map) || !this.checkWallTile(new Vector2(g - 1, h + 2), map) || !this.checkWallTile(new Vector2(g + 1, h - 1), map) || !this.checkWallTile(new Vector2(g - 1, h - 1), map))
                        {
                            door = new Door();
                            door.position = new Vector2(g, h);
                            door.direction = Vector2.up;
                            door.length = 2;
                            this.allDoors.Add(door);
                            map[g, h] = "door";
                            map[g, h + 1] = "door";
                        }
                }
        }
        // Rooms are numbered by flood fill over the roomless tiles. roomMap records each tile's
        // room index, and allRooms holds one Room per index.
        this.allRooms = new List<Room>();
        List<Vector2> roomlessTiles = new List<Vector2>();
        for (g = 0; g < levelWidth; g++)
        {
            for (h = 0; h < levelHeight; h++)
            {
                if (map[g, h] == "air")
                {
                    // Only plain air becomes roomless. Door tiles are still marked "door" here, so
                    // no room fill includes them.
                    map[g, h] = "roomless";
                    roomlessTiles.Add(new Vector2(g, h));
                }
            }
        }
        int roomIndex = 0;
        List<Vector2> roomTiles = null;
        int fillAttempts = 0;
        // At most 50 rooms are filled. Tiles left roomless keep roomMap 0 and so belong to the
        // first room.
        while (roomlessTiles.Count > 0 && fillAttempts < 50)
        {
            fillAttempts++;
            // Each fill starts from a random tile that no room has claimed yet, so the room
            // numbers depend on the draw order.
            tile = roomlessTiles[UnityEngine.Random.Range(0, roomlessTiles.Count)];
            roomTiles = this.FloodFill(tile, roomIndex);
            // Every tile FloodFill returns must still be in roomlessTiles. If it is not, IndexOf
            // gives -1 and RemoveAt throws.
            for (g = 0; g < roomTiles.Count; g++) roomlessTiles.RemoveAt(roomlessTiles.IndexOf(roomTiles[g]));
            // Every Room is built from availableObstacles, and later furniture picks come from its
            // furniturePieces.
            this.allRooms.Add(new Room(this.availableObstacles));
            roomIndex++;
        }
        for (g = 0; g < levelWidth; g++)
        {
            // Doors become air again once rooms are numbered, so later placement can use them.
            for (h = 0; h < levelHeight; h++) if (map[g, h] == "door") map[g, h] = "air";
        }
        // startFlag is still null unless a challenge map placed a start tile.
        if (this.startFlag == null)
        {
            if (endingLevel == 1 || endingLevel == 3)
            {
                // Ending levels 1 and 3 spawn the hero at (3,8). That tile must be in openTiles,
                // or the RemoveAt below fails.
                heroSpawnPosition = new Vector2(3, 8);
                h = openTiles.IndexOf(heroSpawnPosition);
                heroSpawnPosition += new Vector2(0.5f, 0.5f);
            }
            else if (endingLevel == 2)
            {
                bool found = false;
                // The boss level spawns the hero on the open tile with the highest row, taking the
                // highest column within that row.
                for (i = levelHeight - 1; i >= 0; i--)
                {
                    for (g = levelWidth - 1; g >= 0; g--)
                    {
                        if (openTiles.IndexOf(new Vector2(g, i)) != -1)
                        {
                            h = openTiles.IndexOf(new Vector2(g, i));
                            heroSpawnPosition = openTiles[h] + new Vector2(0.5f, 0.5f);
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                }
            }
            else
            {
                // openTiles is already shuffled, so a random index is one more random choice of
                // open tile.
                h = UnityEngine.Random.Range(0, openTiles.Count);
                heroSpawnPosition = openTiles[h] + new Vector2(0.5f, 0.5f);
            }
            // The hero's tile leaves openTiles and is labelled player, so nothing else spawns on
            // it and it gets no floor or ceiling piece later.
            openTiles.RemoveAt(h);
            this.startFlag = (GameObject)UnityEngine.Object.Instantiate(this.startPrefab, new Vector3(heroSpawnPosition.x, 0, heroSpawnPosition.y), UnityEngine.Quaternion.identity);
            this.hero = staticHero = (GameObject)UnityEngine.Object.Instantiate(this.heroPrefab, new Vector3(heroSpawnPosition.x, 0, heroSpawnPosition.y), UnityEngine.Quaternion.identity);
            map[(int)heroSpawnPosition.x, (int)heroSpawnPosition.y] = "player";
        }
        Transform pad = null;
        sequenceTargets = new List<Transform>();
        if (objective == "sequence")
        {
            SequenceLayout layout = null;
            // Challenges and operations use their fixed length unless it is -1. In that case, and
            // in other modes, Random.Range(3, 6) gives 3, 4 or 5 pads.
            if (LevelControl.gameType == "challenge") if (ChallengeControl.selectedChallenge.sequenceLength != -1) sequenceLength = ChallengeControl.selectedChallenge.sequenceLength; else sequenceLength = UnityEngine.Random.Range(3, 6);
            else if (LevelControl.gameType == "operation") if (ChallengeControl.selectedOperation.cLevel.sequenceLength != -1) sequenceLength = ChallengeControl.selectedOperation.cLevel.sequenceLength; else sequenceLength = UnityEngine.Random.Range(3, 6);
            else sequenceLength = UnityEngine.Random.Range(3, 6);
            // Ending levels 1 and 3 use one fixed pad at (13, 8) and skip the trials.
            if (endingLevel == 1 || endingLevel == 3)
            {
                layout = new SequenceLayout();
                layout.myPositions = new List<Vector2>();
                layout.myPositions.Add(new Vector2(13, 8));
                sequenceLength = 1;
            }
            else
            {
                List<Vector2> picked = null;
                List<SequenceLayout> layouts = new List<SequenceLayout>();
                float pathLength = 0;
                Vector2 from = default(Vector2);
                Vector2 to = default(Vector2);
                // Twenty candidate pad sets are drawn, and each is scored by the paths between its
                // pads and the hero's start tile.
                for (i = 0; i < 20; i++)
                {
                    picked = new List<Vector2>();
                    this.sequenceSpawnPositions = new List<Vector2>();
                    for (g = 0; g < sequenceLength; g++)
                    {
                        // Trial tiles are removed while drawing so one trial never repeats a tile.
                        // They are put back afterward so each trial draws from the full pool.
                        h = UnityEngine.Random.Range(0, openTiles.Count);
                        keyPosition = openTiles[h] + new Vector2(0.5f, 0.5f);
                        this.sequenceSpawnPositions.Add(openTiles[h]);
                        picked.Add(openTiles[h]);
                        openTiles.RemoveAt(h);
                    }
                    for (g = 0; g < picked.Count; g++) openTiles.Add(picked[g]);
                    layout = new SequenceLayout();
                    layout.fitness = 0;
                    for (g = sequenceLength; g >= 0; g--)
                    {
                        // The legs run hero to last pad, then each pad to the one before, then the
                        // first pad back to the hero. An unreachable leg counts as 15.
                        if (g == 0) to = new Vector2(UnityEngine.Mathf.Floor(heroSpawnPosition.x), UnityEngine.Mathf.Floor(heroSpawnPosition.y)); else to = this.sequenceSpawnPositions[g - 1];
                        if (g == sequenceLength) from = new Vector2(UnityEngine.Mathf.Floor(heroSpawnPosition.x), UnityEngine.Mathf.Floor(heroSpawnPosition.y)); else from = this.sequenceSpawnPositions[g];
                        // FastPath returns a list of steps, and its count is the leg length.
                        // Example with three pads: legs of 6, 8 and 4 plus one unreachable leg
                        // counted as 15 sum to 33, and 33 / 4 gives a fitness of 8.25.
                        pathLength = Pathfinding.FastPath(from, to).Count;
                        if (pathLength == 0) pathLength = 15;
                        layout.fitness = layout.fitness + pathLength;
                    }
                    // Fitness is the average leg length over sequenceLength + 1 legs.
                    layout.fitness = layout.fitness / (sequenceLength + 1);
                    // Each trial made a new list at its start, so every layout keeps its own
                    // positions.
                    layout.myPositions = this.sequenceSpawnPositions;
                    layouts.Add(layout);
                }
                // CompareSequences decides the order, and the index picked below depends on it.
                layouts.Sort(this.CompareSequences);
                // Of the 20 trials, the one at index floor(20 * 0.6) = 12 after sorting is used.
                layout = layouts[(int)UnityEngine.Mathf.Floor(layouts.Count * 0.6f)];
            }
            // The chosen positions are floored and stored again, and each is taken out of
            // openTiles if it is still there.
            this.sequenceSpawnPositions = new List<Vector2>();
            for (g = 0; g < sequenceLength; g++)
            {
                pad = ((GameObject)UnityEngine.Object.Instantiate(this.sequencePadPrefab, new Vector3(layout.myPositions[g].x + 0.5f, 0, layout.myPositions[g].y + 0.5f), UnityEngine.Quaternion.identity)).transform;
                this.sequenceSpawnPositions.Add(new Vector2(UnityEngine.Mathf.Floor(layout.myPositions[g].x), UnityEngine.Mathf.Floor(layout.myPositions[g].y)));
                h = openTiles.IndexOf(layout.myPositions[g]);
                if (h != -1) openTiles.RemoveAt(h);
                // Pad tiles are labelled sequence so traps and furniture skip them. They become
                // air again near the end.
                map[(int)layout.myPositions[g].x, (int)layout.myPositions[g].y] = "sequence";
                sequenceTargets.Add(pad);
                // The pad placed last is set to "red".
                if (g == sequenceLength - 1)
                {
                    ((SequencePadControl)pad.GetComponent(typeof(SequencePadControl))).mode = "red";
                    TutorialControl.ShowTutorial("sequence start", pad);
                }
            }
        }
        if (objective == "key" && key == null)
        {
            // Ending levels put the key at (13, 8). That tile must be in openTiles, or
            // RemoveAt(-1) throws.
            if (endingLevel == 1 || endingLevel == 3)
            {
                keyPosition = new Vector2(13, 8);
                h = openTiles.IndexOf(keyPosition);
                keyPosition += new Vector2(0.5f, 0.5f);
            }
            else
            {
                h = UnityEngine.Random.Range(0, openTiles.Count);
                keyPosition = openTiles[h] + new Vector2(0.5f, 0.5f);
            }
            openTiles.RemoveAt(h);
            key = (GameObject)UnityEngine.Object.Instantiate(this.keyPrefab, new Vector3(keyPosition.x, 0, keyPosition.y), UnityEngine.Quaternion.identity);
            map[(int)keyPosition.x, (int)keyPosition.y] = "key";
        }
        // The first ending level also gets a gate at (8.5, 8.5), turned -90 about x.
        if (endingLevel == 1)
        {
            Vector3 gatePosition = new Vector3(8.5f, 0, 8.5f);
            UnityEngine.Object.Instantiate(this.endingGatePrefab, gatePosition, UnityEngine.Quaternion.Euler(-90, 0, 0));
        }
        // The hero's script and the camera are linked once the hero exists, whether it came from a
        // map or from a random spawn.
        heroScript = (PlayerControl)this.hero.GetComponent(typeof(PlayerControl));
        heroScript.cameraScript = this.cameraScript;
        this.cameraScript.target = this.hero.transform;
        List<int> usedColumns = null;
        List<int> usedRows = null;
        string enemyType = null;
        List<string> trapTypes = null;
        // In challenge and single modes trapTypes stays null, because enemies there are read from
        // the challenge's own list.
        if (LevelControl.gameType != "challenge" && LevelControl.gameType != "operation") trapTypes = UnlockControl.GetUnlockedTraps();
        if (LevelControl.gameType == "operation")
        {
            string enemyString = null;
            if (ChallengeControl.selectedOperation.cLevel.enemyString != string.Empty)
            {
                if (ChallengeControl.selectedOperation.cLevel.enemyString == "t")
                {
                    // With "t", the enemy string names every letter except s, and the unlocked
                    // list is used. The filter below therefore removes guards and keeps the other
                    // unlocked traps.
                    enemyString = "lwfbo";
                    trapTypes = UnlockControl.GetUnlockedTraps();
                }
                else
                {
                    trapTypes = UnlockControl.GetAllTraps();
                    enemyString = ChallengeControl.selectedOperation.cLevel.enemyString;
                }
                // Each trap type is kept only if its letter is in enemyString. After a removal, g
                // steps back so that the next entry, now at the same index, is not skipped.
                // Example: "so" keeps guard and spotlight and removes the rest.
                for (g = 0; g < trapTypes.Count; g++) if (trapTypes[g] == "guard")
                    {
                        if (enemyString.IndexOf("s") == -1)
                        {
                            trapTypes.RemoveAt(g);
                            g--;
                        }
                    }
                    else if (trapTypes[g] == "easy laser" || trapTypes[g] == "hard laser")
                    {
                        if (enemyString.IndexOf("l") == -1)
                        {
                            trapTypes.RemoveAt(g);
                            g--;
                        }
                    }
                    else if (trapTypes[g] == "easy wall" || trapTypes[g] == "hard wall")
                    {
                        if (enemyString.IndexOf("w") == -1)
                        {
                            trapTypes.RemoveAt(g);
                            g--;
                        }
                    }
                    else if (trapTypes[g] == "easy floor" || trapTypes[g] == "hard floor")
                    {
                        if (enemyString.IndexOf("f") == -1)
                        {
                            trapTypes.RemoveAt(g);
                            g--;
                        }
                    }
                    else if (trapTypes[g] == "thief")
                    {
                        if (enemyString.IndexOf("b") == -1)
                        {
                            trapTypes.RemoveAt(g);
                            g--;
                        }
                    }
                    else if (trapTypes[g] == "spotlight")
                    {
                        if (enemyString.IndexOf("o") == -1)
                        {
                            trapTypes.RemoveAt(g);
                            g--;
                        }
                    }
            }
            else trapTypes = UnlockControl.GetUnlockedTraps();
        }
        if (LevelControl.gameType == "campaign")
        {
            // A campaign floor becomes a special level when the number of completed buildings is
            // even. The campaign counts it and the building is marked.
            if (endingLevel == 0 && LevelControl.cCampaign.buildingsCompleted % 2 == 0)
            {
                LevelControl.cCampaign.levelsSinceSpecial = 0;
                this.specialLevel = true;
                LevelControl.cBuilding.specialLevelUsed = true;
                LevelControl.cCampaign.specialLevels = LevelControl.cCampaign.specialLevels + 1;
                this.startingGuards = (int)UnityEngine.Mathf.Ceil(this.startingGuards * UnityEngine.Random.Range(0.9f, 1.2f));
                // Special campaign levels take guards out of the random enemy pool. The guard
                // count is scaled by 0.9 to 1.2 and rounded up.
                trapTypes.RemoveAt(trapTypes.IndexOf("guard"));
            }
            // levelsSinceSpecial counts ordinary campaign floors since the last special one. A
            // special floor resets it to 0 above.
            if (!this.specialLevel) LevelControl.cCampaign.levelsSinceSpecial = LevelControl.cCampaign.levelsSinceSpecial + 1;
            // Until the guard tutorial has been read, ordinary campaign floors have one enemy.
            if (!this.specialLevel && endingLevel == 0 && !TutorialControl.HasReadTutorial("guard")) this.startingGuards = 1;
        }
        // The spotlight registry is emptied before new spotlights are spawned.
        SpotlightControl.allSpotlights = new List<SpotlightControl>();
        int guardCount = 0;
        int floorTrapCount = 0;
        List<EnemyLayout> enemyLayouts = new List<EnemyLayout>();
        List<EnemyPosition> positions = null;
        List<Vector2> takenTiles = null;
        EnemyPosition enemyPosition = null;
        EnemyLayout enemyLayout = null;
        int attempt;
        int wallAttempts;
        int pairs;
        int pathCount = 0;
        // Five enemy layouts are drawn and scored, and only the chosen one is spawned afterward.
        // Each attempt starts with empty tracking lists and returns its tiles to openTiles at the
        // end.
        for (attempt = 0; attempt < 5; attempt++)
        {
            tileTrapCount = 0;
            guardCount = 0;
            floorTrapCount = 0;
            positions = new List<EnemyPosition>();
            takenTiles = new List<Vector2>();
            usedColumns = new List<int>();
            usedRows = new List<int>();
            // There is one pass per starting enemy. A laser adds two positions, and a floor trap
            // adds two trap patches instead of a position.
            for (g = 0; g < this.startingGuards; g++)
            {
                // Once half the guard count (rounded up) has been reached, rolls start at 0.1767.
                // This keeps later picks out of the guard band.
                if (!(guardCount >= UnityEngine.Mathf.Ceil(this.startingGuards / 2.0f))) roll = UnityEngine.Random.value; else roll = UnityEngine.Random.Range(0.17666666f, 1.0f);
                // In challenge and single modes enemy g is read by position from the challenge's
                // list. Elsewhere a type is drawn from trapTypes. Either way, the next lines
                // replace the roll with a value inside that type's band.
                if (LevelControl.gameType == "challenge" || LevelControl.gameType == "single") enemyType = ChallengeControl.selectedChallenge.enemies[g]; else enemyType = trapTypes[UnityEngine.Random.Range(0, trapTypes.Count)];
                if (endingLevel == 3) enemyType = "guard";
                // A fixed enemy type overrides the roll with a value inside its band. The bands
                // are: guard below 1/6, laser 1/6 to 1/3, floor trap 1/3 to 1/2, sliding wall 1/2
                // to 2/3, spotlight 2/3 to 5/6, thief above that.
                if (enemyType == "guard") roll = 0; else if (enemyType == "easy laser") roll = 0.17666666f; else if (enemyType == "hard laser") roll = 0.17666666f; else if (enemyType == "easy wall") roll = 0.51f; else if (enemyType == "hard wall") roll = 0.51f; else if (enemyType == "easy floor") roll = 0.34333333f; else if (enemyType == "hard floor") roll = 0.34333333f; else if (enemyType == "spotlight") roll = 0.6766667f; else if (enemyType == "thief") roll = 0.99f;
                // In ordinary modes that are not special levels, the first third of the count
                // (rounded up) is forced to be guards. Otherwise a roll below 1/6 makes a guard
                // everywhere except the tutorial.
                if (!(g >= UnityEngine.Mathf.Ceil(this.startingGuards / 3.0f)) && LevelControl.gameType != "challenge" && (LevelControl.gameType != "operation" || trapTypes.IndexOf("guard") != -1) && LevelControl.gameType != "single" && !this.specialLevel || !(roll >= 0.16666667f) && LevelControl.gameType != "tutorial")
                {
                    guardCount++;
                    attempts = 0;
                    // Ending level 3 always puts its single guard on (8, 8). That tile must be in
                    // openTiles for RemoveAt to work.
                    if (endingLevel == 3) { tile = new Vector2(8, 8); h = openTiles.IndexOf(tile); } else
                    {
                        h = UnityEngine.Random.Range(0, openTiles.Count);
                        tile = openTiles[h];
                    }
                    openTiles.RemoveAt(h);
                    takenTiles.Add(tile);
                    enemyPosition = new EnemyPosition();
                    enemyPosition.position = tile;
                    enemyPosition.type = "guard";
                    positions.Add(enemyPosition);
                }
                else if (!(roll >= 0.33333334f))
                {
                    // A laser takes two tiles. Each is stored as its own laser position and
                    // counted in the pair scoring.
                    for (i = 0; i < 2; i++)
                    {
                        h = UnityEngine.Random.Range(0, openTiles.Count);
                        tile = openTiles[h];
                        openTiles.RemoveAt(h);
                        takenTiles.Add(tile);
                        enemyPosition = new EnemyPosition();
                        enemyPosition.position = tile;
                        enemyPosition.type = "laser";
                        positions.Add(enemyPosition);
                    }
                }
                else if (!(roll >= 0.5f)) if (g < this.startingGuards - 1)
                    {
                        floorTrapCount++;
                        tileTrapCount += 2;
                    }
                    else if (floorTrapCount < this.startingGuards - 1 || LevelControl.gameType != "campaign") tileTrapCount += 2;
                    else
                    {
                        for (i = 0; i < 2; i++)
                        {
                            h = UnityEngine.Random.Range(0, openTiles.Count);
                            tile = openTiles[h];
                            openTiles.RemoveAt(h);
                            takenTiles.Add(tile);
                            enemyPosition = new EnemyPosition();
                            enemyPosition.position = tile;
                            enemyPosition.type = "laser";
                            positions.Add(enemyPosition);
                        }
                    }
                else if (!(roll >= 2.0f / 3.0f))
                {
                    // This loop runs once, because a sliding wall takes one tile.
                    for (i = 0; i < 1; i++)
                    {
                        wallAttempts = 0;
                        for (; ; )
                        {
                            wallAttempts++;
                            blocked = false;
                            h = UnityEngine.Random.Range(0, openTiles.Count);
                            tile = openTiles[h];
                            // Sliding walls avoid rows and columns already used by another wall,
                            // and avoid tiles between two walls. After 20 tries the last tile
                            // drawn is taken anyway.
                            if (usedColumns.IndexOf((int)tile.x) != -1) blocked = true; else if (usedRows.IndexOf((int)tile.y) != -1) blocked = true;
                            if (this.checkWallTile(tile + Vector2.right, map) && this.checkWallTile(tile - Vector2.right, map)) blocked = true;
                            if (this.checkWallTile(tile + Vector2.up, map) && this.checkWallTile(tile - Vector2.up, map)) blocked = true;
                            if (blocked != true || wallAttempts >= 20)
                            {
                                break;
                            }
                        }
                        // The row and column are recorded even when the tile was taken after 20
                        // blocked tries.
                        usedColumns.Add((int)tile.x);
                        usedRows.Add((int)tile.y);
                        openTiles.RemoveAt(h);
                        takenTiles.Add(tile);
                        enemyPosition = new EnemyPosition();
                        enemyPosition.position = tile;
                        enemyPosition.type = "wall";
                        positions.Add(enemyPosition);
                    }
                }
                else if (!(roll >= 0.8333333f))
                {
                    attempts = 0;
                    do
                    {
                        attempts++;
                        blocked = false;
                        h = UnityEngine.Random.Range(0, openTiles.Count);
                        tile = openTiles[h];
                        // A spotlight needs a 3x3 block with no wall and is dropped after 20
                        // failed tries. Its tile stays in openTiles and is not marked on the map.
                        if (this.checkWallTile(tile, map)) blocked = true;
                        // continue in a do-while jumps to the while test, so a tile that is itself
                        // a wall still counts as one attempt.
                        if (blocked) continue;
                        for (i = (int)(tile.x - 1); i <= tile.x + 1; i++)
                        {
                            for (k = (int)(tile.y - 1); k <= tile.y + 1; k++) if (this.checkWallTile(new Vector2(i, k), map)) blocked = true;
                        }
                    }
                    while (blocked == true && attempts < 20);
                    if (attempts < 20)
                    {
                        enemyPosition = new EnemyPosition();
                        enemyPosition.position = tile;
                        enemyPosition.type = "spotlight";
                        positions.Add(enemyPosition);
                    }
                }
                else
                {
                    h = UnityEngine.Random.Range(0, openTiles.Count);
                    tile = openTiles[h];
                    openTiles.RemoveAt(h);
                    takenTiles.Add(tile);
                    enemyPosition = new EnemyPosition();
                    enemyPosition.position = tile;
                    enemyPosition.type = "thief";
                    positions.Add(enemyPosition);
                }
            }
            // tileTraps stores this attempt's patch count, so the chosen layout also decides how
            // many floor trap patches grow later.
            enemyLayout = new EnemyLayout();
            enemyLayout.myPositions = positions;
            enemyLayout.tileTraps = tileTrapCount;
            enemyLayout.fitness = 0;
            enemyLayout.elevatorPressure = 0;
            pairs = 0;
            // Fitness is the average path length over every pair of enemies, with an unreachable
            // pair counted as 15. elevatorPressure sums each guard's path length to the hero
            // spawn.
            for (g = 0; g < positions.Count; g++)
            {
                if (positions[g].type == "guard")
                {
                    pathCount = Pathfinding.FastPath(positions[g].position, heroSpawnPosition).Count;
                    if (pathCount != 0) enemyLayout.elevatorPressure = enemyLayout.elevatorPressure + pathCount; else enemyLayout.elevatorPressure = enemyLayout.elevatorPressure + 15;
                }
                for (h = g + 1; h < positions.Count; h++)
                {
                    pathCount = Pathfinding.FastPath(positions[g].position, positions[h].position).Count;
                    if (pathCount != 0) enemyLayout.fitness = enemyLayout.fitness + pathCount; else enemyLayout.fitness = enemyLayout.fitness + 15;
                    pairs++;
                }
            }
            // With fewer than two enemies there are no pairs, and fitness stays 0.
            if (pairs != 0) enemyLayout.fitness = enemyLayout.fitness / (float)pairs;
            enemyLayouts.Add(enemyLayout);
            // Tiles taken in this attempt go back to openTiles so the next attempt draws from the
            // same pool. The chosen layout removes them again when it is spawned.
            for (g = 0; g < takenTiles.Count; g++) openTiles.Add(takenTiles[g]);
        }
        // CompareLayouts decides the order, and the index picked below depends on it.
        enemyLayouts.Sort(this.CompareLayouts);
        List<Vector2> chaserTiles = new List<Vector2>();
        // The chosen enemy layout is the one at index floor(count * 0.75) after sorting. With 5
        // attempts that is index 3, so neither end of the sorted order is used.
        enemyLayout = enemyLayouts[(int)UnityEngine.Mathf.Floor(enemyLayouts.Count * 0.75f)];
        for (g = 0; g < enemyLayout.myPositions.Count; g++)
        {
            enemyPosition = enemyLayout.myPositions[g];
            tile = enemyPosition.position;
            if (enemyPosition.type == "guard")
            {
                chaserTiles.Add(tile);
                // Guards and thieves spawn at height 0.9, facing a random quarter turn, and are
                // given the hero to chase. Their tiles go into chaserTiles for furniture scoring.
                spawned = (GameObject)UnityEngine.Object.Instantiate(this.guardPrefab, new Vector3(tile.x + 0.5f, 0.9f, tile.y + 0.5f), UnityEngine.Quaternion.Euler(0, UnityEngine.Random.Range(0, 4) * 90, 0));
                ((GuardControl)spawned.GetComponent(typeof(GuardControl))).hero = this.hero.transform;
                enemies.Add(spawned.transform);
                untaggedEnemies.Add(spawned.transform);
                map[(int)tile.x, (int)tile.y] = "enemy";
                // Spawned enemies occupy their tile until "enemy" turns back to air after furniture, so
                // furniture and pickups are kept off them.
                i = openTiles.IndexOf(tile);
                if (i != -1) openTiles.RemoveAt(i);
            }
            else if (enemyPosition.type == "laser")
            {
                spawned = (GameObject)UnityEngine.Object.Instantiate(this.laserPrefab, new Vector3(tile.x + 0.5f, 0, tile.y + 0.5f), UnityEngine.Quaternion.identity);
                enemies.Add(spawned.transform);
                untaggedEnemies.Add(spawned.transform);
                map[(int)tile.x, (int)tile.y] = "enemy";
                i = openTiles.IndexOf(tile);
                if (i != -1) openTiles.RemoveAt(i);
            }
            else if (enemyPosition.type == "wall")
            {
                spawned = (GameObject)UnityEngine.Object.Instantiate(this.slidingWallPrefab, new Vector3(tile.x + 0.5f, 1, tile.y + 0.5f), UnityEngine.Quaternion.identity);
                enemies.Add(spawned.transform);
                untaggedEnemies.Add(spawned.transform);
                map[(int)tile.x, (int)tile.y] = "enemy";
                i = openTiles.IndexOf(tile);
                if (i != -1) openTiles.RemoveAt(i);
            }
            else if (enemyPosition.type == "spotlight")
            {
                spawned = (GameObject)UnityEngine.Object.Instantiate(this.spotlightPrefab, new Vector3(tile.x + 0.5f, 0, tile.y + 0.5f), UnityEngine.Quaternion.identity);
                enemies.Add(spawned.transform);
                untaggedEnemies.Add(spawned.transform);
            }
            else if (enemyPosition.type == "thief")
            {
                chaserTiles.Add(tile);
                spawned = (GameObject)UnityEngine.Object.Instantiate(this.thiefPrefab, new Vector3(tile.x + 0.5f, 0.9f, tile.y + 0.5f), UnityEngine.Quaternion.Euler(0, UnityEngine.Random.Range(0, 4) * 90, 0));
                ((ThiefControl)spawned.GetComponent(typeof(ThiefControl))).hero = this.hero.transform;
                enemies.Add(spawned.transform);
                untaggedEnemies.Add(spawned.transform);
                map[(int)tile.x, (int)tile.y] = "enemy";
                i = openTiles.IndexOf(tile);
                if (i != -1) openTiles.RemoveAt(i);
            }
        }
        // totalTags is the number of enemies to tag. Spotlights count, and so does each laser of a
        // pair.
        totalTags = untaggedEnemies.Count;
        tileTrapCount = enemyLayout.tileTraps;
        // A tag level with no enemies becomes a plain level. Its extra gadget box is still placed,
        // and with the objective now "none" it gets an ordinary item instead of the tagger.
        if (objective == "tag" && untaggedEnemies.Count == 0) objective = "none";
        // There is one floor and one ceiling container per room, indexed by room number, so each
        // tile is parented through roomMap.
        this.floorContainers = new GameObject[this.allRooms.Count];
        this.ceilingContainers = new GameObject[this.allRooms.Count];
        for (g = 0; g < this.floorContainers.Length; g++)
        {
            this.floorContainers[g] = new GameObject();
            this.floorContainers[g].name = "Floor Container";
            this.ceilingContainers[g] = new GameObject();
            this.ceilingContainers[g].name = "Ceiling Container";
        }
        this.wallContainer = new GameObject();
        this.wallContainer.name = "Wall Container";
        GameObject edgeCapContainer = new GameObject();
        edgeCapContainer.name = "Edge Cap Container";
        edgeCapContainer.transform.parent = this.wallContainer.transform;
        List<BuildingEdge> edges = new List<BuildingEdge>();
        BuildingEdge edge = null;
        bool edgeFound = false;
        Transform tilePiece = null;
        Transform wallPiece = null;
        Vector2 pillarOffset = default(Vector2);
        int sides = 0;
        BuildingPillarControl pillar = null;
        List<GameObject> exteriorWalls = new List<GameObject>();
        int edgeIndex = 0;
        GameObject windowPrefab = null;
        List<GameObject> pillarContainers = new List<GameObject>();
        SplitFloorControl splitFloor;
        Vector2 panelDirection;
        Vector3 pillarScale;
        for (g = 0; g < levelWidth; g++)
        {
            for (h = 0; h < levelHeight; h++)
            {
                // Every third diagonal tile gets a windowless exterior panel.
                if ((g + h) % 3 == 0) windowPrefab = this.wallWindowlessPrefab; else windowPrefab = this.wallWindowPrefab;
                pillarOffset = default(Vector2);
                sides = 0;
                if (map[g, h] != "outside")
                {
                    if (map[g, h] != "permawall")
                    {
                        if (map[g, h] != "player")
                        {
                            tilePiece = ((GameObject)UnityEngine.Object.Instantiate(this.floorPrefab, new Vector3(g + 0.5f, 0, h + 0.5f), UnityEngine.Quaternion.identity)).transform;
                            // Floors go into the container of their tile's room, so each room's
                            // floor is combined as one piece and gets its own PickFloorMaterial
                            // later.
                            tilePiece.parent = this.floorContainers[this.roomMap[g, h]].transform;
                            tilePiece = ((GameObject)UnityEngine.Object.Instantiate(this.ceilingPrefab, new Vector3(g + 0.5f, 3.5f, h + 0.5f), UnityEngine.Quaternion.Euler(-90, 0, 0))).transform;
                            tilePiece.parent = this.ceilingContainers[this.roomMap[g, h]].transform;
                        }
                    }
                    else
                    {
                        tilePiece = ((GameObject)UnityEngine.Object.Instantiate(this.ceilingPrefab, new Vector3(g + 0.5f, 3.5f, h + 0.5f), UnityEngine.Quaternion.Euler(-90, 0, 0))).transform;
                        tilePiece.parent = this.ceilingContainers[this.roomMap[g, h]].transform;
                        // A wall tile gets a ceiling and a split floor whose four panels are moved
                        // into the floor containers of neighbouring rooms.
                        tilePiece = ((GameObject)UnityEngine.Object.Instantiate(this.splitFloorPrefab, new Vector3(g + 0.5f, 0, h + 0.5f), UnityEngine.Quaternion.identity)).transform;
                        splitFloor = (SplitFloorControl)tilePiece.GetComponent(typeof(SplitFloorControl));
                        panelDirection = default(Vector2);
                        for (i = 0; i < splitFloor.floorPanels.Length; i++)
                        {
                            // Panels 0 to 3 take the upper-left, upper-right, lower-right and
                            // lower-left quarters, counting +y as the higher row.
                            if (i == 0) panelDirection = new Vector2(-1, 1); else if (i == 1) panelDirection = new Vector2(1, 1); else if (i == 2) panelDirection = new Vector2(1, -1); else if (i == 3) panelDirection = new Vector2(-1, -1);
                            // A wall tile's four floor quarters join the room of a neighbour that
                            // is not a wall, checking sideways first, then up or down, then
                            // diagonally. A quarter with no such neighbour joins room 0.
                            if (!this.checkWallTile(new Vector2(g + panelDirection.x, h), map)) splitFloor.floorPanels[i].parent = this.floorContainers[this.roomMap[(int)(g + panelDirection.x), h]].transform; else if (!this.checkWallTile(new Vector2(g, h + panelDirection.y), map)) splitFloor.floorPanels[i].parent = this.floorContainers[this.roomMap[g, (int)(h + panelDirection.y)]].transform; else if (!this.checkWallTile(new Vector2(g + panelDirection.x, h + panelDirection.y), map)) splitFloor.floorPanels[i].parent = this.floorContainers[this.roomMap[(int)(g + panelDirection.x), (int)(h + panelDirection.y)]].transform; else splitFloor.floorPanels[i].parent = this.floorContainers[0].transform;
                        }
                        // The split floor root is destroyed after its panels are reparented, so
                        // only the panels remain.
                        UnityEngine.Object.Destroy(tilePiece.gameObject);
                    }
                    // The four side checks all work the same way. A tile on the level's border, or
                    // next to an outside tile, gets a window panel and an edge cap on that border,
                    // a column of exterior wall pieces below it, and an ambient occlusion strip at
                    // ground level. Left uses direction (-1, 0) at x = g, right (1, 0) at x = g +
                    // 1, bottom (0, -1) at y = h and top (0, 1) at y = h + 1.
                    if (g == 0)
                    {
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(windowPrefab, new Vector3(g, 0, h + 0.5f), UnityEngine.Quaternion.Euler(0, 90, 0))).transform;
                        tilePiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingEdgeCapPrefab, new Vector3(g, 0, h + 0.5f), UnityEngine.Quaternion.Euler(0, 90, 0))).transform;
                        tilePiece.parent = edgeCapContainer.transform;
                        edgeFound = false;
                        // All wall pieces on the same outer line share one edge object, matched by
                        // side and coordinate, so each side fades as a single piece.
                        for (i = 0; i < edges.Count; i++)
                        {
                            edge = edges[i];
                            if (edge.dir == new Vector2(-1, 0) && edge.pos == g)
                            {
                                edgeIndex = i;
                                edgeFound = true;
                                break;
                            }
                        }
                        if (!edgeFound)
                        {
                            edge = new BuildingEdge();
                            edge.dir = new Vector2(-1, 0);
                            edge.pos = g;
                            // insideNormal points from the edge into the building, the opposite of
                            // dir.
                            edge.insideNormal = new Vector3(-edge.dir.x, 0, -edge.dir.y);
                            edge.gameObject = new GameObject();
                            edge.gameObject.layer = 9;
                            edge.gameObject.transform.parent = this.wallContainer.transform;
                            edge.gameObject.name = "Building Edge x" + g;
                            edges.Add(edge);
                            // exteriorWalls gets one entry for each new edge, so edges and
                            // exteriorWalls always share an index and edgeIndex works for both.
                            exteriorWalls.Add(new GameObject());
                            edgeIndex = exteriorWalls.Count - 1;
                            exteriorWalls[exteriorWalls.Count - 1].name = "Exterior Wall x" + g;
                        }
                        wallPiece.parent = edge.gameObject.transform;
                        // pillarOffset collects the outward direction of each exterior side, and
                        // sides counts those sides, for the pillar test below.
                        pillarOffset.x = pillarOffset.x - 1;
                        sides++;
                        // One wall piece per storey is stacked downward from y 0 in steps of
                        // buildingWallHeight, so the stack reaches the ground laid out earlier.
                        for (i = 0; i < this.floorHeight; i++)
                        {
                            wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingWallPrefab, new Vector3(g, -i * this.buildingWallHeight, h + 0.5f), UnityEngine.Quaternion.Euler(0, 90, 0))).transform;
                            wallPiece.parent = exteriorWalls[edgeIndex].transform;
                        }
                        // The strip sits 0.01 above the ground plane so that it draws over it.
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingAOPrefab, new Vector3(g, -this.floorHeight * this.buildingWallHeight + 0.01f, h + 0.5f), UnityEngine.Quaternion.Euler(0, 90, 0))).transform;
                        wallPiece.parent = this.aoContainer.transform;
                    }
                    else if (map[g - 1, h] == "outside")
                    {
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(windowPrefab, new Vector3(g, 0, h + 0.5f), UnityEngine.Quaternion.Euler(0, 90, 0))).transform;
                        tilePiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingEdgeCapPrefab, new Vector3(g, 0, h + 0.5f), UnityEngine.Quaternion.Euler(0, 90, 0))).transform;
                        tilePiece.parent = edgeCapContainer.transform;
                        edgeFound = false;
                        for (i = 0; i < edges.Count; i++)
                        {
                            edge = edges[i];
                            if (edge.dir == new Vector2(-1, 0) && edge.pos == g)
                            {
                                edgeIndex = i;
                                edgeFound = true;
                                break;
                            }
                        }
                        if (!edgeFound)
                        {
                            edge = new BuildingEdge();
                            edge.dir = new Vector2(-1, 0);
                            edge.pos = g;
                            edge.insideNormal = new Vector3(-edge.dir.x, 0, -edge.dir.y);
                            edge.gameObject = new GameObject();
                            edge.gameObject.layer = 9;
                            edge.gameObject.transform.parent = this.wallContainer.transform;
                            edge.gameObject.name = "Building Edge x" + g;
                            edges.Add(edge);
                            exteriorWalls.Add(new GameObject());
                            edgeIndex = exteriorWalls.Count - 1;
                            exteriorWalls[exteriorWalls.Count - 1].name = "Exterior Wall x" + g;
                        }
                        wallPiece.parent = edge.gameObject.transform;
                        pillarOffset.x = pillarOffset.x - 1;
                        sides++;
                        for (i = 0; i < this.floorHeight; i++)
                        {
                            wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingWallPrefab, new Vector3(g, -i * this.buildingWallHeight, h + 0.5f), UnityEngine.Quaternion.Euler(0, 90, 0))).transform;
                            wallPiece.parent = exteriorWalls[edgeIndex].transform;
                        }
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingAOPrefab, new Vector3(g, -this.floorHeight * this.buildingWallHeight + 0.01f, h + 0.5f), UnityEngine.Quaternion.Euler(0, 90, 0))).transform;
                        wallPiece.parent = this.aoContainer.transform;
                    }
                    // g == levelWidth - 1 is tested first, so map[g + 1, h] is only read inside
                    // the array.
                    if (g == levelWidth - 1)
                    {
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(windowPrefab, new Vector3(g + 1, 0, h + 0.5f), UnityEngine.Quaternion.Euler(0, 270, 0))).transform;
                        tilePiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingEdgeCapPrefab, new Vector3(g + 1, 0, h + 0.5f), UnityEngine.Quaternion.Euler(0, 270, 0))).transform;
                        tilePiece.parent = edgeCapContainer.transform;
                        edgeFound = false;
                        for (i = 0; i < edges.Count; i++)
                        {
                            edge = edges[i];
                            if (edge.dir == new Vector2(1, 0) && edge.pos == g + 1)
                            {
                                edgeIndex = i;
                                edgeFound = true;
                                break;
                            }
                        }
                        if (!edgeFound)
                        {
                            edge = new BuildingEdge();
                            edge.dir = new Vector2(1, 0);
                            edge.pos = g + 1;
                            edge.insideNormal = new Vector3(-edge.dir.x, 0, -edge.dir.y);
                            edge.gameObject = new GameObject();
                            edge.gameObject.layer = 9;
                            edge.gameObject.transform.parent = this.wallContainer.transform;
                            edge.gameObject.name = "Building Edge x" + (g + 1);
                            edges.Add(edge);
                            exteriorWalls.Add(new GameObject());
                            edgeIndex = exteriorWalls.Count - 1;
                            exteriorWalls[exteriorWalls.Count - 1].name = "Exterior Wall x" + (g + 1);
                        }
                        wallPiece.parent = edge.gameObject.transform;
                        pillarOffset.x = pillarOffset.x + 1;
                        sides++;
                        for (i = 0; i < this.floorHeight; i++)
                        {
                            wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingWallPrefab, new Vector3(g + 1, -i * this.buildingWallHeight, h + 0.5f), UnityEngine.Quaternion.Euler(0, 270, 0))).transform;
                            wallPiece.parent = exteriorWalls[edgeIndex].transform;
                        }
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingAOPrefab, new Vector3(g + 1, -this.floorHeight * this.buildingWallHeight + 0.01f, h + 0.5f), UnityEngine.Quaternion.Euler(0, 270, 0))).transform;
                        wallPiece.parent = this.aoContainer.transform;
                    }
                    else if (map[g + 1, h] == "outside")
                    {
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(windowPrefab, new Vector3(g + 1, 0, h + 0.5f), UnityEngine.Quaternion.Euler(0, 270, 0))).transform;
                        tilePiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingEdgeCapPrefab, new Vector3(g + 1, 0, h + 0.5f), UnityEngine.Quaternion.Euler(0, 270, 0))).transform;
                        tilePiece.parent = edgeCapContainer.transform;
                        edgeFound = false;
                        for (i = 0; i < edges.Count; i++)
                        {
                            edge = edges[i];
                            if (edge.dir == new Vector2(1, 0) && edge.pos == g + 1)
                            {
                                edgeIndex = i;
                                edgeFound = true;
                                break;
                            }
                        }
                        if (!edgeFound)
                        {
                            edge = new BuildingEdge();
                            edge.dir = new Vector2(1, 0);
                            edge.pos = g + 1;
                            edge.insideNormal = new Vector3(-edge.dir.x, 0, -edge.dir.y);
                            edge.gameObject = new GameObject();
                            edge.gameObject.layer = 9;
                            edge.gameObject.transform.parent = this.wallContainer.transform;
                            edge.gameObject.name = "Building Edge x" + (g + 1);
                            edges.Add(edge);
                            exteriorWalls.Add(new GameObject());
                            edgeIndex = exteriorWalls.Count - 1;
                            exteriorWalls[exteriorWalls.Count - 1].name = "Exterior Wall x" + (g + 1);
                        }
                        wallPiece.parent = edge.gameObject.transform;
                        pillarOffset.x = pillarOffset.x + 1;
                        sides++;
                        for (i = 0; i < this.floorHeight; i++)
                        {
                            wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingWallPrefab, new Vector3(g + 1, -i * this.buildingWallHeight, h + 0.5f), UnityEngine.Quaternion.Euler(0, 270, 0))).transform;
                            wallPiece.parent = exteriorWalls[edgeIndex].transform;
                        }
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingAOPrefab, new Vector3(g + 1, -this.floorHeight * this.buildingWallHeight + 0.01f, h + 0.5f), UnityEngine.Quaternion.Euler(0, 270, 0))).transform;
                        wallPiece.parent = this.aoContainer.transform;
                    }
                    // h == 0 is tested first, so the lower neighbour is only read when it exists.
                    if (h == 0)
                    {
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(windowPrefab, new Vector3(g + 0.5f, 0, h), UnityEngine.Quaternion.Euler(0, 0, 0))).transform;
                        tilePiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingEdgeCapPrefab, new Vector3(g + 0.5f, 0, h), UnityEngine.Quaternion.Euler(0, 0, 0))).transform;
                        tilePiece.parent = edgeCapContainer.transform;
                        edgeFound = false;
                        for (i = 0; i < edges.Count; i++)
                        {
                            edge = edges[i];
                            if (edge.dir == new Vector2(0, -1) && edge.pos == h)
                            {
                                edgeIndex = i;
                                edgeFound = true;
                                break;
                            }
                        }
                        if (!edgeFound)
                        {
                            edge = new BuildingEdge();
                            edge.dir = new Vector2(0, -1);
                            edge.pos = h;
                            edge.insideNormal = new Vector3(-edge.dir.x, 0, -edge.dir.y);
                            edge.gameObject = new GameObject();
                            edge.gameObject.layer = 9;
                            edge.gameObject.transform.parent = this.wallContainer.transform;
                            edge.gameObject.name = "Building Edge y" + h;
                            edges.Add(edge);
                            exteriorWalls.Add(new GameObject());
                            edgeIndex = exteriorWalls.Count - 1;
                            exteriorWalls[exteriorWalls.Count - 1].name = "Exterior Wall y" + h;
                        }
                        wallPiece.parent = edge.gameObject.transform;
                        pillarOffset.y = pillarOffset.y - 1;
                        sides++;
                        for (i = 0; i < this.floorHeight; i++)
                        {
                            wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingWallPrefab, new Vector3(g + 0.5f, -i * this.buildingWallHeight, h), UnityEngine.Quaternion.Euler(0, 0, 0))).transform;
                            wallPiece.parent = exteriorWalls[edgeIndex].transform;
                        }
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingAOPrefab, new Vector3(g + 0.5f, -this.floorHeight * this.buildingWallHeight + 0.01f, h), UnityEngine.Quaternion.Euler(0, 0, 0))).transform;
                        wallPiece.parent = this.aoContainer.transform;
                    }
                    else if (map[g, h - 1] == "outside")
                    {
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(windowPrefab, new Vector3(g + 0.5f, 0, h), UnityEngine.Quaternion.Euler(0, 0, 0))).transform;
                        tilePiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingEdgeCapPrefab, new Vector3(g + 0.5f, 0, h), UnityEngine.Quaternion.Euler(0, 0, 0))).transform;
                        tilePiece.parent = edgeCapContainer.transform;
                        edgeFound = false;
                        for (i = 0; i < edges.Count; i++)
                        {
                            edge = edges[i];
                            if (edge.dir == new Vector2(0, -1) && edge.pos == h)
                            {
                                edgeIndex = i;
                                edgeFound = true;
                                break;
                            }
                        }
                        if (!edgeFound)
                        {
                            edge = new BuildingEdge();
                            edge.dir = new Vector2(0, -1);
                            edge.pos = h;
                            edge.insideNormal = new Vector3(-edge.dir.x, 0, -edge.dir.y);
                            edge.gameObject = new GameObject();
                            edge.gameObject.layer = 9;
                            edge.gameObject.transform.parent = this.wallContainer.transform;
                            edge.gameObject.name = "Building Edge y" + h;
                            edges.Add(edge);
                            exteriorWalls.Add(new GameObject());
                            edgeIndex = exteriorWalls.Count - 1;
                            exteriorWalls[exteriorWalls.Count - 1].name = "Exterior Wall y" + h;
                        }
                        wallPiece.parent = edge.gameObject.transform;
                        pillarOffset.y = pillarOffset.y - 1;
                        sides++;
                        for (i = 0; i < this.floorHeight; i++)
                        {
                            wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingWallPrefab, new Vector3(g + 0.5f, -i * this.buildingWallHeight, h), UnityEngine.Quaternion.Euler(0, 0, 0))).transform;
                            wallPiece.parent = exteriorWalls[edgeIndex].transform;
                        }
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingAOPrefab, new Vector3(g + 0.5f, -this.floorHeight * this.buildingWallHeight + 0.01f, h), UnityEngine.Quaternion.Euler(0, 0, 0))).transform;
                        wallPiece.parent = this.aoContainer.transform;
                    }
                    // h == levelHeight - 1 is tested first, so map[g, h + 1] is only read inside
                    // the array.
                    if (h == levelHeight - 1)
                    {
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(windowPrefab, new Vector3(g + 0.5f, 0, h + 1), UnityEngine.Quaternion.Euler(0, 180, 0))).transform;
                        tilePiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingEdgeCapPrefab, new Vector3(g + 0.5f, 0, h + 1), UnityEngine.Quaternion.Euler(0, 180, 0))).transform;
                        tilePiece.parent = edgeCapContainer.transform;
                        edgeFound = false;
                        for (i = 0; i < edges.Count; i++)
                        {
                            edge = edges[i];
                            if (edge.dir == new Vector2(0, 1) && edge.pos == h + 1)
                            {
                                edgeIndex = i;
                                edgeFound = true;
                                break;
                            }
                        }
                        if (!edgeFound)
                        {
                            edge = new BuildingEdge();
                            edge.dir = new Vector2(0, 1);
                            edge.pos = h + 1;
                            edge.insideNormal = new Vector3(-edge.dir.x, 0, -edge.dir.y);
                            edge.gameObject = new GameObject();
                            edge.gameObject.layer = 9;
                            edge.gameObject.transform.parent = this.wallContainer.transform;
                            edge.gameObject.name = "Building Edge y" + (h + 1);
                            edges.Add(edge);
                            exteriorWalls.Add(new GameObject());
                            edgeIndex = exteriorWalls.Count - 1;
                            exteriorWalls[exteriorWalls.Count - 1].name = "Exterior Wall y" + (h + 1);
                        }
                        wallPiece.parent = edge.gameObject.transform;
                        pillarOffset.y = pillarOffset.y + 1;
                        sides++;
                        for (i = 0; i < this.floorHeight; i++)
                        {
                            wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingWallPrefab, new Vector3(g + 0.5f, -i * this.buildingWallHeight, h + 1), UnityEngine.Quaternion.Euler(0, 180, 0))).transform;
                            wallPiece.parent = exteriorWalls[edgeIndex].transform;
                        }
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingAOPrefab, new Vector3(g + 0.5f, -this.floorHeight * this.buildingWallHeight + 0.01f, h + 1), UnityEngine.Quaternion.Euler(0, 180, 0))).transform;
                        wallPiece.parent = this.aoContainer.transform;
                    }
                    else if (map[g, h + 1] == "outside")
                    {
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(windowPrefab, new Vector3(g + 0.5f, 0, h + 1), UnityEngine.Quaternion.Euler(0, 180, 0))).transform;
                        tilePiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingEdgeCapPrefab, new Vector3(g + 0.5f, 0, h + 1), UnityEngine.Quaternion.Euler(0, 180, 0))).transform;
                        tilePiece.parent = edgeCapContainer.transform;
                        edgeFound = false;
                        for (i = 0; i < edges.Count; i++)
                        {
                            edge = edges[i];
                            if (edge.dir == new Vector2(0, 1) && edge.pos == h + 1)
                            {
                                edgeIndex = i;
                                edgeFound = true;
                                break;
                            }
                        }
                        if (!edgeFound)
                        {
                            edge = new BuildingEdge();
                            edge.dir = new Vector2(0, 1);
                            edge.pos = h + 1;
                            edge.insideNormal = new Vector3(-edge.dir.x, 0, -edge.dir.y);
                            edge.gameObject = new GameObject();
                            edge.gameObject.layer = 9;
                            edge.gameObject.transform.parent = this.wallContainer.transform;
                            edge.gameObject.name = "Building Edge y" + (h + 1);
                            edges.Add(edge);
                            exteriorWalls.Add(new GameObject());
                            edgeIndex = exteriorWalls.Count - 1;
                            exteriorWalls[exteriorWalls.Count - 1].name = "Exterior Wall y" + (h + 1);
                        }
                        wallPiece.parent = edge.gameObject.transform;
                        pillarOffset.y = pillarOffset.y + 1;
                        sides++;
                        for (i = 0; i < this.floorHeight; i++)
                        {
                            wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingWallPrefab, new Vector3(g + 0.5f, -i * this.buildingWallHeight, h + 1), UnityEngine.Quaternion.Euler(0, 180, 0))).transform;
                            wallPiece.parent = exteriorWalls[edgeIndex].transform;
                        }
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingAOPrefab, new Vector3(g + 0.5f, -this.floorHeight * this.buildingWallHeight + 0.01f, h + 1), UnityEngine.Quaternion.Euler(0, 180, 0))).transform;
                        wallPiece.parent = this.aoContainer.transform;
                    }
                    // A tile with exterior walls on two sides is an outer corner, and gets a
                    // pillar moved half a tile outward on each side.
                    if (sides == 2)
                    {
                        // Example: at tile (0, 0) with left and bottom walls, the offset is (-1,
                        // -1), the pillar stands at (-0.5, -0.5) and its normal is (1, 0, 1).
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingPillarPrefab, new Vector3(g + 0.5f + pillarOffset.x, 0, h + 0.5f + pillarOffset.y), UnityEngine.Quaternion.Euler(-90, 0, 0))).transform;
                        pillar = (BuildingPillarControl)wallPiece.gameObject.AddComponent(typeof(BuildingPillarControl));
                        pillar.myNormal = new Vector3(-pillarOffset.x, 0, -pillarOffset.y);
                        pillar.solidMaterial = this.buildingWallSolidMaterial;
                        pillar.fadeMaterial = this.buildingWallFadeMaterial;
                        wallPiece.parent = this.wallContainer.transform;
                        pillarScale = wallPiece.localScale;
                        pillarScale.z = 60;
                        wallPiece.localScale = pillarScale;
                        pillarContainers.Add(new GameObject());
                        pillarContainers[pillarContainers.Count - 1].transform.parent = this.bgContainer.transform;
                        pillarContainers[pillarContainers.Count - 1].name = "Building Pillar Container " + pillarContainers.Count;
                        // Two pillar segments are stacked for each storey below the floor. Only
                        // the top segment uses the full pillar prefab.
                        for (i = 1; i < this.floorHeight * 2 + 1; i++)
                        {
                            // Example: a floorHeight of 3 gives i from 1 to 6, which places
                            // segments from -0.5 down to -3 times buildingWallHeight.
                            wallPiece = ((GameObject)UnityEngine.Object.Instantiate(i != 1 ? this.buildingLowerPillarPrefab : this.buildingPillarPrefab, new Vector3(g + 0.5f + pillarOffset.x, -i * this.buildingWallHeight / 2.0f, h + 0.5f + pillarOffset.y), UnityEngine.Quaternion.Euler(-90, 0, 0))).transform;
                            wallPiece.parent = pillarContainers[pillarContainers.Count - 1].transform;
                        }
                    }
                }
                else
                {
                    // On an outside tile, building tiles on two or more sides mark an inner
                    // corner. The offsets lean the pillar's normal toward the building.
                    if (g != 0 && map[g - 1, h] != "outside")
                    {
                        sides++;
                        pillarOffset.x = pillarOffset.x + 0.5f;
                    }
                    if (g != levelWidth - 1 && map[g + 1, h] != "outside")
                    {
                        sides++;
                        pillarOffset.x = pillarOffset.x - 0.5f;
                    }
                    if (h != 0 && map[g, h - 1] != "outside")
                    {
                        sides++;
                        pillarOffset.y = pillarOffset.y + 0.5f;
                    }
                    if (h != levelHeight - 1 && map[g, h + 1] != "outside")
                    {
                        sides++;
                        pillarOffset.y = pillarOffset.y - 0.5f;
                    }
                    // Example: an outside tile with building tiles to its right and above gets
                    // offset (-0.5, -0.5) and normal (0.5, 0, 0.5). Its lower segments get a z
                    // scale of 50.5, which the outer corner branch above does not set.
                    if (sides >= 2)
                    {
                        wallPiece = ((GameObject)UnityEngine.Object.Instantiate(this.buildingPillarPrefab, new Vector3(g + 0.5f, 0, h + 0.5f), UnityEngine.Quaternion.Euler(-90, 0, 0))).transform;
                        pillar = (BuildingPillarControl)wallPiece.gameObject.AddComponent(typeof(BuildingPillarControl));
                        pillar.myNormal = new Vector3(-pillarOffset.x, 0, -pillarOffset.y);
                        pillar.fadeMaterial = this.buildingWallFadeMaterial;
                        pillar.solidMaterial = this.buildingWallSolidMaterial;
                        wallPiece.parent = this.wallContainer.transform;
                        pillarScale = wallPiece.localScale;
                        pillarScale.z = 60;
                        wallPiece.localScale = pillarScale;
                        pillarContainers.Add(new GameObject());
                        pillarContainers[pillarContainers.Count - 1].transform.parent = this.bgContainer.transform;
                        pillarContainers[pillarContainers.Count - 1].name = "Building Pillar Container " + pillarContainers.Count;
                        for (i = 1; i < this.floorHeight * 2 + 1; i++)
                        {
                            wallPiece = ((GameObject)UnityEngine.Object.Instantiate(i != 1 ? this.buildingLowerPillarPrefab : this.buildingPillarPrefab, new Vector3(g + 0.5f, -i * this.buildingWallHeight / 2.0f, h + 0.5f), UnityEngine.Quaternion.Euler(-90, 0, 0))).transform;
                            pillarScale = wallPiece.localScale;
                            pillarScale.z = 50.5f;
                            wallPiece.localScale = pillarScale;
                            wallPiece.parent = pillarContainers[pillarContainers.Count - 1].transform;
                        }
                    }
                }
            }
        }
        // Edge caps are combined once every tile has been visited.
        edgeCapContainer.AddComponent(typeof(CombineChildren));
        BuildingEdgeControl edgeControl = null;
        for (g = 0; g < this.floorContainers.Length; g++)
        {
            this.floorContainers[g].AddComponent(typeof(CombineChildren));
            this.floorContainers[g].AddComponent(typeof(NoCastShadows));
            this.floorContainers[g].AddComponent(typeof(PickFloorMaterial));
            this.ceilingContainers[g].AddComponent(typeof(CombineChildren));
            this.ceilingContainers[g].AddComponent(typeof(NoCastShadows));
            // Each ceiling gets a BuildingEdgeControl with the wall materials, a downward normal
            // and a position 3.5 up, at ceiling height.
            edgeControl = (BuildingEdgeControl)this.ceilingContainers[g].gameObject.AddComponent(typeof(BuildingEdgeControl));
            edgeControl.solidMaterial = this.buildingWallSolidMaterial;
            edgeControl.fadeMaterial = this.buildingWallFadeMaterial;
            edgeControl.myNormal = -Vector3.up;
            edgeControl.myPosition = Vector3.up * 3.5f;
        }
        for (g = 0; g < edges.Count; g++)
        {
            edges[g].gameObject.AddComponent(typeof(CombineChildren));
            edgeControl = (BuildingEdgeControl)edges[g].gameObject.AddComponent(typeof(BuildingEdgeControl));
            edgeControl.solidMaterial = this.buildingWallSolidMaterial;
            edgeControl.fadeMaterial = this.buildingWallFadeMaterial;
            edgeControl.myNormal = edges[g].insideNormal;
            // myPosition keeps only the edge's own axis. Direction (-1, 0) at pos 0 gives (0, 0,
            // 0), and direction (0, 1) at pos 16 gives (0, 0, 16).
            edgeControl.myPosition = (float)edges[g].pos * new Vector3(UnityEngine.Mathf.Abs(edges[g].dir.x), 0, UnityEngine.Mathf.Abs(edges[g].dir.y));
        }
        this.wallContainer.AddComponent(typeof(NoCastShadows));
        this.wallContainer.AddComponent(typeof(NoShadows));
        this.wallContainer.layer = 9;
        List<int> instanceCounts = null;
        // scannersLeft is how many more boxes get an active scanner. The tag box gets one without
        // using this count.
        int scannersLeft = PlayerControl.scanners;
        // Challenges with item scanning turn on a scanner for every box.
        if (LevelControl.gameType == "challenge" || LevelControl.gameType == "single") if (ChallengeControl.selectedChallenge.scanItems) scannersLeft = 1000;
        // An operation's own scanner count replaces the player's.
        if (LevelControl.gameType == "operation") scannersLeft = ChallengeControl.selectedOperation.scanners;
        List<GadgetScannerControl> scanners = new List<GadgetScannerControl>();
        FurnitureLayout candidateLayout = null;
        FurnitureLayout bestLayout = null;
        PotentialFurniture potential = null;
        // There are fifteen trial layouts plus one final pass (attempt == layoutTries) that builds
        // the objects. With no chasers, only the final pass runs, and it draws fresh random
        // positions.
        int layoutTries = 15;
        if (chaserTiles.Count == 0) layoutTries = 0;
        int bestMinPath = 0;
        float bestAveragePath = 0;
        // openTiles, map and gadgetSpots are copied here so every trial starts from the same
        // state. The trial loop restores them whenever attempt is not 0.
        List<Vector2> savedOpenTiles = new List<Vector2>();
        for (g = 0; g < openTiles.Count; g++) savedOpenTiles.Add(openTiles[g]);
        string[,] savedMap = new string[levelWidth, levelHeight];
        for (g = 0; g < levelWidth; g++)
        {
            for (h = 0; h < levelHeight; h++) savedMap[g, h] = map[g, h];
        }
        List<Vector2> savedGadgetSpots = new List<Vector2>();
        for (g = 0; g < gadgetSpots.Count; g++) savedGadgetSpots.Add(gadgetSpots[g]);
        float initialOpenTiles;
        int passes;
        int replayIndex;
        bool replay;
        float exponent;
        float spawnHeight;
        int minPath;
        float averagePath;
        int pathSteps;
        // Trials 0 to layoutTries - 1 only record positions in candidateLayout, and the last pass
        // builds the objects. Trial 0 starts from the live lists, which still match the saved
        // copies at that point.
        for (attempt = 0; attempt <= layoutTries; attempt++)
        {
            candidateLayout = new FurnitureLayout();
            totalObstacles = 0;
            totalFood = 0;
            instanceCounts = new List<int>();
            for (g = 0; g < this.availableObstacles.Count; g++) instanceCounts.Add(0);
            if (attempt != 0)
            {
                openTiles = new List<Vector2>();
                for (g = 0; g < savedOpenTiles.Count; g++) openTiles.Add(savedOpenTiles[g]);
                for (g = 0; g < levelWidth; g++)
                {
                    for (h = 0; h < levelHeight; h++) map[g, h] = savedMap[g, h];
                }
                gadgetSpots = new List<Vector2>();
                for (g = 0; g < savedGadgetSpots.Count; g++) gadgetSpots.Add(savedGadgetSpots[g]);
            }
            // Gadget boxes are placed first, then health packs, then upgrades, then furniture.
            // Each stage removes its tiles from openTiles before the next one draws.
            for (g = 0; g < this.numberOfGadgets; g++)
            {
                // Trials draw random tiles. The final pass reuses the best trial's tiles when one
                // exists, so what is built matches what was scored.
                if (attempt != layoutTries || bestLayout == null) if (gadgetSpots.Count == 0)
                    {
                        r = UnityEngine.Random.Range(0, openTiles.Count);
                        tile = openTiles[r];
                        openTiles.RemoveAt(r);
                    }
                    else
                    {
                        // Challenge gadget spots are used in map order and rounded to whole tiles.
                        tile = new Vector2(UnityEngine.Mathf.Round(gadgetSpots[0].x), UnityEngine.Mathf.Round(gadgetSpots[0].y));
                        r = openTiles.IndexOf(tile);
                        if (r != -1) openTiles.RemoveAt(r);
                        gadgetSpots.RemoveAt(0);
                    }
                else
                {
                    // Every trial stores one position per gadget, so bestLayout has an entry for
                    // each g.
                    tile = bestLayout.gadgetPositions[g];
                    r = openTiles.IndexOf(tile);
                    if (r != -1) openTiles.RemoveAt(r);
                }
                // Every pass labels the tile, so later stages of the same pass treat it as taken.
                map[(int)tile.x, (int)tile.y] = "gadget";
                // Objects are only instantiated on the final pass. Trials just record positions in
                // candidateLayout.
                if (attempt == layoutTries)
                {
                    placed = (GameObject)UnityEngine.Object.Instantiate(this.gadgetBoxPrefab, new Vector3(tile.x + 0.5f, 0.5f, tile.y + 0.5f), UnityEngine.Quaternion.identity);
                    tracker = (TileTracker)placed.AddComponent(typeof(TileTracker));
                    tracker.tiles = new Vector2[] { tile };
                    tracker.value = 0;
                    placed.transform.parent = this.obstacleContainer.transform;
                    if (LevelControl.gameType == "challenge" || LevelControl.gameType == "single")
                    {
                        // Challenge boxes take the challenge's item at the same index unless that
                        // item is "random". Boxes past the end of a shorter list keep their own
                        // item.
                        if (ChallengeControl.selectedChallenge.items.Count > g && ChallengeControl.selectedChallenge.items[g] != "random")
                        {
                            ((GadgetBoxControl)placed.GetComponent(typeof(GadgetBoxControl))).myItem = ChallengeControl.selectedChallenge.items[g];
                            ((GadgetBoxControl)placed.GetComponent(typeof(GadgetBoxControl))).SetMaterial();
                        }
                    }
                    else if (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.cLevel.items.Count > g && ChallengeControl.selectedOperation.cLevel.items[g] != "random")
                    {
                        ((GadgetBoxControl)placed.GetComponent(typeof(GadgetBoxControl))).myItem = ChallengeControl.selectedOperation.cLevel.items[g];
                        ((GadgetBoxControl)placed.GetComponent(typeof(GadgetBoxControl))).SetMaterial();
                    }
                    // The last gadget box on a tag level always holds the tagger and has an active
                    // scanner. This is why numberOfGadgets was raised by one earlier for tag
                    // levels.
                    if (objective == "tag" && g == this.numberOfGadgets - 1)
                    {
                        ((GadgetBoxControl)placed.GetComponent(typeof(GadgetBoxControl))).myItem = "tagger";
                        ((GadgetBoxControl)placed.GetComponent(typeof(GadgetBoxControl))).SetMaterial();
                        ((GadgetScannerControl)placed.GetComponent(typeof(GadgetScannerControl))).activated = true;
                        tagBox = placed.transform;
                    }
                    else if (scannersLeft > 0)
                    {
                        ((GadgetScannerControl)placed.GetComponent(typeof(GadgetScannerControl))).activated = true;
                        scanners.Add((GadgetScannerControl)placed.GetComponent(typeof(GadgetScannerControl)));
                        scannersLeft--;
                    }
                    tileObjects[(int)tile.x, (int)tile.y, 0] = placed;
                }
                else candidateLayout.gadgetPositions.Add(tile);
            }
            for (g = 0; g < this.numberOfHealthPacks; g++)
            {
                if (attempt != layoutTries || bestLayout == null) if (endingLevel == 1)
                    {
                        // The first ending level always puts its four health packs on fixed tiles
                        // in column 15. Those tiles must still be in openTiles, or RemoveAt gets
                        // -1.
                        if (g == 0) tile = new Vector2(15, 12); else if (g == 1) tile = new Vector2(15, 4); else if (g == 2) tile = new Vector2(15, 10); else if (g == 3) tile = new Vector2(15, 6);
                        r = openTiles.IndexOf(tile);
                        openTiles.RemoveAt(r);
                    }
                    else
                    {
                        r = UnityEngine.Random.Range(0, openTiles.Count);
                        tile = openTiles[r];
                        openTiles.RemoveAt(r);
                    }
                else
                {
                    // Replay reads the best layout's health positions. A position no longer in
                    // openTiles is still used, without a removal.
                    tile = bestLayout.healthPositions[g];
                    r = openTiles.IndexOf(tile);
                    if (r != -1) openTiles.RemoveAt(r);
                }
                // Health packs are labelled "health" so furniture skips their tiles.
                map[(int)tile.x, (int)tile.y] = "health";
                if (attempt == layoutTries)
                {
                    placed = (GameObject)UnityEngine.Object.Instantiate(this.healthPackPrefab, new Vector3(tile.x + 0.5f, 0.5f, tile.y + 0.5f), UnityEngine.Quaternion.identity);
                    placed.transform.parent = this.obstacleContainer.transform;
                    tracker = (TileTracker)placed.AddComponent(typeof(TileTracker));
                    tracker.tiles = new Vector2[] { tile };
                    tracker.value = 0;
                    tileObjects[(int)tile.x, (int)tile.y, 0] = placed;
                }
                else candidateLayout.healthPositions.Add(tile);
            }
            for (g = 0; g < this.numberOfUpgrades; g++)
            {
                attempts = 0;
                if (attempt != layoutTries || bestLayout == null) for (; ; )
                    {
                        attempts++;
                        blocked = false;
                        r = UnityEngine.Random.Range(0, openTiles.Count);
                        tile = openTiles[r];
                        for (h = (int)(tile.x - 1); h <= tile.x + 1; h++)
                        {
                            for (i = (int)(tile.y - 1); i <= tile.y + 1; i++) if (this.checkWallTile(new Vector2(h, i), map)) blocked = true;
                        }
                        // An upgrade needs a 3x3 block with no wall. Outside the tutorial, the
                        // search gives up after 20 tries. In the tutorial it keeps trying until it
                        // finds one.
                        if (blocked != true || attempts >= 20 && !(LevelControl.gameType == "tutorial"))
                        {
                            break;
                        }
                    }
                else if (bestLayout.upgradePositions.Count > g)
                {
                    tile = bestLayout.upgradePositions[g];
                    r = openTiles.IndexOf(tile);
                }
                else
                {
                    // If the best layout placed fewer upgrades than this count, the rest are not
                    // placed.
                    break;
                }
                // An upgrade type is drawn even when no spot was found. The tutorial always uses
                // the first one.
                if (LevelControl.gameType == "tutorial") upgrade = this.upgrades[0]; else upgrade = this.upgrades[UnityEngine.Random.Range(0, this.upgrades.Length)];
                // attempts is below 20 only when a clear spot was found, or when the position
                // comes from replay. Otherwise this upgrade is skipped and its tile stays open.
                if (attempts < 20 || LevelControl.gameType == "tutorial")
                {
                    // The tile is labelled with the upgrade's own type string.
                    map[(int)tile.x, (int)tile.y] = upgrade.type;
                    openTiles.RemoveAt(r);
                    if (attempt == layoutTries)
                    {
                        // totalUpgrades counts upgrades built on the final pass whenever a
                        // campaign object exists.
                        if (LevelControl.cCampaign != null) LevelControl.cCampaign.totalUpgrades = LevelControl.cCampaign.totalUpgrades + 1;
                        placed = (GameObject)UnityEngine.Object.Instantiate(upgrade.myPrefab, new Vector3(tile.x + 0.5f, 0.5f, tile.y + 0.5f), UnityEngine.Quaternion.identity);
                        tracker = (TileTracker)placed.AddComponent(typeof(TileTracker));
                        tracker.tiles = new Vector2[] { tile };
                        tracker.value = 0;
                        placed.transform.parent = this.obstacleContainer.transform;
                        tileObjects[(int)tile.x, (int)tile.y, 0] = placed;
                        if (scannersLeft > 0)
                        {
                            ((GadgetScannerControl)placed.GetComponent(typeof(GadgetScannerControl))).activated = true;
                            scannersLeft--;
                        }
                        else if (scanners.Count > g && !(UnityEngine.Random.value >= 0.5f))
                        {
                            ((GadgetScannerControl)placed.GetComponent(typeof(GadgetScannerControl))).activated = true;
                            scanners[g].activated = false;
                        }
                    }
                    else candidateLayout.upgradePositions.Add(tile);
                }
            }
            // initialOpenTiles is taken after the pickups are placed, so the furniture fill share
            // counts only tiles that are still open.
            initialOpenTiles = openTiles.Count;
            passes = 0;
            replayIndex = 0;
            this.spawnedStoryPedestal = false;
            if (attempt == layoutTries && bestLayout != null) replay = true; else replay = false;
            // Furniture keeps spawning until the share of open tiles used reaches
            // objectSpawnChance, for at most six passes. For example, with 100 open tiles and a
            // chance of 0.3, it stops once 70 or fewer remain. initialOpenTiles is a float so the
            // ratio is not integer division.
            while (passes <= 5 && 1.0f - openTiles.Count / initialOpenTiles < this.objectSpawnChance)
            {
                passes++;
                // Tiles are visited in openTiles order, which was shuffled, so furniture anchors
                // fall in random order.
                for (r = 0; r < openTiles.Count; r++)
                {
                    if (replay)
                    {
                        if (replayIndex >= bestLayout.furnitureObjects.Count)
                        {
                            break;
                        }
                        // During replay, r is held in place so the for loop keeps running, however
                        // openTiles shrinks. Only replayIndex reaching the end of furnitureObjects
                        // stops it.
                        r--;
                        // Replay walks the best layout's furniture list from the end. Stacked
                        // pieces were appended after their base piece, so each stacked piece is
                        // placed before the piece under it. That order is why the replayed base piece
                        // below must not overwrite "double wall".
                        potential = bestLayout.furnitureObjects[bestLayout.furnitureObjects.Count - 1 - replayIndex];
                        // The anchor tile is recovered by flooring the stored centre position.
                        g = UnityEngine.Mathf.FloorToInt(potential.myPosition.x);
                        h = UnityEngine.Mathf.FloorToInt(potential.myPosition.z);
                        replayIndex++;
                    }
                    else
                    {
                        // The fill target is checked again for every tile, so the pass stops as
                        // soon as enough tiles are covered, not at the end of the list.
                        if (!(1.0f - openTiles.Count / initialOpenTiles < this.objectSpawnChance))
                        {
                            break;
                        }
                        g = (int)openTiles[r].x;
                        h = (int)openTiles[r].y;
                    }
                    // Outside replay, only air tiles can anchor a piece. Replay places every
                    // recorded piece without this check.
                    if (map[g, h] == "air" || replay)
                    {
                        // A larger OrientPositionToWalls result gives a smaller exponent. A result
                        // of 1 maps to exponent 2.0 and a result of 6 maps to 0.5. Raising a 0..1
                        // roll to a smaller exponent pushes it up, which makes spawning on that
                        // tile less likely.
                        exponent = (this.OrientPositionToWalls(new Vector2(g, h), true) - 1) / 5f;
                        exponent = UnityEngine.Mathf.Lerp(0.5f, 2.0f, 1 - exponent);
                        roll = UnityEngine.Mathf.Pow(UnityEngine.Random.value, exponent);
                        // Example: with objectSpawnChance 0.4 and exponent 2, a raw value of 0.6
                        // gives 0.36, so the piece is tried. With exponent 0.5 the same value
                        // gives about 0.77, so the tile is skipped this pass.
                        if (roll < this.objectSpawnChance || replay)
                        {
                            if (!replay)
                            {
                                // The returned quarter-turn count becomes radians here. For
                                // example, 1 gives pi/2.
                                angle = this.OrientPositionToWalls(new Vector2(g, h), false) * 3.1415927f / 2;
                                // Candidates come from the room of the anchor tile. Each must fit
                                // every one of its tiles on air inside the level.
                                candidates = new List<Obstacle>();
                                for (i = 0; i < this.allRooms[this.roomMap[g, h]].furniturePieces.Count; i++)
                                {
                                    piece = this.allRooms[this.roomMap[g, h]].furniturePieces[i];
                                    fits = true;
                                    // maxInstances of 0 means no limit. The count is indexed by
                                    // the piece's slot in availableObstacles, so every room's
                                    // pieces must come from that list.
                                    if (instanceCounts[this.availableObstacles.IndexOf(piece)] < piece.maxInstances || piece.maxInstances == 0)
                                    {
                                        for (k = 0; k < piece.tiles.Length; k++)
                                        {
                                            // Rotates the piece's tile offset (x, y) by angle and
                                            // rounds to the grid. At a quarter turn, offset (1,0)
                                            // lands one tile up, at (g, h+1). The claiming loop below must
                                            // use the same formula, or the tiles checked here
                                            // differ from the tiles claimed there.
                                            tile.x = UnityEngine.Mathf.Round(g + UnityEngine.Mathf.Cos(angle) * piece.tiles[k].x + UnityEngine.Mathf.Cos(angle + 3.1415927f / 2) * piece.tiles[k].y);
                                            tile.y = UnityEngine.Mathf.Round(h + UnityEngine.Mathf.Sin(angle) * piece.tiles[k].x + UnityEngine.Mathf.Sin(angle + 3.1415927f / 2) * piece.tiles[k].y);
                                            if (tile.x < 0 || !(tile.x < levelWidth))
                                            {
                                                fits = false;
                                                break;
                                            }
                                            if (tile.y < 0 || !(tile.y < levelHeight))
                                            {
                                                fits = false;
                                                break;
                                            }
                                            if (map[(int)tile.x, (int)tile.y] != "air")
                                            {
                                                fits = false;
                                                break;
                                            }
                                        }
                                        if (fits) candidates.Add(piece);
                                    }
                                }
                            }
                            if (candidates.Count > 0 || replay)
                            {
                                // On a story level the first piece placed is the story pedestal,
                                // whatever the candidates are. It is not counted in
                                // instanceCounts.
                                if (!replay) if (storyLevel && !this.spawnedStoryPedestal)
                                    {
                                        piece = this.storyPedestal;
                                        this.spawnedStoryPedestal = true;
                                    }
                                    else
                                    {
                                        piece = candidates[UnityEngine.Random.Range(0, candidates.Count)];
                                        i = this.availableObstacles.IndexOf(piece);
                                        instanceCounts[i] = instanceCounts[i] + 1;
                                    }
                                else
                                {
                                    piece = potential.myFurniture;
                                    angle = potential.myRotation;
                                }
                                // Each piece's value is added to both running totals. The final
                                // pass's totalObstacles later divides the level's healing value.
                                totalObstacles = (int)(totalObstacles + piece.value);
                                totalFood = (int)(totalFood + piece.value);
                                // New pieces stand at 0.5. Replayed pieces use their recorded
                                // height: 0.5 for a base and 1.5 for a stacked piece.
                                if (!replay) spawnHeight = 0.5f; else spawnHeight = potential.myPosition.y;
                                if (attempt == layoutTries)
                                {
                                    // The model is turned by -angle in degrees, minus 90. Example:
                                    // an angle of pi/2 gives -180.
                                    placed = (GameObject)UnityEngine.Object.Instantiate(piece.graphic, new Vector3(g + 0.5f, spawnHeight, h + 0.5f), UnityEngine.Quaternion.Euler(0, -angle * 180 / 3.1415927f - 90, 0));
                                    placed.transform.parent = this.obstacleContainer.transform;
                                    tracker = (TileTracker)placed.AddComponent(typeof(TileTracker));
                                    if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(piece, this.storyPedestal))
                                    {
                                        tracker.storyPedestal = true;
                                        TutorialControl.ShowTutorial("story pedestal", placed.transform);
                                    }
                                    // The tracker's tile array is sized to the piece and filled in
                                    // the tile loop below.
                                    tracker.tiles = new Vector2[piece.tiles.Length];
                                    tracker.value = piece.value;
                                }
                                else
                                {
                                    potential = new PotentialFurniture();
                                    potential.myFurniture = piece;
                                    // Trials record the anchor position, a height of 0.5 and the
                                    // angle, so replay can rebuild the piece the same way.
                                    potential.myPosition = new Vector3(g + 0.5f, 0.5f, h + 0.5f);
                                    potential.myRotation = angle;
                                    candidateLayout.furnitureObjects.Add(potential);
                                }
                                for (k = 0; k < piece.tiles.Length; k++)
                                {
                                    tile.x = UnityEngine.Mathf.Round(g + UnityEngine.Mathf.Cos(angle) * piece.tiles[k].x + UnityEngine.Mathf.Cos(angle + 3.1415927f / 2) * piece.tiles[k].y);
                                    tile.y = UnityEngine.Mathf.Round(h + UnityEngine.Mathf.Sin(angle) * piece.tiles[k].x + UnityEngine.Mathf.Sin(angle + 3.1415927f / 2) * piece.tiles[k].y);
                                    i = openTiles.IndexOf(tile);
                                    if (i != -1)
                                    {
                                        // Removing a tile at or before the loop index moves later
                                        // tiles down by one, so r is moved back to avoid skipping
                                        // the next tile.
                                        if (i <= r) r--;
                                        openTiles.RemoveAt(i);
                                    }
                                    if (attempt == layoutTries)
                                    {
                                        // The tracker records the rotated tile whether or not it
                                        // was still in openTiles.
                                        tracker.tiles[k] = tile;
                                    }
                                    if (!replay)
                                    {
                                        if (piece.height == 1)
                                        {
                                            candidates = new List<Obstacle>();
                                            // Only a height-1 piece can carry a second piece, and
                                            // only on tiles its stackableTiles mask allows. The
                                            // chance is objectSpawnChance, and floored pieces are
                                            // never chosen for the top.
                                            if (!(UnityEngine.Random.value >= this.objectSpawnChance) && piece.stackableTiles[k] == true)
                                            {
                                                for (i = 0; i < this.allRooms[this.roomMap[(int)tile.x, (int)tile.y]].furniturePieces.Count; i++)
                                                {
                                                    stackPiece = this.allRooms[this.roomMap[(int)tile.x, (int)tile.y]].furniturePieces[i];
                                                    // A stacked piece is chosen by room and instance
                                                    // limit only. It is placed on this single tile
                                                    // without a fit check.
                                                    if (instanceCounts[this.availableObstacles.IndexOf(stackPiece)] < stackPiece.maxInstances || stackPiece.maxInstances == 0) if (!stackPiece.floored) candidates.Add(stackPiece);
                                                }
                                                if (candidates.Count > 0)
                                                {
                                                    stackPiece = candidates[UnityEngine.Random.Range(0, candidates.Count)];
                                                    i = this.availableObstacles.IndexOf(stackPiece);
                                                    instanceCounts[i] = instanceCounts[i] + 1;
                                                    totalObstacles = (int)(totalObstacles + stackPiece.value);
                                                    totalFood = (int)(totalFood + stackPiece.value);
                                                    if (attempt == layoutTries)
                                                    {
                                                        // The stacked piece sits at y 1.5 with the base's
                                                        // rotation. Its doodad spots are switched off, so it
                                                        // gets no doodads.
                                                        stacked = (GameObject)UnityEngine.Object.Instantiate(stackPiece.graphic, new Vector3(tile.x + 0.5f, 1.5f, tile.y + 0.5f), UnityEngine.Quaternion.Euler(0, -angle * 180 / 3.1415927f - 90, 0));
                                                        stacked.transform.parent = this.obstacleContainer.transform;
                                                        doodadSpots = stacked.GetComponentsInChildren<DoodadControl>();
                                                        for (s = 0; s < doodadSpots.Length; s++) doodadSpots[s].gameObject.collider.enabled = false;
                                                        stackTracker = (TileTracker)stacked.AddComponent(typeof(TileTracker));
                                                        stackTracker.tiles = new Vector2[1];
                                                        stackTracker.tiles[0] = tile;
                                                        stackTracker.value = stackPiece.value;
                                                        // The stacked piece fills layer 1 of the tile.
                                                        tileObjects[(int)tile.x, (int)tile.y, 1] = stacked;
                                                    }
                                                    else
                                                    {
                                                        potential = new PotentialFurniture();
                                                        potential.myFurniture = stackPiece;
                                                        // The recorded height of 1.5 is what tells replay
                                                        // that this was a stacked piece.
                                                        potential.myPosition = new Vector3(tile.x + 0.5f, 1.5f, tile.y + 0.5f);
                                                        potential.myRotation = angle;
                                                        candidateLayout.furnitureObjects.Add(potential);
                                                    }
                                                    // "double wall" marks a tile holding a low piece
                                                    // with a stacked piece on top. The doodad spot check
                                                    // below relies on this mark.
                                                    map[(int)tile.x, (int)tile.y] = "double wall";
                                                }
                                                else map[(int)tile.x, (int)tile.y] = "low wall";
                                            }
                                            else map[(int)tile.x, (int)tile.y] = "low wall";
                                        }
                                        else if (piece.height == 2) map[(int)tile.x, (int)tile.y] = "high wall";
                                    }
                                    else if (spawnHeight == 0.5f)
                                    {
                                        if (piece.height == 1)
                                        {
                                            // A replayed low base piece keeps "double wall" when
                                            // the stacked piece above it was placed first, so its
                                            // tile still reads as carrying two levels.
                                            if (map[(int)tile.x, (int)tile.y] != "double wall") map[(int)tile.x, (int)tile.y] = "low wall";
                                        }
                                        else map[(int)tile.x, (int)tile.y] = "high wall";
                                    }
                                    else
                                    {
                                        // In replay, a spawn height other than 0.5 means a stacked
                                        // piece, so its tile is marked as carrying two levels.
                                        map[(int)tile.x, (int)tile.y] = "double wall";
                                    }
                                    if (replay)
                                    {
                                        // In replay, a base piece goes into layer 0 and a stacked
                                        // piece, above height 1, into layer 1.
                                        if (spawnHeight == 0.5f)
                                        {
                                            tileObjects[(int)tile.x, (int)tile.y, 0] = placed;
                                        }
                                        else if (!(spawnHeight <= 1.0f))
                                        {
                                            tileObjects[(int)tile.x, (int)tile.y, 1] = placed;
                                        }
                                    }
                                    else
                                    {
                                        // Outside replay, layer 0 always gets the placed piece.
                                        tileObjects[(int)tile.x, (int)tile.y, 0] = placed;
                                    }
                                }
                                if (attempt == layoutTries)
                                {
                                    // Doodads are added only on the final pass, at the placed
                                    // piece's marked spots.
                                    doodadSpots = placed.GetComponentsInChildren<DoodadControl>();
                                    if (doodadSpots.Length > 0)
                                    {
                                        for (k = 0; k < doodadSpots.Length; k++)
                                        {
                                            fits = true;
                                            if (doodadSpots[k].checkTile)
                                            {
                                                // Flooring y + 0.1 puts a spot at height 1.0, or
                                                // slightly below it, on level 1.
                                                doodadTile = new Vector3(UnityEngine.Mathf.Floor(doodadSpots[k].transform.position.x), UnityEngine.Mathf.Floor(doodadSpots[k].transform.position.y + 0.1f), UnityEngine.Mathf.Floor(doodadSpots[k].transform.position.z));
                                                // A doodad spot one unit up is used only when it
                                                // lies inside the level and its tile holds no
                                                // stacked piece. A spot outside the level is always
                                                // dropped.
                                                if (doodadTile.y == 1) if (!(doodadTile.x < 0) && !(doodadTile.x >= levelWidth) && !(doodadTile.z < 0) && !(doodadTile.z >= levelHeight))
                                                    {
                                                        if (map[(int)doodadTile.x, (int)doodadTile.z] == "double wall") fits = false;
                                                    }
                                                    else fits = false;
                                            }
                                            if (fits)
                                            {
                                                spotBounds = doodadSpots[k].gameObject.collider.bounds;
                                                placedBounds = new List<Bounds>();
                                                for (s = 0; s < 10; s++)
                                                {
                                                    fits = true;
                                                    // Up to ten random doodads are tried per spot, each
                                                    // inset 0.1 from the spot's edges. Any doodad that
                                                    // sticks out of the spot or overlaps one already
                                                    // kept is destroyed at once.
                                                    doodadOffset = new Vector3(UnityEngine.Random.Range(-spotBounds.extents.x + 0.1f, spotBounds.extents.x - 0.1f), 0, UnityEngine.Random.Range(-spotBounds.extents.z + 0.1f, spotBounds.extents.z - 0.1f));
                                                    if (doodadSpots[k].smallDoodad) doodadPrefab = this.smallDoodads[UnityEngine.Random.Range(0, this.smallDoodads.Length)]; else doodadPrefab = this.doodads[UnityEngine.Random.Range(0, this.doodads.Length)];
                                                    // Each doodad is stood up with -90 about x and given
                                                    // a random yaw.
                                                    doodad = (GameObject)UnityEngine.Object.Instantiate(doodadPrefab, doodadSpots[k].transform.position + doodadOffset, UnityEngine.Quaternion.Euler(-90, UnityEngine.Random.Range(0.0f, 360.0f), 0));
                                                    if (doodad.collider.bounds.min.x < spotBounds.min.x || !(doodad.collider.bounds.min.z >= spotBounds.min.z)) fits = false;
                                                    if (doodad.collider.bounds.max.x > spotBounds.max.x || !(doodad.collider.bounds.max.z <= spotBounds.max.z)) fits = false;
                                                    if (fits)
                                                    {
                                                        for (u = 0; u < placedBounds.Count; u++) if (doodad.collider.bounds.Intersects(placedBounds[u])) fits = false;
                                                    }
                                                    if (fits)
                                                    {
                                                        placedBounds.Add(doodad.collider.bounds);
                                                        doodad.transform.parent = placed.transform;
                                                        doodad.collider.enabled = false;
                                                    }
                                                    else UnityEngine.Object.DestroyImmediate(doodad);
                                                }
                                            }
                                            // Spot colliders are turned off after use so they do
                                            // not act as obstacles in play.
                                            doodadSpots[k].gameObject.collider.enabled = false;
                                        }
                                        // Combining comes after the doodads are parented, so they
                                        // merge into the piece.
                                        placed.AddComponent(typeof(CombineChildren));
                                        placed.AddComponent(typeof(NoShadows));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Each pass is scored by how far the chasers can get: minPath is the shortest of their
            // capped paths and averagePath is their mean.
            minPath = 999;
            averagePath = 0;
            // furnitureFitness is switched on only around this scoring loop.
            Pathfinding.furnitureFitness = true;
            if (LevelControl.gameType == "operation" && ChallengeControl.selectedOperation.mashySmashyMode)
            {
                // In mashy smashy mode, the hero's start tile is the only chaser used for scoring.
                chaserTiles = new List<Vector2>();
                chaserTiles.Add(heroSpawnPosition);
            }
            for (g = 0; g < chaserTiles.Count; g++)
            {
                // With furnitureFitness set, each chaser's path toward the off-map point (-10,-10)
                // is measured with a cap of 25. The step count is the score.
                pathSteps = Pathfinding.FindPath(chaserTiles[g], new Vector2(-10, -10), 25).Count;
                averagePath += pathSteps;
                if (pathSteps < minPath) minPath = pathSteps;
            }
            // With no chasers, only the final pass runs. minPath stays 999 and averagePath becomes
            // NaN from 0 / 0, and since 999 is above a bestMinPath of 0 the pass is still
            // recorded.
            averagePath /= chaserTiles.Count;
            Pathfinding.furnitureFitness = false;
            // A layout wins when its shortest chaser escape path is longer than the best so far.
            // On a tie, the longer average path wins. A strictly equal average keeps the earlier
            // layout.
            if (minPath > bestMinPath || (minPath == bestMinPath && !(averagePath <= bestAveragePath)))
            {
                if (minPath == bestMinPath && !(averagePath <= bestAveragePath)) UnityEngine.MonoBehaviour.print("tiebreaker: " + averagePath + " vs " + bestAveragePath);
                // Example: a trial with minPath 8 and average 11 is replaced by a later trial with
                // minPath 8 and average 12, but not by one with minPath 7 and average 20.
                bestMinPath = minPath;
                bestAveragePath = averagePath;
                bestLayout = candidateLayout;
            }
        }
        // Boss permawalls are cleared only after furniture placement, so no furniture sits on
        // them. They then become open tiles.
        if (endingLevel == 2)
        {
            for (g = 0; g < levelWidth; g++)
            {
                for (h = 0; h < levelHeight; h++) if (map[g, h] == "permawall")
                    {
                        map[g, h] = "air";
                        openTiles.Add(new Vector2(g, h));
                    }
            }
            // The boss spawns at bossSpawnPosition, turned 90 degrees about y.
            cBoss = (GameObject)UnityEngine.Object.Instantiate(this.bossPrefab, this.bossSpawnPosition, UnityEngine.Quaternion.Euler(0, 90, 0));
            cBossScript = (BossControl)cBoss.GetComponent(typeof(BossControl));
        }
        this.allClusteredObstacles = new List<GameObject>();
        this.clusterTargets = new List<GameObject>();
        this.allObstacleClusters = new List<GameObject>();
        this.allWallClusters = new List<GameObject>();
        new GameObject();
        for (g = 0; g < levelWidth; g++)
        {
            // Enemy tiles become air here, so the floor trap patches below may grow across them.
            for (h = 0; h < levelHeight; h++) if (map[g, h] == "enemy") map[g, h] = "air";
        }
        // totalObstacles holds the final pass's sum, so healing is spread over the furniture that
        // was actually built.
        healingMult = LevelControl.cLevel.totalHealingValue / totalObstacles;
        List<Vector2> nextFrontier = null;
        List<Vector2> frontier = null;
        List<Vector2> trapArea = null;
        int step = 0;
        bool sparse = false;
        // Each trap patch grows outward from a random open tile, one ring per step, across air
        // tiles only. In sparse mode, odd rings are skipped, which leaves gaps between rings. A
        // tile reached from more than one side is listed more than once, which is harmless.
        for (g = 0; g < tileTrapCount; g++) if (openTiles.Count > 0)
            {
                // With autoDifficulty, a patch is dense when a roll falls below the level's
                // difficulty, so at difficulty 0.7 about 7 patches in 10 are dense. Otherwise
                // dense and sparse are equally likely.
                if (LevelControl.cLevel.autoDifficulty) if (!(UnityEngine.Random.value >= LevelControl.cLevel.difficulty)) sparse = false; else sparse = true; else if (!(UnityEngine.Random.value >= 0.5f)) sparse = false; else sparse = true;
                // Until hard floor traps are unlocked, patches are always sparse.
                if (!UnlockControl.IsTrapUnlocked("hard floor")) sparse = true;
                nextFrontier = new List<Vector2>();
                frontier = new List<Vector2>();
                trapArea = new List<Vector2>();
                // The centre is drawn from openTiles but not removed, so two patches may share a
                // centre.
                trapCenter = openTiles[UnityEngine.Random.Range(0, openTiles.Count)];
                trapRadius = UnityEngine.Random.Range(this.trapMinRadius, this.trapMaxRadius);
                trapArea.Add(trapCenter);
                frontier.Add(trapCenter);
                step = 0;
                // Growth continues while step is not above trapRadius, which gives
                // floor(trapRadius) + 1 rings. Example: a radius of 2.5 grows rings 1 to 3, and a
                // sparse patch keeps the centre plus the tiles added on ring 2.
                while (!(step > trapRadius) && frontier.Count > 0)
                {
                    step++;
                    while (frontier.Count > 0)
                    {
                        tile = frontier[0];
                        if (!(tile.x <= 0) && map[(int)(tile.x - 1), (int)tile.y] == "air")
                        {
                            // In sparse mode a tile on an odd ring still joins the frontier, so
                            // growth carries on past it even though it is not trapped.
                            nextFrontier.Add(new Vector2(tile.x - 1, tile.y));
                            if (step % 2 == 0 || !sparse) trapArea.Add(new Vector2(tile.x - 1, tile.y));
                        }
                        if (!(tile.x >= levelWidth - 1) && map[(int)(tile.x + 1), (int)tile.y] == "air")
                        {
                            nextFrontier.Add(new Vector2(tile.x + 1, tile.y));
                            if (step % 2 == 0 || !sparse) trapArea.Add(new Vector2(tile.x + 1, tile.y));
                        }
                        if (!(tile.y <= 0) && map[(int)tile.x, (int)(tile.y - 1)] == "air")
                        {
                            nextFrontier.Add(new Vector2(tile.x, tile.y - 1));
                            if (step % 2 == 0 || !sparse) trapArea.Add(new Vector2(tile.x, tile.y - 1));
                        }
                        if (!(tile.y >= levelHeight - 1) && map[(int)tile.x, (int)(tile.y + 1)] == "air")
                        {
                            nextFrontier.Add(new Vector2(tile.x, tile.y + 1));
                            if (step % 2 == 0 || !sparse) trapArea.Add(new Vector2(tile.x, tile.y + 1));
                        }
                        frontier.RemoveAt(0);
                    }
                    // The next ring becomes the frontier for the following step.
                    while (nextFrontier.Count > 0)
                    {
                        frontier.Add(nextFrontier[0]);
                        nextFrontier.RemoveAt(0);
                    }
                }
                // Patch tiles are labelled trap. A tile listed twice is simply labelled twice.
                for (h = 0; h < trapArea.Count; h++) map[(int)trapArea[h].x, (int)trapArea[h].y] = "trap";
            }
        // bigFloorTraps is read only in challenge mode and runs after the random patches, so it
        // adds to them.
        if (LevelControl.gameType == "challenge" && ChallengeControl.selectedChallenge.bigFloorTraps != 0)
        {
            for (g = 0; g < levelWidth; g++)
            {
                // Big floor traps cover every air tile when the setting is 2, or a checkerboard of
                // them when it is 1.
                for (h = 0; h < levelHeight; h++) if (map[g, h] == "air") if ((g + h) % 2 == 0 || ChallengeControl.selectedChallenge.bigFloorTraps == 2) map[g, h] = "trap";
            }
        }
        // Every trap tile gets a trap object at a random quarter turn and is listed in
        // TileTrapControl.trapTiles. It then returns to air, so the label blocks nothing later.
        for (g = 0; g < levelWidth; g++)
        {
            for (h = 0; h < levelHeight; h++)
            {
                if (map[g, h] == "trap")
                {
                    TileTrapControl.trapTiles.Add(new Vector2(g, h));
                    spawned = (GameObject)UnityEngine.Object.Instantiate(this.tileTrapPrefab, new Vector3(g + 0.5f, 0.001f, h + 0.5f), UnityEngine.Quaternion.Euler(0, 90 * UnityEngine.Random.Range(0, 4), 0));
                    spawned.transform.parent = this.tileTrapContainer.transform;
                    map[g, h] = "air";
                }
                // Sequence pad tiles return to air in the same pass.
                if (map[g, h] == "sequence") map[g, h] = "air";
            }
        }
        this.tileTrapContainer.AddComponent(typeof(CombineChildren));
        this.tileTrapContainer.AddComponent(typeof(NoCastShadows));
        // Objective tiles are freed only now, so traps and furniture above could not use them.
        if (objective == "key") map[(int)keyPosition.x, (int)keyPosition.y] = "air";
        if (objective == "sequence")
        {
            for (g = 0; g < this.sequenceSpawnPositions.Count; g++) map[(int)this.sequenceSpawnPositions[g].x, (int)this.sequenceSpawnPositions[g].y] = "air";
        }
        // Pillar and exterior wall containers are combined only now, after every piece has been
        // parented.
        for (g = 0; g < pillarContainers.Count; g++)
        {
            pillarContainers[g].AddComponent(typeof(CombineChildren));
            pillarContainers[g].AddComponent(typeof(NoShadows));
            pillarContainers[g].layer = 9;
        }
        for (g = 0; g < exteriorWalls.Count; g++)
        {
            exteriorWalls[g].AddComponent(typeof(CombineChildren));
            exteriorWalls[g].AddComponent(typeof(NoShadows));
            exteriorWalls[g].layer = 9;
        }
        // The ambient occlusion strips are raised a quarter unit after placement, which lifts them
        // all together.
        Vector3 aoPosition = this.aoContainer.transform.position;
        aoPosition.y = this.aoContainer.transform.position.y + 0.25f;
        this.aoContainer.transform.position = aoPosition;
        this.aoContainer.AddComponent(typeof(CombineChildren));
        this.aoContainer.AddComponent(typeof(NoShadows));
        this.aoContainer.AddComponent(typeof(NoCastShadows));
        this.aoContainer.layer = 9;
    }
}
