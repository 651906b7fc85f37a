/*
 * Builds the boss arena's permanent walls, answers tile-type queries on the level grid, and
 * removes obstacles from that grid by stealing or smashing them. All of it works on shared static
 * state: the string grid `map`, the two-layer `tileObjects` grid (layer 1 sits on top of layer 0),
 * `openTiles`, and the score and food counters. Each removal follows the same order: it updates
 * the counters and bonuses, calls BreakCluster on the object, attaches an ObstacleSteal or
 * ObstacleSmash component with the particle effect, disables the colliders, and then clears the
 * grid slot and the map entry. StealTile and BreakTile call themselves on the other tiles a
 * multi-tile object covers, so one removal can clear a whole footprint.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class GodControl : MonoBehaviour{

//------------------------------------------------------------------

public virtual void makeBossPermawalls() {
int dc;
int r;
int idx;
// Random.Range with ints excludes the upper bound, so wallHeight is 3, 4 or 5, and averageWalls is
// 4.5.
int startingWalls = 3;
int endingWalls = 6;
float averageWalls = (startingWalls + endingWalls)/2f;
int wallHeight = Random.Range(startingWalls, endingWalls);
// Mirrors wallHeight around the average, so 3 gives 6, 4 gives 5 and 5 gives 4 boundary bands.
int boundaryHeight = (int)((2*averageWalls) - (wallHeight));
List<int> diceIndices = new List<int>(new int[]{0, 1, 2, 3, 4, 5});

// Each pass removes one random entry, which leaves exactly wallHeight block indices, still in
// ascending order because RemoveAt keeps order.
for(dc = 6; dc > wallHeight; dc--){
    diceIndices.RemoveAt(Random.Range(0, diceIndices.Count));
}

// The integer range 1 to Count-2 never picks the first or last kept block, so the boss spawns in
// an inner block. With three kept blocks {0,2,5}, index 1 is chosen, bsIndex is 2 and the spawn x
// is 7.
int bsIndex = diceIndices[Random.Range(1, diceIndices.Count - 1)];
bossSpawnPosition = new Vector3((bsIndex*3)+1, 0, 4);

for(dc = 0; dc < levelWidth; dc++){
    for(r = 0; r < levelHeight; r++){

        // Columns come in groups of three; in each kept group the first two columns become
        // permawall and the third stays open. Cells that become walls are taken out of openTiles
        // so nothing treats them as walkable.
        if(dc%3 != 2 && diceIndices.IndexOf(dc/3) != -1){
            map[dc, r] = "permawall";

            idx = openTiles.IndexOf(new Vector2(dc, r));
            if(idx != -1) openTiles.RemoveAt(idx);
        }
    }
}

bool doWall = false;
int remainingTiles;

List<int> boundaryIndices = new List<int>(new int[]{0, 1, 2, 3, 4, 5});

// The same removal scheme keeps boundaryHeight row-band indices, between 4 and 6 of them.
for(dc = 6; dc > boundaryHeight; dc--){
    boundaryIndices.RemoveAt(Random.Range(0, boundaryIndices.Count));
}

for(dc = 0; dc < levelWidth; dc++){
    for(r = 0; r < levelHeight; r++){

        if(r%3 != 2 && boundaryIndices.IndexOf(r/3) != -1){
            // dc/3 is already integer division, so this is the column's block index. The loop
            // below counts down from it to 0.
            remainingTiles = (int)Mathf.Floor(dc/3);

            // The band's position in boundaryIndices sets the starting parity: even positions
            // start as wall, odd ones start open.
            if(Mathf.Floor(boundaryIndices.IndexOf(r/3))%2 == 0) doWall = true;
            else doWall = false;

            // Flips doWall once for every kept column block at or left of this column. Example:
            // diceIndices {1,3,4}, band position 0 and dc 10 (block 3) gives two flips over blocks
            // 1 and 3, so the cell stays wall. This produces the alternating checkerboard of
            // boundary segments.
            while(remainingTiles >= 0){
                if(diceIndices.IndexOf(remainingTiles) != -1){
                    if(doWall) doWall = false;
                    else doWall = true;
                }

                remainingTiles -= 1;
            }

            if(doWall){
                map[dc, r] = "permawall";

                idx = openTiles.IndexOf(new Vector2(dc, r));
                if(idx != -1) openTiles.RemoveAt(idx);
            }
        }
    }
}


// Appends whatever stayed open to nonRoadTiles. The list is not cleared first.
for(dc = 0; dc < openTiles.Count; dc++){
    nonRoadTiles.Add(openTiles[dc]);
}
}

/// <summary>
/// Anything off the grid counts as a wall. The bounds tests come first, and because ||
/// short-circuits, the array is never indexed out of range.
/// </summary>
public virtual bool checkWallTile(Vector2 cTile, string[,] map){
    return (cTile.x < 0 || cTile.x >= levelWidth || cTile.y < 0 || cTile.y >= levelHeight ||
        map[(int)cTile.x, (int)cTile.y] == "permawall" || map[(int)cTile.x, (int)cTile.y] == "outside");
}

/// <summary>
/// Unlike checkWallTile, an off-grid tile here yields false. checkRoomlessTile below uses the same
/// pattern.
/// </summary>
public virtual bool checkDoorTile(Vector2 cTile, string[,] map){
    return (cTile.x >= 0 && cTile.x < levelWidth && cTile.y >= 0 && cTile.y < levelHeight &&
        map[(int)cTile.x, (int)cTile.y] == "door");
}

public virtual bool checkRoomlessTile(Vector2 cTile, string[,] map){
    return (cTile.x >= 0 && cTile.x < levelWidth && cTile.y >= 0 && cTile.y < levelHeight &&
        map[(int)cTile.x, (int)cTile.y] == "roomless");
}

/// <summary>
/// allClusteredObstacles and clusterTargets are parallel lists: entry i of each belongs to the same
/// obstacle. The target's cluster entry is looked up, and if its renderer is still on, it is hidden
/// and each member obstacle of that cluster has its own mesh renderer shown instead. Because the
/// renderer is switched off first, later calls for any member of the same cluster do nothing.
/// </summary>
public static void BreakCluster(GameObject target){
int listIndex = myScript.allClusteredObstacles.IndexOf(target);
int dc;
GameObject traceTarget = null;
GameObject traceTargetObject = null;
MeshFilter tempMeshFilter = null;
MeshFilter[] tempMeshFilters = null;

if(listIndex != -1){
    traceTarget = myScript.clusterTargets[listIndex];
    if(traceTarget.renderer.enabled){
        traceTarget.renderer.enabled = false;
        // Scans the whole list because several obstacles can share the same cluster target.
        for(dc = 0; dc < myScript.clusterTargets.Count; dc++){
            if(myScript.clusterTargets[dc] == traceTarget){
                traceTargetObject = myScript.allClusteredObstacles[dc];
                tempMeshFilter = traceTargetObject.GetComponent<MeshFilter>();
                // When the obstacle has no MeshFilter of its own, or its MeshFilter has no
                // renderer, the first child MeshFilter not named "Furniture Shiner" is used
                // instead.
                if(tempMeshFilter == null){
                    tempMeshFilters = traceTargetObject.GetComponentsInChildren<MeshFilter>();
                    for(int ab = 0; ab < tempMeshFilters.Length; ab++){
                        if(tempMeshFilters[ab].gameObject.name != "Furniture Shiner"){
                            tempMeshFilter = tempMeshFilters[ab];
                            break;
                        }
                    }
                }
                else if(tempMeshFilter.renderer == null)
                {
                    tempMeshFilters = traceTargetObject.GetComponentsInChildren<MeshFilter>();
                    for(int ar = 0; ar < tempMeshFilters.Length; ar++){
                        if(tempMeshFilters[ar].gameObject.name != "Furniture Shiner"){
                            tempMeshFilter = tempMeshFilters[ar];
                            break;
                        }
                    }
                }
                tempMeshFilter.renderer.enabled = true;
            }
        }
    }
}
}

/// <summary>
/// Steals one tile. If a layer-1 object is present, only that object is taken and the tile drops to
/// a low wall. Otherwise layer 0 is handled: pickups are applied, and then the object and its whole
/// footprint are removed. Score, charge and the food bonus are settled from totalValue at the end.
/// </summary>
public static void StealTile(Vector2 tile){
ObstacleSteal scr = null;
TileTracker tracker = null;
int dc;
Collider[] objs = null;
float totalValue = 0;
FurnitureShineControl tempScr;
bool actuallySteal;
GadgetBoxControl tempGadgetScript;
int invSlots;

    // The tile must be on the grid, must hold a layer-0 object and must not be a permawall;
    // otherwise nothing happens.
    if(tile.x >= 0 && tile.x < levelWidth && tile.y >= 0 && tile.y < levelHeight && tileObjects[(int)tile.x, (int)tile.y, 0] != null && map[(int)tile.x, (int)tile.y] != "permawall"){

        if(tileObjects[(int)tile.x, (int)tile.y, 1] != null){
            tracker = tileObjects[(int)tile.x, (int)tile.y, 1].GetComponent<TileTracker>();
            // Only wall-type tiles add their tracker value to the stolen count and the score.
            if(tracker != null && (map[(int)tile.x, (int)tile.y] == "low wall" || map[(int)tile.x, (int)tile.y] == "high wall" || map[(int)tile.x, (int)tile.y] == "double wall")){
                stolenObstacles = (int)(stolenObstacles + tracker.value);
                totalValue += tracker.value;
            }

            BreakCluster(tileObjects[(int)tile.x, (int)tile.y, 1]);

            scr = tileObjects[(int)tile.x, (int)tile.y, 1].AddComponent<ObstacleSteal>();
            scr.particleEffect = myScript.obstacleStealParticleEffect;

            objs = tileObjects[(int)tile.x, (int)tile.y, 1].GetComponentsInChildren<Collider>();
            foreach(Collider tempCol in objs) tempCol.enabled = false;
            if(tileObjects[(int)tile.x, (int)tile.y, 1].collider != null) tileObjects[(int)tile.x, (int)tile.y, 1].collider.enabled = false;

            scr.hero = staticHero.transform;

            tileObjects[(int)tile.x, (int)tile.y, 1] = null;
            // Layer 0 is still there, so the tile now reports as a low wall rather than air.
            map[(int)tile.x, (int)tile.y] = "low wall";
        }else{

            // Cleared when a pickup is refused. The object then stays in place and its
            // FurnitureShineControl gets failTimer set to 1.
            actuallySteal = true;

            if(map[(int)tile.x, (int)tile.y] == "gadget"){

                tempGadgetScript = tileObjects[(int)tile.x, (int)tile.y, 0].GetComponent<GadgetBoxControl>();
                if(PlayerControl.inventory.Count < PlayerControl.inventorySlots){
                    myScript.gadgetBoxSound.Play();
                    heroScript.pickupGadget(tempGadgetScript.myItem);
                    // Relies on pickupGadget having appended the item, so the last inventory entry
                    // is the new one.
                    PlayerControl.inventory[PlayerControl.inventory.Count-1].mandatory = tempGadgetScript.mandatory;
                    if(tempGadgetScript.mandatory){
                        PlayerControl.inventory[PlayerControl.inventory.Count-1].charge = tempGadgetScript.charge;

                        PlayerControl.droppedMandatories--;
                        InterfaceControl.mandatoryBoxes.RemoveAt(InterfaceControl.mandatoryBoxes.IndexOf(tempGadgetScript.myGraphic.transform));
                    }
                }else{
                    // With a full inventory the gadget box stays in place and inventoryFull is
                    // raised.
                    tempScr = tempGadgetScript.gameObject.GetComponent<FurnitureShineControl>();
                    tempScr.failTimer = 1;

                    PlayerControl.inventoryFull = true;
                    actuallySteal = false;
                }
            }

            if(map[(int)tile.x, (int)tile.y] == "health"){
                myScript.healthBoxSound.Play();
                // Picking up health while already at maxHealth earns the 0.25 gluttony bonus, in
                // campaign and operation modes only.
                if(PlayerControl.health >= heroScript.maxHealth && (LevelControl.gameType == "campaign" || LevelControl.gameType == "operation")){
                    LevelControl.cCampaign.bonuses += (0.25F);
                    InterfaceControl.MakeBonus("BONUS:  gluttony");
                }
                PlayerControl.health += myScript.healthPackValue;
            }

            if(map[(int)tile.x, (int)tile.y] == "inventory"){
                // Upgrade boxes stay locked until the objective is complete (or there is none) and
                // enough obstacles are stolen. With 40 obstacles and a burglaryGoal of 0.5, that
                // means at least 20. The scanner and multiplier checks below use the same test.
                if((!objectiveComplete && objective != "none") || stolenObstacles < (totalObstacles*myScript.burglaryGoal)){
                    actuallySteal = false;
                    tempScr = tileObjects[(int)tile.x, (int)tile.y, 0].GetComponent<FurnitureShineControl>();
                    tempScr.failTimer = 1;
                }else{
                    myScript.upgradeBoxSound.Play();
                    // The slot cap is 3, rising to 5 from level 11. Once the cap is reached, each
                    // further box grants +0.5 multiplier instead.
                    invSlots = 3;
                    if(UnlockControl.currentLevel >= 11) invSlots += 2;
                    if(PlayerControl.inventorySlots < invSlots){
                        PlayerControl.inventorySlots++;
                        if(PlayerControl.inventorySlots == invSlots) InterfaceControl.MakeBonus("max inventory");
                        else InterfaceControl.MakeBonus("+1 inventory");
                        TutorialControl.ShowTutorial("inventory", PlayerControl.headLocation);
                    }else{
                        LevelControl.cCampaign.multiplier += 0.5f;
                        InterfaceControl.MakeBonus("+0.5 multiplier");
                        TutorialControl.ShowTutorial("multiplier", PlayerControl.headLocation);
                    }
                }
            }

            if(map[(int)tile.x, (int)tile.y] == "scanner"){
                if((!objectiveComplete && objective != "none") || stolenObstacles < (totalObstacles*myScript.burglaryGoal)){
                    actuallySteal = false;
                    tempScr = tileObjects[(int)tile.x, (int)tile.y, 0].GetComponent<FurnitureShineControl>();
                    tempScr.failTimer = 1;
                }else{
                    myScript.upgradeBoxSound.Play();
                    PlayerControl.scanners++;
                    InterfaceControl.MakeBonus("+1 scanner");
                    TutorialControl.ShowTutorial("scanner", PlayerControl.headLocation);
                }
            }

            if(map[(int)tile.x, (int)tile.y] == "multiplier"){
                if((!objectiveComplete && objective != "none") || stolenObstacles < (totalObstacles*myScript.burglaryGoal)){
                    actuallySteal = false;
                    tempScr = tileObjects[(int)tile.x, (int)tile.y, 0].GetComponent<FurnitureShineControl>();
                    tempScr.failTimer = 1;
                }else{
                    myScript.upgradeBoxSound.Play();
                    LevelControl.cCampaign.multiplier += 0.5f;
                    InterfaceControl.MakeBonus("+0.5 multiplier");
                    TutorialControl.ShowTutorial("multiplier", PlayerControl.headLocation);
                }
            }

            // Objects tagged "Permawall" are never removed here, even after a pickup has been
            // applied.
            if(actuallySteal && tileObjects[(int)tile.x, (int)tile.y, 0].tag != "Permawall"){
                tracker = tileObjects[(int)tile.x, (int)tile.y, 0].GetComponent<TileTracker>();
                if(tracker != null){
                    // Story pedestals bump the persisted "Stories Found" count and save it
                    // immediately.
                    if(tracker.storyPedestal){
                        UnlockControl.storiesFound++;
                        Debug.Log("found story: " + UnlockControl.storiesFound);
                        JSONPlayerPrefs.SetInt("Stories Found", UnlockControl.storiesFound);

                        InterfaceControl.MakeBonusText("New Data Found");

                        myScript.storyWindow.AddStory();
                        VoiceoverControl.PlayEntry(StoryWindowControl.lastStory, StoryWindowControl.lastEntry);

                        JSONPlayerPrefs.Save();
                    }

                    if(map[(int)tile.x, (int)tile.y] == "low wall" || map[(int)tile.x, (int)tile.y] == "high wall" || map[(int)tile.x, (int)tile.y] == "double wall"){
                        stolenObstacles = (int)(stolenObstacles + tracker.value);
                        totalValue += tracker.value;
                    }
                    // Clears every tile the object covers. Any layer-1 object on those tiles is
                    // stolen first through a recursive call, which adds its own score. Each
                    // covered tile is then set to air and added to openTiles once.
                    for(dc = 0; dc < tracker.tiles.Length; dc++){
                        if(tileObjects[(int)tracker.tiles[dc].x, (int)tracker.tiles[dc].y, 1] != null) StealTile(new Vector2(tracker.tiles[dc].x, tracker.tiles[dc].y));

                        if(map[(int)tracker.tiles[dc].x, (int)tracker.tiles[dc].y] != "air"){
                            map[(int)tracker.tiles[dc].x, (int)tracker.tiles[dc].y] = "air";

                            if(openTiles.IndexOf(tracker.tiles[dc]) == -1) openTiles.Add(tracker.tiles[dc]);
                        }
                    }
                }

                BreakCluster(tileObjects[(int)tile.x, (int)tile.y, 0]);
                scr = tileObjects[(int)tile.x, (int)tile.y, 0].AddComponent<ObstacleSteal>();
                scr.particleEffect = myScript.obstacleStealParticleEffect;
                objs = tileObjects[(int)tile.x, (int)tile.y, 0].GetComponentsInChildren<Collider>();
                foreach(Collider tempCol2 in objs) tempCol2.enabled = false;
                if(tileObjects[(int)tile.x, (int)tile.y, 0].collider != null) tileObjects[(int)tile.x, (int)tile.y, 0].collider.enabled = false;

                scr.hero = staticHero.transform;

                tileObjects[(int)tile.x, (int)tile.y, 0] = null;
                map[(int)tile.x, (int)tile.y] = "air";
            }
        }

        // The bonus doubling applies only strictly past the goal: with a goal of 20, it needs 21
        // or more stolen. This count includes what this call just added.
        if(stolenObstacles > (totalObstacles*myScript.burglaryGoal)) totalValue *= 2;
        if(LevelControl.gameType == "campaign" || LevelControl.gameType == "operation") LevelControl.cCampaign.score += totalValue;

        // The max-food bonus fires at most once per level, through gotFoodBonus, and only on a
        // steal that actually earned value.
        if(stolenObstacles == totalFood && totalValue > 0 && !gotFoodBonus){
            gotFoodBonus = true;
            if(LevelControl.gameType == "campaign" || LevelControl.gameType == "operation"){
                LevelControl.cCampaign.bonuses += (0.25F);
                InterfaceControl.MakeBonus("BONUS:  max food");
            }
            maxFood = true;
        }

        // Stolen value feeds the hero's charge in every game mode, not only in campaign or
        // operation.
        PlayerControl.newCharge += totalValue;

        // A successful steal of the tile in lastBlock resets it to (-1,-1), which lies off the
        // grid.
        if(totalValue > 0 && tile == lastBlock) lastBlock = new Vector2(-1, -1);
    }
}

/// <summary>
/// Removes a permawall tile and returns 1, or returns 0 if the tile is off the grid, is not a
/// permawall or has no object, so callers can add up the results. Only child colliders are disabled
/// here; BreakCluster runs after the steal component is added.
/// </summary>
public static int StealPermawall(Vector2 tile){
ObstacleSteal scr = null;
int dc;
Collider[] objs = null;

if(tile.x >= 0 && tile.x < levelWidth && tile.y >= 0 && tile.y < levelHeight && map[(int)tile.x, (int)tile.y] == "permawall" && tileObjects[(int)tile.x, (int)tile.y, 0] != null){
    scr = tileObjects[(int)tile.x, (int)tile.y, 0].AddComponent<ObstacleSteal>();
    scr.particleEffect = myScript.obstacleStealParticleEffect;
    objs = tileObjects[(int)tile.x, (int)tile.y, 0].GetComponentsInChildren<Collider>();
    for(dc = 0; dc < objs.Length; dc++) objs[dc].enabled = false;

    scr.hero = staticHero.transform;

    BreakCluster(tileObjects[(int)tile.x, (int)tile.y,0]);

    tileObjects[(int)tile.x, (int)tile.y, 0] = null;
    map[(int)tile.x, (int)tile.y] = "air";
    return 1;
}else{
    return 0;
}
}

/// <summary>
/// Smash version of StealTile. It counts into smashedFood instead of the score, and on the boss
/// level (endingLevel 2) it aims the debris along the boss's heading.
/// </summary>
public static bool BreakTile(Vector2 tile){
ObstacleSmash scr2 = null;
TileTracker tracker = null;
int dc;
Collider[] objs = null;
GadgetBoxControl tempGadgetScript;

    if(tile.x >= 0 && tile.x < levelWidth && tile.y >= 0 && tile.y < levelHeight && tileObjects[(int)tile.x, (int)tile.y, 0] != null && map[(int)tile.x, (int)tile.y] != "permawall"){

        if(tileObjects[(int)tile.x, (int)tile.y, 1] != null){
            tracker = tileObjects[(int)tile.x, (int)tile.y, 1].GetComponent<TileTracker>();

            // Every layer-1 object counts toward smashedFood, whatever its map type.
            smashedFood = (int)(smashedFood + tracker.value);
            // Reaching totalFood exactly grants the mashy smashy bonus, except on the boss level.
            if(smashedFood == totalFood && endingLevel != 2){
                gotFoodBonus = true;
                LevelControl.cCampaign.bonuses += (0.25F);
                InterfaceControl.MakeBonus("BONUS:  mashy smashy");
                maxFood = true;
            }

            BreakCluster(tileObjects[(int)tile.x, (int)tile.y, 1]);
            objs = tileObjects[(int)tile.x, (int)tile.y, 1].GetComponentsInChildren<Collider>();
            foreach(Collider tempCol in objs) tempCol.enabled = false;
            scr2 = tileObjects[(int)tile.x, (int)tile.y, 1].AddComponent<ObstacleSmash>();
            scr2.particleEffect = myScript.obstacleSmashParticleEffect;
            if(endingLevel == 2) scr2.rotation = Quaternion.Euler(0, cBoss.transform.eulerAngles.y - 90, 0);
            else scr2.rotation = Random.rotationUniform;

            tileObjects[(int)tile.x, (int)tile.y, 1] = null;
            map[(int)tile.x, (int)tile.y] = "low wall";
        }else{
            // On the boss level, pickups are not collected; smashing a gadget only clears
            // BossControl.spawnedBlock.
            if(endingLevel == 2){
                if(map[(int)tile.x, (int)tile.y] == "gadget") BossControl.spawnedBlock = false;
            }else{
                if(map[(int)tile.x, (int)tile.y] == "gadget"){

                    tempGadgetScript = tileObjects[(int)tile.x, (int)tile.y, 0].GetComponent<GadgetBoxControl>();
                    if(PlayerControl.inventory.Count < PlayerControl.inventorySlots){
                        myScript.gadgetBoxSound.Play();
                        heroScript.pickupGadget(tempGadgetScript.myItem);
                        PlayerControl.inventory[PlayerControl.inventory.Count-1].mandatory = tempGadgetScript.mandatory;
                        if(tempGadgetScript.mandatory){
                            PlayerControl.inventory[PlayerControl.inventory.Count-1].charge = tempGadgetScript.charge;

                            PlayerControl.droppedMandatories--;
                            InterfaceControl.mandatoryBoxes.RemoveAt(InterfaceControl.mandatoryBoxes.IndexOf(tempGadgetScript.myGraphic.transform));
                        }
                    }else{
                        // Unlike StealTile, a full inventory does not stop the smash, so the
                        // gadget box is destroyed anyway.
                        PlayerControl.inventoryFull = true;
                    }
                }

                if(map[(int)tile.x, (int)tile.y] == "health"){
                    if(PlayerControl.health >= heroScript.maxHealth && (LevelControl.gameType == "campaign" || LevelControl.gameType == "operation")){
                        LevelControl.cCampaign.bonuses += (0.25F);
                        InterfaceControl.MakeBonus("BONUS:  gluttony");
                    }
                    myScript.healthBoxSound.Play();
                    PlayerControl.health += myScript.healthPackValue;
                }
            }

            // A placed block on the boss level is left intact, and this is the only path that
            // returns false.
            if(tileObjects[(int)tile.x, (int)tile.y, 0].tag == "PlacedBlock" && endingLevel == 2){
                // placed block! :)
                return false;
            }else{

                tracker = tileObjects[(int)tile.x, (int)tile.y, 0].GetComponent<TileTracker>();
                if(map[(int)tile.x, (int)tile.y] == "low wall" || map[(int)tile.x, (int)tile.y] == "high wall" || map[(int)tile.x, (int)tile.y] == "double wall"){
                    smashedFood = (int)(smashedFood + tracker.value);
                    // This check has no boss-level exception, unlike the layer-1 one above.
                    if(smashedFood == totalFood){
                        gotFoodBonus = true;
                        LevelControl.cCampaign.bonuses += (0.25F);
                        InterfaceControl.MakeBonus("BONUS:  mashy smashy");
                        maxFood = true;
                    }
                }

                BreakCluster(tileObjects[(int)tile.x, (int)tile.y, 0]);
                scr2 = tileObjects[(int)tile.x, (int)tile.y, 0].AddComponent<ObstacleSmash>();
                scr2.particleEffect = myScript.obstacleSmashParticleEffect;
                if(endingLevel == 2){
                    scr2.rotation = Quaternion.Euler(0, cBoss.transform.eulerAngles.y - 90, 0);
                    // Random.Range(0,4) with ints picks one of the four sounds at indices 0 to 3.
                    BossControl.myScript.mowerSmashFurnitureSounds[Random.Range(0,4)].Play();
                }else{
                    scr2.rotation = Random.rotationUniform;
                }
                objs = tileObjects[(int)tile.x, (int)tile.y, 0].GetComponentsInChildren<Collider>();
                foreach(Collider tempCol3 in objs) tempCol3.enabled = false;
                map[(int)tile.x, (int)tile.y] = "air";

                tileObjects[(int)tile.x, (int)tile.y, 0] = null;

                // Clears the footprint as StealTile does, recursively smashing any layer-1 objects
                // on the covered tiles.
                if(tracker != null){
                    for(dc = 0; dc < tracker.tiles.Length; dc++){
                        if(tileObjects[(int)tracker.tiles[dc].x, (int)tracker.tiles[dc].y, 1] != null) BreakTile(new Vector2(tracker.tiles[dc].x, tracker.tiles[dc].y));

                        if(map[(int)tracker.tiles[dc].x, (int)tracker.tiles[dc].y] != "air"){
                            map[(int)tracker.tiles[dc].x, (int)tracker.tiles[dc].y] = "air";

                            if(openTiles.IndexOf(tracker.tiles[dc]) == -1) openTiles.Add(tracker.tiles[dc]);
                        }
                    }
                }
            }
        }
    }
    // Also returned when the opening guard fails, so true does not by itself mean something was
    // smashed.
    return true;
}
}
