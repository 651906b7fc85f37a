/*
 * Finds paths on the shared GodControl.map grid, where a cell is walkable only when its string is
 * "air" and tile (x,y) corresponds to world x and z. FindPath and FindPathDirection grow every
 * frontier path by one tile per round. They either search for an end tile or, given a wander
 * length, return a random path of about that many steps, and they can fall back to FastPath when
 * the frontier dies out. FastPath is a best-first search capped at 400 rounds, and BossPath
 * searches for a 2x2 body whose fit BossFits checks. Each search extends TilePath objects by
 * copying the parent's tiles and adding one new tile. Start must run before FindPath or
 * FindPathDirection reaches an end, because they spawn markers from the static prefab that Start
 * stores.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A candidate route: tiles in walk order from the search start, with heuristic holding the score
/// that FastPath sorts by and that BossPath also fills in.
/// </summary>
[System.Serializable]
public class TilePath {
	public List<Vector2> tiles;
	public float heuristic;
	
	public TilePath() {
		tiles = new List<Vector2>();
	}
	
	public TilePath( Vector2 startingTile ) {
		tiles = new List<Vector2>();
		tiles.Add( startingTile );
	}
	
	/// <summary>
	/// Copies the tiles into a new list, so extending the copy leaves cloner unchanged; heuristic
	/// is not copied and starts at 0.
	/// </summary>
	public TilePath( TilePath cloner ) {
		tiles = new List<Vector2>();
		for ( var a = 0; a < cloner.tiles.Count; a++ ) {
			tiles.Add( cloner.tiles[a] );
		}
	}
}

[System.Serializable]
public class Pathfinding : MonoBehaviour {
	public GodControl godScript;
	
	public GameObject orbPrefab;
	/// <summary>
	/// Static copy of orbPrefab, set in Start, so the static searches can spawn path markers.
	/// </summary>
	[System.NonSerializedAttribute]
	public static GameObject staticOrbPrefab;
	/// <summary>
	/// Flipped on every FindPath, FastPath and FindPathDirection call.
	/// </summary>
	[System.NonSerializedAttribute]
	public static bool orbTicker;
	
	/// <summary>
	/// Rounds used by the latest FastPath call; reset to 0 when FastPath begins and still readable
	/// after it returns.
	/// </summary>
	[System.NonSerializedAttribute]
	public static int iterations;
	
	[System.NonSerializedAttribute]
	public static Transform heroTransform;
	
	/// <summary>
	/// When true, a wandering FindPath whose frontier dies out returns zero vectors counting the
	/// rounds run instead of a FastPath route.
	/// </summary>
	[System.NonSerializedAttribute]
	public static bool furnitureFitness;
	
	/// <summary>
	/// FindWithTag returns null when no object is tagged Player, and reading .transform then
	/// throws.
	/// </summary>
	public void Start () {
		furnitureFitness = false;
		staticOrbPrefab = orbPrefab;
		heroTransform = GameObject.FindWithTag("Player").transform;
	}

	/// <summary>
	/// Breadth-first search in rounds. With wanderLength -1 it seeks endPoint and returns the path
	/// including startPoint, or an empty list if the end tile is not air or cannot be reached.
	/// endPoint must then lie inside the map, because it is indexed here without a bounds check.
	/// With another wanderLength it stops after that many rounds and returns a random frontier
	/// path; for example, wanderLength 3 on open floor gives start plus three steps.
	/// </summary>
	public static List<Vector2> FindPath( Vector2 startPoint, Vector2 endPoint, int wanderLength ) {
		if ( wanderLength == -1 && GodControl.map[(int)endPoint.x,(int)endPoint.y] != "air" ) {
			return new List<Vector2> ();
		}
		
		var timeStart = Time.realtimeSinceStartup;
		if ( !orbTicker ) orbTicker = true; else orbTicker = false;
		int a;
		int b;
		int c;
		bool d;
		// A tile is marked when it is first reached, so each tile joins at most one path and the
		// first path to reach it keeps it.
		List<Vector2> visitedList = new List<Vector2>();
		// completePaths holds the frontier being expanded this round, and incompletePaths collects
		// the paths for the next round.
		List<TilePath> completePaths = new List<TilePath>();
		List<TilePath> incompletePaths = new List<TilePath>();
		Vector2 currentCoord;
		TilePath pathSelected = null;
		TilePath pathSelected2 = null;
		
		completePaths.Add( new TilePath( startPoint ) );
		visitedList.Add( startPoint );
		var doNotLoop = 0;
		while ( completePaths.Count > 0 ) {
			doNotLoop++;
			incompletePaths = new List<TilePath>();
			// a++, a-- leaves a at 0, and the RemoveAt at the end of the body drops the expanded
			// path, so the loop drains completePaths front to back until it is empty.
			for ( a = 0; a < completePaths.Count; a++, a-- ) {
				pathSelected = completePaths[a];
				currentCoord = pathSelected.tiles[pathSelected.tiles.Count-1];
				// Reaching endPoint also counts in wander mode. It spawns a marker at each tile
				// centre (x+0.5, 0.1, y+0.5) and returns the path with startPoint first.
				if ( currentCoord == endPoint ) {
					GameObject tempOrb = null;
					PathOrbControl orbScript = null;
					for ( b = 0; b < pathSelected.tiles.Count; b++ ) {
						tempOrb = (GameObject)Instantiate( staticOrbPrefab, new Vector3 ( pathSelected.tiles[b].x+0.5f, 0.1f, pathSelected.tiles[b].y+0.5f ), Quaternion.identity );
						orbScript = (PathOrbControl)tempOrb.GetComponent (typeof(PathOrbControl));
					}
					return pathSelected.tiles;
				}
				c = 0;
				d = true;
				if ( d ) {
					// Neighbours are tried in the order +x, -x, +y, -y. Each must be inside the
					// map, be air and be unvisited, and the new path is the current tiles plus
					// that neighbour.
					if ( currentCoord.x < GodControl.levelWidth-1 && GodControl.map[(int)(currentCoord.x+1),(int)currentCoord.y] == "air" && visitedList.IndexOf( new Vector2( currentCoord.x+1, currentCoord.y ) ) == -1 ) {
						pathSelected2 = new TilePath( pathSelected.tiles[0] );
						for ( b = 1; b < pathSelected.tiles.Count; b++ ) {
							pathSelected2.tiles.Add( pathSelected.tiles[b] );
						}
						pathSelected2.tiles.Add( new Vector2( currentCoord.x+1, currentCoord.y ) );
						incompletePaths.Add( pathSelected2 );
						visitedList.Add( new Vector2( currentCoord.x+1, currentCoord.y ) );
						c++;
					}
					if ( currentCoord.x > 0 && GodControl.map[(int)(currentCoord.x-1),(int)currentCoord.y] == "air" && visitedList.IndexOf( new Vector2( currentCoord.x-1, currentCoord.y ) ) == -1 ) {
						pathSelected2 = new TilePath( pathSelected.tiles[0] );
						for ( b = 1; b < pathSelected.tiles.Count; b++ ) {
							pathSelected2.tiles.Add( pathSelected.tiles[b] );
						}
						pathSelected2.tiles.Add( new Vector2( currentCoord.x-1, currentCoord.y ) );
						incompletePaths.Add( pathSelected2 );
						visitedList.Add( new Vector2( currentCoord.x-1, currentCoord.y ) );
						c++;
					}
					if ( currentCoord.y < GodControl.levelHeight-1 && GodControl.map[(int)currentCoord.x,(int)(currentCoord.y+1)] == "air" && visitedList.IndexOf( new Vector2( currentCoord.x, currentCoord.y+1 ) ) == -1 ) {
						pathSelected2 = new TilePath( pathSelected.tiles[0] );
						for ( b = 1; b < pathSelected.tiles.Count; b++ ) {
							pathSelected2.tiles.Add( pathSelected.tiles[b] );
						}
						pathSelected2.tiles.Add( new Vector2( currentCoord.x, currentCoord.y+1 ) );
						incompletePaths.Add( pathSelected2 );
						visitedList.Add( new Vector2( currentCoord.x, currentCoord.y+1 ) );
						c++;
					}
					if ( currentCoord.y > 0 && GodControl.map[(int)currentCoord.x,(int)(currentCoord.y-1)] == "air" && visitedList.IndexOf( new Vector2( currentCoord.x, currentCoord.y-1 ) ) == -1 ) {
						pathSelected2 = new TilePath( pathSelected.tiles[0] );
						for ( b = 1; b < pathSelected.tiles.Count; b++ ) {
							pathSelected2.tiles.Add( pathSelected.tiles[b] );
						}
						pathSelected2.tiles.Add( new Vector2( currentCoord.x, currentCoord.y-1 ) );
						incompletePaths.Add( pathSelected2 );
						visitedList.Add( new Vector2( currentCoord.x, currentCoord.y-1 ) );
						c++;
					}
				}
				completePaths.RemoveAt(a);
			}
			// Children are appended only after the whole round, so a round never expands paths
			// that it created itself.
			if ( incompletePaths.Count > 0 ) {
				for ( a = 0; a < incompletePaths.Count; a++ ) {
					completePaths.Add( incompletePaths[a] );
				}
			}
			// Stops at wanderLength rounds or when no frontier is left. A wanderLength of 0, or
			// any negative value other than -1, never equals the round count, so only an empty
			// frontier stops the search.
			if ( wanderLength != -1 ) if ( doNotLoop == wanderLength || completePaths.Count == 0 ) {
				if ( completePaths.Count > 0 ) {
					// Random.Range with ints excludes its upper bound, so any frontier index from
					// 0 to Count-1 can be picked.
					return completePaths[Random.Range(0,completePaths.Count)].tiles;
				} else if ( visitedList.Count > 1 ) {
					// This branch needs at least one tile visited besides startPoint.
					if ( !furnitureFitness ) {
						return FastPath( startPoint, visitedList[Random.Range(0,visitedList.Count)] );
					} else {
						// The length equals the rounds run, so a frontier that dies out in round 5
						// yields five zero vectors; the vectors carry no positions.
						List<Vector2> fitnessList = new List<Vector2>();
						for ( a = 0; a < doNotLoop; a++ ) {
							fitnessList.Add( Vector2.zero );
						}
						return fitnessList;
					}
				} else {
					return new List<Vector2> ();
				}
			}
		}
		
		// Reached only when wanderLength is -1 and no path got to endPoint.
		return new List<Vector2> ();
	}
	
	/// <summary>
	/// Orders paths by descending heuristic, so after List.Sort the lowest score sits last. Equal
	/// scores have no guaranteed order because List.Sort is not stable.
	/// </summary>
	public static int ComparePaths( TilePath a, TilePath b ) {
		if ( a.heuristic < b.heuristic ) {
			return 1;
		} else if ( a.heuristic > b.heuristic ) {
			return -1;
		} else {
			return 0;
		}
	}
	
	/// <summary>
	/// Best-first search from startPoint to the tile under endPoint that expands the lowest-scored
	/// path each round. It returns the path without its first tile, so the list begins with the
	/// first step. It returns empty if endPoint is outside the map, if no air tile is found beside
	/// a solid end tile, or if 400 rounds pass. The floored end is compared to path tiles by
	/// equality, so startPoint should be on whole tile coordinates.
	/// </summary>
	public static List<Vector2> FastPath( Vector2 startPoint, Vector2 endPoint ) {
		if ( Mathf.Floor(endPoint.x) < 0 || Mathf.Floor(endPoint.x) >= GodControl.levelWidth || Mathf.Floor(endPoint.y) < 0 || Mathf.Floor(endPoint.y) >= GodControl.levelHeight ) {
			return new List<Vector2> ();
		}
		
		// For a solid end tile, twelve offsets are tried in order: one step on each axis, then two
		// steps on each axis, then the diagonals. The first offset whose ray back to endPoint hits
		// nothing on layer 8 and whose tile is inside the map and air moves endPoint by that
		// offset.
		if ( GodControl.map[(int)Mathf.Floor(endPoint.x),(int)Mathf.Floor(endPoint.y)] != "air" ) {
			bool foundDirectSpot = false;
			Vector2[] directions = new Vector2[] {
				new Vector2(1,0),new Vector2(-1,0),new Vector2(0,1),new Vector2(0,-1),
				new Vector2(2,0),new Vector2(-2,0),new Vector2(0,2),new Vector2(0,-2),
				new Vector2(1,1),new Vector2(-1,1),new Vector2(1,-1),new Vector2(-1,-1)
			};
			for ( var dirIndex = 0; dirIndex < directions.Length; dirIndex++ ) {
				// The ray starts at the centre of floor(endPoint)+offset, at height 0.5. For
				// example, endPoint (4.7,2.2) with offset (1,0) casts from (5.5,0.5,2.5) to
				// (4.7,0.5,2.2) and then tests tile (5,2).
				if ( Physics.Linecast( new Vector3(Mathf.Floor(endPoint.x)+0.5f+directions[dirIndex].x,0.5f,Mathf.Floor(endPoint.y)+0.5f+directions[dirIndex].y), new Vector3(endPoint.x,0.5f,endPoint.y), 1<<8 ) ) {
					
				} else {
					if ( Mathf.Floor(endPoint.x+directions[dirIndex].x) < 0 || Mathf.Floor(endPoint.x+directions[dirIndex].x) >= GodControl.levelWidth ) {} else if ( Mathf.Floor(endPoint.y+directions[dirIndex].y) < 0 || Mathf.Floor(endPoint.y+directions[dirIndex].y) >= GodControl.levelHeight ) {} else 
					
					if ( GodControl.map[(int)Mathf.Floor(endPoint.x+directions[dirIndex].x),(int)Mathf.Floor(endPoint.y+directions[dirIndex].y)] == "air" ) {
						endPoint += directions[dirIndex];
						foundDirectSpot = true;
						break;
					}
				}
			}
			if ( foundDirectSpot != true ) {
				return new List<Vector2> ();
			}
		}
		
		// Flooring makes endPoint a whole tile coordinate that can equal a path's last tile; for
		// example, (3.6,7.2) becomes (3,7).
		endPoint.x = Mathf.Floor(endPoint.x);
		endPoint.y = Mathf.Floor(endPoint.y);
		
		var timeStart = Time.realtimeSinceStartup;
		if ( !orbTicker ) orbTicker = true; else orbTicker = false;
		
		int a;
		int b;
		int c;
		bool d;
		List<Vector2> visitedList = new List<Vector2>();
		List<TilePath> completePaths = new List<TilePath>();
		List<TilePath> incompletePaths = new List<TilePath>();
		Vector2 currentCoord;
		TilePath pathSelected = null;
		TilePath pathSelected2 = null;
		
		completePaths.Add( new TilePath( startPoint ) );
		iterations = 0;
		while ( completePaths.Count > 0 ) {
			iterations++;
			// Caps the search at 400 expansions; after that the method falls through to an empty
			// list.
			if ( iterations > 400 ) {
				break;
			}
			
			incompletePaths = new List<TilePath>();
			// After the descending sort the lowest heuristic is last, and that path is expanded
			// here and removed by RemoveAt(Count-1) below.
			completePaths.Sort( ComparePaths );
			pathSelected = completePaths[completePaths.Count-1];
			currentCoord = pathSelected.tiles[pathSelected.tiles.Count-1];
			if ( currentCoord == endPoint ) {
				GameObject tempOrb = null;
				PathOrbControl orbScript = null;
				
				// Removes startPoint so the caller gets only the steps to take.
				pathSelected.tiles.RemoveAt(0);
				return pathSelected.tiles;
			}
			c = 0;
			if ( currentCoord.x < GodControl.levelWidth-1 && GodControl.map[(int)(currentCoord.x+1),(int)currentCoord.y] == "air" && visitedList.IndexOf( new Vector2( currentCoord.x+1, currentCoord.y ) ) == -1 ) {
				pathSelected2 = new TilePath( pathSelected.tiles[0] );
				for ( b = 1; b < pathSelected.tiles.Count; b++ ) {
					pathSelected2.tiles.Add( pathSelected.tiles[b] );
				}
				pathSelected2.tiles.Add( new Vector2( currentCoord.x+1, currentCoord.y ) );
				// The score is the new path length plus twice the Manhattan distance from the tile
				// being expanded to the end. For example, a three-tile path grown from (2,2)
				// toward (5,4) scores 3 + (3+2)*2 = 13.
				pathSelected2.heuristic = pathSelected2.tiles.Count;
				pathSelected2.heuristic += (Mathf.Abs(currentCoord.x-endPoint.x) + Mathf.Abs(currentCoord.y-endPoint.y))*2;
				incompletePaths.Add( pathSelected2 );
				visitedList.Add( new Vector2( currentCoord.x+1, currentCoord.y ) );
				c++;
			}
			if ( currentCoord.x > 0 && GodControl.map[(int)(currentCoord.x-1),(int)currentCoord.y] == "air" && visitedList.IndexOf( new Vector2( currentCoord.x-1, currentCoord.y ) ) == -1 ) {
				pathSelected2 = new TilePath( pathSelected.tiles[0] );
				for ( b = 1; b < pathSelected.tiles.Count; b++ ) {
					pathSelected2.tiles.Add( pathSelected.tiles[b] );
				}
				pathSelected2.tiles.Add( new Vector2( currentCoord.x-1, currentCoord.y ) );
				pathSelected2.heuristic = pathSelected2.tiles.Count;
				pathSelected2.heuristic += (Mathf.Abs(currentCoord.x-endPoint.x) + Mathf.Abs(currentCoord.y-endPoint.y))*2;
				incompletePaths.Add( pathSelected2 );
				visitedList.Add( new Vector2( currentCoord.x-1, currentCoord.y ) );
				c++;
			}
			if ( currentCoord.y < GodControl.levelHeight-1 && GodControl.map[(int)currentCoord.x,(int)(currentCoord.y+1)] == "air" && visitedList.IndexOf( new Vector2( currentCoord.x, currentCoord.y+1 ) ) == -1 ) {
				pathSelected2 = new TilePath( pathSelected.tiles[0] );
				for ( b = 1; b < pathSelected.tiles.Count; b++ ) {
					pathSelected2.tiles.Add( pathSelected.tiles[b] );
				}
				pathSelected2.tiles.Add( new Vector2( currentCoord.x, currentCoord.y+1 ) );
				pathSelected2.heuristic = pathSelected2.tiles.Count;
				pathSelected2.heuristic += (Mathf.Abs(currentCoord.x-endPoint.x) + Mathf.Abs(currentCoord.y-endPoint.y))*2;
				incompletePaths.Add( pathSelected2 );
				visitedList.Add( new Vector2( currentCoord.x, currentCoord.y+1 ) );
				c++;
			}
			if ( currentCoord.y > 0 && GodControl.map[(int)currentCoord.x,(int)(currentCoord.y-1)] == "air" && visitedList.IndexOf( new Vector2( currentCoord.x, currentCoord.y-1 ) ) == -1 ) {
				pathSelected2 = new TilePath( pathSelected.tiles[0] );
				for ( b = 1; b < pathSelected.tiles.Count; b++ ) {
					pathSelected2.tiles.Add( pathSelected.tiles[b] );
				}
				pathSelected2.tiles.Add( new Vector2( currentCoord.x, currentCoord.y-1 ) );
				pathSelected2.heuristic = pathSelected2.tiles.Count;
				pathSelected2.heuristic += (Mathf.Abs(currentCoord.x-endPoint.x) + Mathf.Abs(currentCoord.y-endPoint.y))*2;
				incompletePaths.Add( pathSelected2 );
				visitedList.Add( new Vector2( currentCoord.x, currentCoord.y-1 ) );
				c++;
			}
			
			completePaths.RemoveAt(completePaths.Count-1);
			if ( incompletePaths.Count > 0 ) {
				for ( a = 0; a < incompletePaths.Count; a++ ) {
					completePaths.Add( incompletePaths[a] );
				}
			}
		}
		
		return new List<Vector2> ();
	}
	
	/// <summary>
	/// Same round-by-round search as FindPath, but a neighbour is kept only when it also lies
	/// inside a cone around rayDirection, seen from rayPosition. It has no furnitureFitness branch,
	/// and when the frontier dies out it falls back to FastPath if any tile was visited.
	/// </summary>
	public static List<Vector2> FindPathDirection ( Vector2 startPoint, Vector2 endPoint, int wanderLength, Vector2 rayPosition, Vector2 rayDirection ) {
		if ( wanderLength == -1 && GodControl.map[(int)endPoint.x,(int)endPoint.y] != "air" ) {
			return new List<Vector2>();
		}
		
		var timeStart = Time.realtimeSinceStartup;
		if ( orbTicker == false ) orbTicker = true; else orbTicker = false;
		int a;
		int b;
		int c;
		bool d;
		List<Vector2> visitedList = new List<Vector2>();
		List<TilePath> completePaths = new List<TilePath>();
		List<TilePath> incompletePaths = new List<TilePath>();
		Vector2 currentCoord;
		TilePath pathSelected = null;
		TilePath pathSelected2 = null;
		float directionQ;
		
		// startPoint is not put in visitedList here, so visitedList holds only tiles reached by a
		// step.
		completePaths.Add( new TilePath( startPoint ) );
		var doNotLoop = 0;
		while ( completePaths.Count > 0 ) {
			doNotLoop++;
			incompletePaths = new List<TilePath>();
			for ( a = 0; a < completePaths.Count; a++, a-- ) {
				pathSelected = completePaths[a];
				currentCoord = pathSelected.tiles[pathSelected.tiles.Count-1];
				if ( currentCoord == endPoint ) {
					GameObject tempOrb = null;
					PathOrbControl orbScript = null;
					for ( b = 0; b < pathSelected.tiles.Count; b++ ) {
						tempOrb = (GameObject)Instantiate( staticOrbPrefab, new Vector3 ( pathSelected.tiles[b].x+0.5f, 0.1f, pathSelected.tiles[b].y+0.5f ), Quaternion.identity );
						orbScript = (PathOrbControl)tempOrb.GetComponent (typeof(PathOrbControl));
					}
					return pathSelected.tiles;
				}
				c = 0;
				if ( currentCoord.x < GodControl.levelWidth-1 && GodControl.map[(int)(currentCoord.x+1),(int)currentCoord.y] == "air" ) {
					// The dot of rayDirection with the unit vector from rayPosition to the
					// neighbour must be at least 0.2, which is about 78 degrees each side for a
					// unit rayDirection. For example, with a ray at (0,0) facing (1,0), neighbour
					// (1,3) gives 0.316 and passes, while (1,5) gives 0.196 and is rejected.
					directionQ = Vector2.Dot( rayDirection, (new Vector2( currentCoord.x+1, currentCoord.y ) - rayPosition).normalized );
					if ( directionQ >= 0.2f && visitedList.IndexOf( new Vector2( currentCoord.x+1, currentCoord.y ) ) == -1 ) {
						pathSelected2 = new TilePath( pathSelected.tiles[0] );
						for ( b = 1; b < pathSelected.tiles.Count; b++ ) {
							pathSelected2.tiles.Add( pathSelected.tiles[b] );
						}
						pathSelected2.tiles.Add( new Vector2( currentCoord.x+1, currentCoord.y ) );
						incompletePaths.Add( pathSelected2 );
						visitedList.Add( new Vector2( currentCoord.x+1, currentCoord.y ) );
						c++;
					}
				}
				if ( currentCoord.x > 0 && GodControl.map[(int)(currentCoord.x-1),(int)currentCoord.y] == "air" ) {
					directionQ = Vector2.Dot( rayDirection, (new Vector2( currentCoord.x-1, currentCoord.y ) - rayPosition).normalized );
					if ( directionQ >= 0.2f && visitedList.IndexOf( new Vector2( currentCoord.x-1, currentCoord.y ) ) == -1 ) {
						pathSelected2 = new TilePath( pathSelected.tiles[0] );
						for ( b = 1; b < pathSelected.tiles.Count; b++ ) {
							pathSelected2.tiles.Add( pathSelected.tiles[b] );
						}
						pathSelected2.tiles.Add( new Vector2( currentCoord.x-1, currentCoord.y ) );
						incompletePaths.Add( pathSelected2 );
						visitedList.Add( new Vector2( currentCoord.x-1, currentCoord.y ) );
						c++;
					}
				}
				if ( currentCoord.y < GodControl.levelHeight-1 && GodControl.map[(int)currentCoord.x,(int)(currentCoord.y+1)] == "air" ) {
					directionQ = Vector2.Dot( rayDirection, (new Vector2( currentCoord.x, currentCoord.y+1 ) - rayPosition).normalized );
					if ( directionQ >= 0.2f && visitedList.IndexOf( new Vector2( currentCoord.x, currentCoord.y+1 ) ) == -1 ) {
						pathSelected2 = new TilePath( pathSelected.tiles[0] );
						for ( b = 1; b < pathSelected.tiles.Count; b++ ) {
							pathSelected2.tiles.Add( pathSelected.tiles[b] );
						}
						pathSelected2.tiles.Add( new Vector2( currentCoord.x, currentCoord.y+1 ) );
						incompletePaths.Add( pathSelected2 );
						visitedList.Add( new Vector2( currentCoord.x, currentCoord.y+1 ) );
						c++;
					}
				}
				if ( currentCoord.y > 0 && GodControl.map[(int)currentCoord.x,(int)(currentCoord.y-1)] == "air" ) {
					directionQ = Vector2.Dot( rayDirection, (new Vector2( currentCoord.x, currentCoord.y-1 ) - rayPosition).normalized );
					if ( directionQ >= 0.2f && visitedList.IndexOf( new Vector2( currentCoord.x, currentCoord.y-1 ) ) == -1 ) {
						pathSelected2 = new TilePath( pathSelected.tiles[0] );
						for ( b = 1; b < pathSelected.tiles.Count; b++ ) {
							pathSelected2.tiles.Add( pathSelected.tiles[b] );
						}
						pathSelected2.tiles.Add( new Vector2( currentCoord.x, currentCoord.y-1 ) );
						incompletePaths.Add( pathSelected2 );
						visitedList.Add( new Vector2( currentCoord.x, currentCoord.y-1 ) );
						c++;
					}
				}
				completePaths.RemoveAt(a);
			}
			if ( incompletePaths.Count > 0 ) {
				for ( a = 0; a < incompletePaths.Count; a++ ) {
					completePaths.Add( incompletePaths[a] );
				}
			}
			if ( wanderLength != -1 ) if ( doNotLoop == wanderLength || completePaths.Count == 0 ) {
				if ( completePaths.Count > 0 ) {
					return completePaths[Random.Range(0,completePaths.Count)].tiles;
				} else if ( visitedList.Count > 0 ) {
					// Returns a FastPath route from startPoint to a randomly chosen visited tile.
					return FastPath( startPoint, visitedList[Random.Range(0,visitedList.Count)] );
				} else {
					return new List<Vector2>();
				}
			}
		}
		
		return new List<Vector2>();
	}
	
	/// <summary>
	/// True only when all four tiles of the 2x2 block are inside the map and air; a tile outside
	/// the map is not counted, so its block fails. Position (3,4) checks (3,4), (4,4), (3,5) and
	/// (4,5). Position (3.5,4) still checks x values 3 and 4, because the bound is 3.5+1 = 4.5.
	/// </summary>
	public static bool BossFits( Vector2 position ) {
		int a;
		int b;
		var c = 0;
		for ( a = (int)position.x; a <= position.x+1; a++ ) {
			for ( b = (int)position.y; b <= position.y+1; b++ ) {
				if ( a >= 0 && a < GodControl.levelWidth && b >= 0 && b < GodControl.levelHeight ) {
					if ( GodControl.map[a,b] == "air" ) c++;
				}
			}
		}
		if ( c == 4 ) return true; else return false;
	}
	
	/// <summary>
	/// Breadth-first search for a 2x2 body that returns as soon as a newly reached tile is within
	/// 3.5 units of endPoint. If startPoint is already that close, it returns a single-tile path.
	/// After 100 expansions it returns the path being expanded, which need not be near the end. If
	/// the search runs out, it logs and returns a TilePath with no tiles. Returned paths start with
	/// startPoint.
	/// </summary>
	public static TilePath BossPath( Vector2 startPoint, Vector2 endPoint ) {
		List<Vector2> closedList = null;
		List<TilePath> openList_O = null;
		var openList = new List<TilePath>();
		TilePath pathPrev = null;
		TilePath pathFinal = null;
		Vector2 temp_v2;
		int a;
		int b;
		var iterations = 0;
		var endRadius = 3.5f;
		
		closedList = new List<Vector2>();
		// Tiles are closed when they are first reached, so each tile joins at most one path.
		closedList.Add( startPoint );
		openList_O = new List<TilePath>();
		openList_O.Add( new TilePath(startPoint) );
		int currentSource;
		int countTemp;
		int openCountBefore;
		
		
		if ( (startPoint-endPoint).magnitude < endRadius ) {
			return new TilePath( startPoint );
		} else {
			while ( openList_O.Count > 0 ) {
				currentSource = openList.Count;
				countTemp = 0;
				// a--, a++ keeps a at 0, and RemoveAt(a) drops the expanded path, so each round
				// drains openList_O front to back.
				for ( a = 0; a < Mathf.Min(1,openList_O.Count); a--, a++ ) {
					iterations++;
					// This local counts expansions across all rounds, not rounds.
					if ( iterations > 100 ) {
						return openList_O[0];
					}
					
					// move right
					temp_v2 = openList_O[a].tiles[openList_O[a].tiles.Count-1]+new Vector2(1,0);
					if ( closedList.IndexOf( temp_v2 ) == -1 && BossFits( temp_v2 ) ) {
						pathPrev = new TilePath( openList_O[a] );
						pathPrev.tiles.Add( temp_v2 );
						pathPrev.heuristic = pathPrev.tiles.Count;
						// The score is the tile count plus the straight-line distance to the end;
						// for example, a four-tile path ending 5 units away scores 9.
						pathPrev.heuristic += (temp_v2-endPoint).magnitude;
						
						// openList is reused across rounds. Slots up to countTemp are overwritten
						// in place, and the list grows only when this round produces more children
						// than an earlier round did.
						if ( countTemp >= openList.Count ) {
							openList.Add( pathPrev );
						} else {
							openList[countTemp] = pathPrev;
						}
						countTemp++;
						closedList.Add( temp_v2 );
						
						if ( (temp_v2-endPoint).magnitude < endRadius ) {
							return pathPrev;
						}
					}
					
					// move left
					temp_v2 = openList_O[a].tiles[openList_O[a].tiles.Count-1]+new Vector2(-1,0);
					if ( closedList.IndexOf( temp_v2 ) == -1 && BossFits( temp_v2 ) ) {
						pathPrev = new TilePath( openList_O[a] );
						pathPrev.tiles.Add( temp_v2 );
						pathPrev.heuristic = pathPrev.tiles.Count;
						pathPrev.heuristic += (temp_v2-endPoint).magnitude;
						
						if ( countTemp >= openList.Count ) {
							openList.Add( pathPrev );
						} else {
							openList[countTemp] = pathPrev;
						}
						countTemp++;
						
						closedList.Add( temp_v2 );
						
						if ( (temp_v2-endPoint).magnitude < endRadius ) {
							return pathPrev;
						}
					}
					
					// move up
					temp_v2 = openList_O[a].tiles[openList_O[a].tiles.Count-1]+new Vector2(0,1);
					if ( closedList.IndexOf( temp_v2 ) == -1 && BossFits( temp_v2 ) ) {
						pathPrev = new TilePath( openList_O[a] );
						pathPrev.tiles.Add( temp_v2 );
						pathPrev.heuristic = pathPrev.tiles.Count;
						pathPrev.heuristic += (temp_v2-endPoint).magnitude;
						
						if ( countTemp >= openList.Count ) {
							openList.Add( pathPrev );
						} else {
							openList[countTemp] = pathPrev;
						}
						countTemp++;
						
						closedList.Add( temp_v2 );
						
						if ( (temp_v2-endPoint).magnitude < endRadius ) {
							return pathPrev;
						}
					}
					
					// move down
					temp_v2 = openList_O[a].tiles[openList_O[a].tiles.Count-1]+new Vector2(0,-1);
					if ( closedList.IndexOf( temp_v2 ) == -1 && BossFits( temp_v2 ) ) {
						pathPrev = new TilePath( openList_O[a] );
						pathPrev.tiles.Add( temp_v2 );
						pathPrev.heuristic = pathPrev.tiles.Count;
						pathPrev.heuristic += (temp_v2-endPoint).magnitude;
						
						if ( countTemp >= openList.Count ) {
							openList.Add( pathPrev );
						} else {
							openList[countTemp] = pathPrev;
						}
						countTemp++;
						
						closedList.Add( temp_v2 );
						
						if ( (temp_v2-endPoint).magnitude < endRadius ) {
							return pathPrev;
						}
					}
					
					openList_O.RemoveAt(a);
				}
				// Trims slots left over from a larger earlier round; for example, 5 entries with 3
				// new children keeps slots 0-2 and removes slots 3 and 4.
				for ( a = openList.Count-1; a >= countTemp; a-- ) {
					openList.RemoveAt(a);
				}
				// The inner loop has emptied openList_O by this point, so the children appended
				// next form the whole next frontier.
				openCountBefore = openList_O.Count;
				for ( a = 0; a < openList.Count; a++ ) {
					openList_O.Add( openList[a] );
				}
				if ( openList.Count < openCountBefore ) {
					for ( a = openCountBefore-1; a >= openList.Count; a-- ) {
						openList_O.RemoveAt(a);
					}
				}
			}
			
			Debug.Log( "could not find path" );
			return new TilePath();
		}
	}
}
