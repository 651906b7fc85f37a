using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The floor traps of the current level. GodControl fills trapTiles (tile coordinates) and sets
/// trapObject to the container that holds the trap graphics. A stun trap or a thief going off on a
/// trap tile sets superMode, and whiteSuper when a super thief was involved; nothing else reads them.
/// </summary>
[System.Serializable]
public class TileTrapControl {
	public static List<Vector2> trapTiles;
	public static Transform trapObject;
	public static bool superMode;
	public static bool whiteSuper;
}
