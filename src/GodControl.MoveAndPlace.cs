/*
 * Teleports a movable block, a multiblock or a gadget to a random open tile, and places new blocks
 * or gadget boxes. MoveObstacle picks the objects to move, derives one offset from a random entry
 * of openTiles, and checks every shifted tile. Only if all checks pass does it rewrite map,
 * tileObjects, openTiles and the TileTracker tiles, spawning effects and teleport copies at both
 * ends. PlaceBlock tries the requested tile, then a fixed list of nearby offsets, before
 * instantiating. MakeHologram and DestroyHologram keep the holograms list matched to the objects
 * they create and destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class GodControl : MonoBehaviour {
	public static bool MoveObstacle (Vector2 tile) {
		// Every early return in this method leaves all shared state untouched.
		if (blockTeleportTimer <= 5) {
			return false;
		}
		// Bounds are checked first because the map lookups below index with the raw tile.
		if (tile.x < 0 || tile.y < 0 || tile.x >= levelWidth || tile.y >= levelHeight) {
			return false;
		}
		if (map[(int) tile.x, (int) tile.y] == "outside" || map[(int) tile.x, (int) tile.y] == "permawall") {
			return false;
		}
		// movers[0] is the primary object, and its tiles define the shape that moves; any later
		// entries are layer-1 objects sitting on those tiles, carried along.
		List<GameObject> movers = new List<GameObject>();
		TileTracker moverTracker = null;
		Vector2[] moverTiles = null;
		//mover is either a single block or a multiblock
		if (tileObjects[(int) tile.x, (int) tile.y, 1] != null) {
			//is a multiblock
			movers.Add(tileObjects[(int) tile.x, (int) tile.y, 1]);
			moverTracker = (TileTracker) movers[0].GetComponent(typeof(TileTracker));
			// moverTiles shares its array with moverTracker.tiles, so updating the tracker later
			// also changes moverTiles.
			moverTiles = moverTracker.tiles;
		} else if (tileObjects[(int) tile.x, (int) tile.y, 0] != null && tileObjects[(int) tile.x, (int) tile.y, 0].tag != "PlacedBlock" && tileObjects[(int) tile.x, (int) tile.y, 0].tag != "Permawall") {
			//is a single block
			movers.Add(tileObjects[(int) tile.x, (int) tile.y, 0]);
			moverTracker = (TileTracker) movers[0].GetComponent(typeof(TileTracker));
			//also could be a mini gadget
			if (moverTracker != null) {
				moverTiles = moverTracker.tiles;
				// Layer-1 objects found on any tracked tile are gathered so they travel with the
				// block.
				for (int i = 0; i < moverTracker.tiles.Length; i++) {
					if (tileObjects[(int) moverTracker.tiles[i].x, (int) moverTracker.tiles[i].y, 1] != null) {
						movers.Add(tileObjects[(int) moverTracker.tiles[i].x, (int) moverTracker.tiles[i].y, 1]);
					}
				}
			} else {
				// An untracked object counts as one tile, taken from its floored x and z; for
				// example, position (3.5, 0.5, 7.5) gives tile (3, 7).
				moverTiles = new Vector2[] {new Vector2(Mathf.Floor(movers[0].transform.position.x),Mathf.Floor(movers[0].transform.position.z))};
			}
		}
		if (movers.Count <= 0 || openTiles.Count <= 0) {
			return false;
		}
		// Every tile shifts by the same dir. For example, start (3,7) and end (10,2) give dir
		// (7,-5), so a tile at (4,7) lands on (11,2).
		Vector2 startTile = new Vector2(Mathf.Floor(movers[0].transform.position.x),Mathf.Floor(movers[0].transform.position.z));
		Vector2 endTile = openTiles[Random.Range(0,openTiles.Count)];
		Vector2 dir = endTile - startTile;
		bool success = true;
		//special case preventative measure: if upgrade is on inventory, scanner, or multiplier, avoid walls
		if (map[(int) tile.x, (int) tile.y] == "inventory" || map[(int) tile.x, (int) tile.y] == "scanner" || map[(int) tile.x, (int) tile.y] == "multiplier") {
			// The 3x3 area around endTile must lie inside the level and contain no permawall or
			// outside tile. The break leaves only the inner loop, but success stays false.
			for (int i = (int) (endTile.x - 1); i <= endTile.x + 1; i++) {
				for (int j = (int) (endTile.y - 1); j <= endTile.y + 1; j++) {
					if (i >= 0 && i < levelWidth && j >= 0 && j < levelHeight && (map[i,j] == "permawall" || map[i,j] == "outside")) {
						Debug.Log("Cannot teleport upgrade to position next to wall");
						success = false;
						break;
					} else if (!(i >= 0 && i < levelWidth && j >= 0 && j < levelHeight)) {
						Debug.Log("Cannot teleport upgrade to position next to wall");
						success = false;
						break;
					}
				}
			}
		}
		if (success) {
			// Each shifted tile must be listed in openTiles, read "air" and not be a trap tile.
			for (int j = 0; j < moverTiles.Length; j++) {
				if (openTiles.IndexOf(moverTiles[j]+dir) == -1) {
					success = false;
					break;
				} else if (map[(int) (moverTiles[j].x+dir.x),(int) (moverTiles[j].y+dir.y)] != "air") {
					success = false;
					break;
				} else if (TileTrapControl.trapTiles.IndexOf(moverTiles[j]+dir) != -1) {
					success = false;
					break;
				} else {
					//make sure not landing on enemies or hero
					for (int k = 0; k < enemies.Count; k++) {
						Vector2 offset = new Vector2(enemies[k].position.x-(moverTiles[j].x+0.5f+dir.x), enemies[k].position.z-(moverTiles[j].y+0.5f+dir.y));
						if (offset.magnitude < 1.5f) {
							success = false;
							break;
						}
					}
					if (!success) {
						break;
					}
					Vector2 heroOffset = new Vector2(myScript.hero.transform.position.x-(moverTiles[j].x+0.5f+dir.x), myScript.hero.transform.position.z-(moverTiles[j].y+0.5f+dir.y));
					if (heroOffset.magnitude < 1.5f) {
						success = false;
						break;
					}
				}
			}
		}
		if (success) {
			// The map strings are saved before the sources are cleared, and they are written to
			// the matching destinations in the second loop.
			string[] previousMaterials = new string[moverTiles.Length];
			for (int j = 0; j < moverTiles.Length; j++) {
				//spawn effect
				Instantiate(myScript.teleportFromEffect, new Vector3(moverTiles[j].x+0.5f,1,moverTiles[j].y+0.5f), Quaternion.Euler(0,Mathf.Atan2(dir.y,-dir.x)*180.0f/Mathf.PI-90,0));
				previousMaterials[j] = map[(int) moverTiles[j].x,(int) moverTiles[j].y];
				if (tileObjects[(int) moverTiles[j].x,(int) moverTiles[j].y,1] != null) {
					tileObjects[(int) moverTiles[j].x,(int) moverTiles[j].y,1] = null;
				}
				// Only an object below height 1 frees its source tiles. A raised one leaves the
				// source map string and its layer-0 slot as they were.
				if (movers[0].transform.position.y < 1.0f) {
					openTiles.Add(moverTiles[j]);
					map[(int) moverTiles[j].x,(int) moverTiles[j].y] = "air";
					if (tileObjects[(int) moverTiles[j].x,(int) moverTiles[j].y,0] != null) {
						tileObjects[(int) moverTiles[j].x,(int) moverTiles[j].y,0] = null;
					}
				}
			}
			for (int j = 0; j < moverTiles.Length; j++) {
				map[(int) (moverTiles[j].x+dir.x),(int) (moverTiles[j].y+dir.y)] = previousMaterials[j];
				Instantiate(myScript.teleportToEffect, new Vector3(moverTiles[j].x+dir.x+0.5f,1,moverTiles[j].y+dir.y+0.5f), Quaternion.Euler(0,Mathf.Atan2(dir.y,-dir.x)*180.0f/Mathf.PI+90,0));
			}
			//move movers
			for (int j = 0; j < movers.Count; j++) {
				//actual mover itself
				GameObject teleporter = (GameObject) Instantiate(myScript.teleportBlockPrefab, new Vector3(movers[j].transform.position.x, movers[j].transform.position.y, movers[j].transform.position.z), movers[j].transform.rotation);
				MeshFilter filte = (MeshFilter) movers[j].GetComponentInChildren(typeof(MeshFilter));
				bool combined;
				// Meshes whose name contains "Combined" skip the -90° x tilt; every other mesh
				// gets it on both copies.
				if (filte.mesh.name.Contains("Combined")) {
					combined = true;
				} else {
					combined = false;
				}
				Mesh prevMesh = filte.mesh;
				if (!combined) {
					teleporter.transform.localEulerAngles = new Vector3(teleporter.transform.localEulerAngles.x-90,teleporter.transform.localEulerAngles.y,teleporter.transform.localEulerAngles.z);
				}
				MeshFilter[] filters = teleporter.GetComponentsInChildren<MeshFilter>();
				for (int l = 0; l < filters.Length; l++) {
					filters[l].mesh = prevMesh;
					filters[l].gameObject.transform.localScale = filte.transform.localScale;
				}
				((TeleportBlockControl) teleporter.GetComponent(typeof(TeleportBlockControl))).targetOffset = new Vector3(dir.x, 0, dir.y);
				// The real object moves at once; the copies only provide the visuals.
				movers[j].transform.position = movers[j].transform.position + new Vector3(dir.x, 0, dir.y);
				BreakCluster(movers[j]);
				// Only movers[0] updates openTiles, the layer-0 slots and the tracker, once for
				// each of its tiles.
				if (j == 0) {
					//change tile ownership
					for (int l = 0; l < moverTiles.Length; l++) {
						// Coordinates are rounded so that the Vector2 equality used by IndexOf
						// matches the stored entries.
						if (openTiles.IndexOf(new Vector2(Mathf.Round(moverTiles[l].x+dir.x),Mathf.Round(moverTiles[l].y+dir.y))) != -1) {
							openTiles.RemoveAt(openTiles.IndexOf(new Vector2(Mathf.Round(moverTiles[l].x+dir.x),Mathf.Round(moverTiles[l].y+dir.y))));
						}
						//changing model to low wall if previously high wall
						if (movers[0].transform.position.y > 1.0f) {
							movers[0].transform.position = new Vector3(movers[0].transform.position.x,0.5f,movers[0].transform.position.z);
							// The source keeps the piece below, and the lowered piece lands alone.
							map[(int) moverTiles[0].x,(int) moverTiles[0].y] = "low wall";
							map[(int) (moverTiles[0].x+dir.x),(int) (moverTiles[0].y+dir.y)] = "low wall";
							((TeleportBlockControl) teleporter.GetComponent(typeof(TeleportBlockControl))).targetOffset.y -= 1.0f;
						}
						tileObjects[(int) (moverTiles[l].x + dir.x),(int) (moverTiles[l].y + dir.y),0] = movers[j];
						if (moverTracker != null) {
							// Index l of the shared array is overwritten only after its uses
							// above, so the other indices still hold their source values.
							moverTracker.tiles[l] = moverTiles[l] + dir;
						}
					}
				} else {
					//every mover minus the first one IS a single tile
					((TileTracker) movers[j].GetComponent(typeof(TileTracker))).tiles[0] = ((TileTracker) movers[j].GetComponent(typeof(TileTracker))).tiles[0] + dir;
					// Each carried object takes the layer-1 slot at its new floored position.
					tileObjects[(int) Mathf.Floor(movers[j].transform.position.x),(int) Mathf.Floor(movers[j].transform.position.z),1] = movers[j];
				}
				//the destination
				teleporter = (GameObject) Instantiate(myScript.teleportBlockPrefab, new Vector3(movers[j].transform.position.x, movers[j].transform.position.y, movers[j].transform.position.z), movers[j].transform.rotation);
				if (!combined) {
					teleporter.transform.localEulerAngles = new Vector3(teleporter.transform.localEulerAngles.x-90,teleporter.transform.localEulerAngles.y,teleporter.transform.localEulerAngles.z);
				}
				filters = teleporter.GetComponentsInChildren<MeshFilter>();
				for (int l = 0; l < filters.Length; l++) {
					filters[l].mesh = prevMesh;
					filters[l].gameObject.transform.localScale = filte.transform.localScale;
				}
			}
			return true;
		}
		return false;
	}
	public virtual void MakeHologram (Vector2 tile) {
		// The hologram sits at the tile's corner, not its centre, just above the ground.
		GameObject holo = (GameObject) Instantiate(hologramPrefab, new Vector3(tile.x,0.01f,tile.y), Quaternion.identity);
		holograms.Add(holo.transform);
	}
	public static void DestroyHologram (Transform tar) {
		// tar must be a transform that MakeHologram recorded, or IndexOf finds nothing to remove.
		Destroy(tar.gameObject);
		holograms.RemoveAt(holograms.IndexOf(tar));
	}
	public virtual bool PlaceBlock (Vector2 tile, string gadget) {
		Transform tar;
		GameObject prop;
		GadgetBoxControl boxer;
		TileTracker tracker;
		BlockControl bs;
		bool success = false;
		if (endingLevel == 2) {
			// While endingLevel is 2, no tile within 2.5 units of cBoss's x,z can take a block.
			if ((tile - new Vector2(cBoss.transform.position.x,cBoss.transform.position.z)).magnitude < 2.5f) {
				return false;
			}
		}
		// Direct placement needs a tile centre away from heroSpawnPosition, an "air" tile, and
		// nothing on mask 8192 in a vertical line from 0.5 to 5 above the centre.
		if ((tile + Vector2.one*0.5f - heroSpawnPosition).magnitude >= 0.1f && map[(int) tile.x,(int) tile.y] == "air" && !Physics.Linecast(new Vector3(tile.x + 0.5f, 0.5f, tile.y + 0.5f), new Vector3(tile.x + 0.5f, 5.0f, tile.y + 0.5f), 8192)) {
			success = true;
		} else {
			// The fallbacks are tried in order: one step along an axis, two steps along an axis,
			// then the diagonals. The first one that passes wins. For example, if tile (5,5) is
			// rejected, (6,5) fails the line of sight and (4,5) passes, then the tile becomes
			// (4,5).
			Vector2[] locations = new Vector2[] {
				new Vector2(1, 0), new Vector2(-1, 0),
				new Vector2(0, 1), new Vector2(0, -1),
				new Vector2(2, 0), new Vector2(-2, 0),
				new Vector2(0, 2), new Vector2(0, -2),
				new Vector2(1, 1), new Vector2(-1, 1),
				new Vector2(1, -1), new Vector2(-1, -1)
			};
			for (int i = 0; i < locations.Length; i++) {
				// A candidate needs a clear mask-256 line to the hero, a clear column on mask
				// 8192, a position off the spawn and inside the level, and then an "air" map
				// value.
				if (!Physics.Linecast(new Vector3(tile.x + 0.5f + locations[i].x, 0.5f, tile.y + 0.5f + locations[i].y), new Vector3(myScript.hero.transform.position.x, 0.5f, myScript.hero.transform.position.z), 256) && !Physics.Linecast(new Vector3(tile.x + 0.5f + locations[i].x, 0.5f, tile.y + 0.5f + locations[i].y), new Vector3(tile.x + 0.5f + locations[i].x, 5.0f, tile.y + 0.5f + locations[i].y), 8192) && (tile + locations[i] + Vector2.one * 0.5f - heroSpawnPosition).magnitude > 0.1f && Mathf.Floor(tile.x + locations[i].x) >= 0 && Mathf.Floor(tile.x + locations[i].x) < levelWidth && Mathf.Floor(tile.y + locations[i].y) >= 0 && Mathf.Floor(tile.y + locations[i].y) < levelHeight) {
					if (map[(int) (tile.x + locations[i].x),(int) (tile.y + locations[i].y)] == "air") {
						tile += locations[i];
						success = true;
						break;
					}
				}
			}
		}
		// Any enemy tagged Laser whose floored position equals the chosen tile cancels the
		// placement.
		if (map[(int) tile.x,(int) tile.y] == "air") {
			//make sure no laser sits on the chosen air tile
			for (int i = 0; i < enemies.Count; i++) {
				tar = enemies[i];
				if (tar.tag == "Laser") {
					if (new Vector2(Mathf.Floor(tar.position.x),Mathf.Floor(tar.position.z)) == tile) {
						success = false;
					}
				}
			}
		}
		if (success) {
			// lastBlock holds the final tile, including any fallback offset.
			lastBlock = tile;
			// An empty gadget string places a plain block at ground height; any other string
			// places a gadget box at 0.5.
			if (gadget == string.Empty) {
				prop = (GameObject) Instantiate(blockPrefab, new Vector3(tile.x+0.5f, 0, tile.y+0.5f), Quaternion.identity);
			} else {
				prop = (GameObject) Instantiate(gadgetBoxPrefab, new Vector3(tile.x+0.5f, 0.5f, tile.y+0.5f), Quaternion.identity);
				boxer = (GadgetBoxControl) prop.GetComponent(typeof(GadgetBoxControl));
				boxer.myItem = gadget;
				// The box's charge is copied from the currently selected inventory entry.
				boxer.charge = PlayerControl.inventory[PlayerControl.selectedGadget].charge;
				boxer.SetMaterial();
				// The graphic starts at local y 4, and the added BlockControl is given that
				// graphic along with the box's sound and light.
				boxer.myGraphic.localPosition = new Vector3(boxer.myGraphic.localPosition.x, 4, boxer.myGraphic.localPosition.z);
				bs = (BlockControl) prop.AddComponent(typeof(BlockControl));
				bs.placementSmooth = 10.0f;
				bs.myGraphic = boxer.myGraphic;
				bs.fallSound = (AudioSource) prop.GetComponent(typeof(AudioSource));
				bs.myLight = (Light) prop.GetComponentInChildren(typeof(Light));
				((GadgetScannerControl) prop.GetComponent(typeof(GadgetScannerControl))).activated = true;
				// The tagger box is kept in tagBox; every other gadget box is added to
				// mandatoryBoxes and flagged mandatory.
				if (gadget == "tagger") {
					tagBox = boxer.myGraphic.transform;
				} else {
					InterfaceControl.mandatoryBoxes.Add(boxer.myGraphic);
					boxer.mandatory = true;
				}
				// The tracker covers only the final tile, with value 0.
				tracker = (TileTracker) prop.AddComponent(typeof(TileTracker));
				tracker.tiles = new Vector2[] {tile};
				tracker.value = 0;
			}
			((BlockControl) prop.GetComponent(typeof(BlockControl))).hero = hero.transform;
			return true;
		}
		return false;
	}
}
