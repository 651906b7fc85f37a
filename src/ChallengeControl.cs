/*
 * Builds the fixed lists of challenges and operations through static initialisers, and holds the
 * menu's current pick for GodControl to read. MakeChallenges and MakeOperations create each entry
 * through NewChallenge, NewOperation and NewLevel, which set every default, and then override a
 * few fields. LoadScores then fills each entry's best time or high score from the save, matched by
 * title. GodControl later reads selectedChallenge or selectedOperation while it builds a level.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The challenges and operations, and the ones chosen in the menu. Best times and high scores come
/// from the save ("challenge_" and "operation_score_" plus the title); 999999 and -1 mean not yet
/// played.
/// </summary>
[System.Serializable]
public class ChallengeControl
{
	/// <summary>
	/// Both lists are created by static initialisers, so they exist before any method of this class
	/// runs. LoadScores later updates these same objects in place.
	/// </summary>
	public static List<Challenge> allChallenges = MakeChallenges();
	public static List<Operation> allOperations = MakeOperations();
	/// <summary>
	/// GodControl reads this in challenge and single modes for the map, wall count, enemies, items,
	/// sequence length, floor traps and scanning.
	/// </summary>
	public static Challenge selectedChallenge;
	/// <summary>
	/// GodControl reads the selected operation's cLevel, cLevelIndex, scanner count and mode flags.
	/// selectedOperationIndex is not read anywhere in this class.
	/// </summary>
	public static Operation selectedOperation;
	public static int selectedOperationIndex;

	/// <summary>A fresh custom level; the menu then writes its settings into it.</summary>
	public static void MakeCustomChallenge()
	{
		// The custom challenge is not added to allChallenges, so LoadScores never touches it. An
		// empty map string makes GodControl's challenge branch parse nothing, and the empty enemy
		// and item arrays become empty lists.
		selectedChallenge = NewChallenge(string.Empty, "none", 16, 16, string.Empty, new string[0], new string[0]);
	}

	/// <summary>
	/// Each key is the prefix plus the title, so for Catherine the key is "challenge_Catherine",
	/// and two entries with the same title would share one saved value. A missing key resets the
	/// entry to its unplayed marker instead of keeping the earlier value.
	/// </summary>
	public static void LoadScores()
	{
		int i;
		for (i = 0; i < allChallenges.Count; i++)
		{
			if (JSONPlayerPrefs.HasKey("challenge_" + allChallenges[i].title))
			{
				allChallenges[i].fastestTime = JSONPlayerPrefs.GetFloat("challenge_" + allChallenges[i].title);
			}
			else
			{
				allChallenges[i].fastestTime = 999999;
			}
		}
		for (i = 0; i < allOperations.Count; i++)
		{
			if (JSONPlayerPrefs.HasKey("operation_score_" + allOperations[i].title))
			{
				allOperations[i].highScore = JSONPlayerPrefs.GetFloat("operation_score_" + allOperations[i].title);
			}
			else
			{
				allOperations[i].highScore = -1;
			}
		}
	}

	// Maps: one character a tile, a row a line, levelHeight rows of levelWidth: '-' floor, '|' wall,
	// '+' outside, '=' the start, '!' a gadget box spot.
	private static List<Challenge> MakeChallenges()
	{
		// The first three entries carry hand-drawn maps. Every later entry reuses one of those
		// maps by index, so these three must stay first and in this order.
		List<Challenge> challenges = new List<Challenge>();
		Challenge c;

		c = NewChallenge("Catherine", "none", 12, 10,
			"++----------\n" +
			"+-----!-----\n" +
			"------------\n" +
			"---||----||-\n" +
			"---||----||-\n" +
			"------------\n" +
			"-!----------\n" +
			"------||----\n" +
			"--=---||---+\n" +
			"----------++",
			new string[]{"guard", "guard"}, new string[]{"sprint", "invisible"});
		// Catherine's density and burglary goal replace the NewChallenge defaults of 0.35 and
		// 0.75.
		c.density = 0.4f;
		c.burglaryGoal = 0.6f;
		challenges.Add(c);

		c = NewChallenge("Zeta", "sequence", 14, 12,
			"--------------\n" +
			"-!----||------\n" +
			"------||------\n" +
			"------||---!--\n" +
			"--------------\n" +
			"||----------||\n" +
			"||----------||\n" +
			"--------------\n" +
			"--!---||------\n" +
			"------||------\n" +
			"------||---=--\n" +
			"--------------",
			new string[]{"easy laser", "easy laser", "guard"}, new string[]{"blocks", "teleport", "sprint"});
		// A fixed sequenceLength of 3 stops GodControl from rolling 3 to 5 pads. forceHue replaces
		// the -1 default.
		c.sequenceLength = 3;
		c.forceHue = 200;
		challenges.Add(c);

		c = NewChallenge("Jones", "tag", 14, 14,
			"++++----------\n" +
			"+++-----------\n" +
			"++-----!------\n" +
			"+-------------\n" +
			"-----||||-----\n" +
			"-----|--|-----\n" +
			"-!---|--|--!--\n" +
			"-----|--|-----\n" +
			"-----|--|-----\n" +
			"-----|--|-----\n" +
			"-------------+\n" +
			"------------++\n" +
			"-----=-----+++\n" +
			"----------++++",
			new string[]{"guard", "easy floor", "easy wall"}, new string[]{"dig", "invisible"});
		// bigFloorTraps 1 makes GodControl turn every air tile whose column plus row is even into
		// a floor trap, and 2 would cover all air. inventoryItems starts empty from NewChallenge,
		// so sprint becomes its first entry.
		c.bigFloorTraps = 1;
		c.inventorySlots = 3;
		c.inventoryItems.Add("sprint");
		challenges.Add(c);

		// The rest are played on the three maps above in turn, with other objectives, enemies and items.
		string[] titles = new string[]{"Abbott", "Beatrix", "Dorian", "Esther", "Felix", "Gideon", "Harriet", "Iris", "Jasper", "Keller", "Lorna", "Marlowe", "Nadia", "Orson", "Pippa", "Quentin", "Rosalind"};
		string[] objectives = new string[]{"sequence", "tag", "none", "tag", "none", "sequence", "none", "tag", "sequence", "tag", "sequence", "none", "sequence", "tag", "none", "tag", "sequence"};
		string[][] enemies = new string[][]{
			new string[]{"guard", "easy laser"},
			new string[]{"guard", "guard"},
			new string[]{"easy laser", "easy laser", "guard"},
			new string[]{"guard", "easy floor"},
			new string[]{"guard", "easy wall", "easy laser"},
			new string[]{"guard", "spotlight"},
			new string[]{"guard", "guard", "thief"},
			new string[]{"hard laser", "guard", "easy floor"},
			new string[]{"guard", "guard", "easy wall"},
			new string[]{"guard", "thief", "spotlight"},
			new string[]{"guard", "guard", "hard laser"},
			new string[]{"guard", "hard floor", "easy laser"},
			new string[]{"guard", "guard", "guard", "thief"},
			new string[]{"guard", "hard wall", "spotlight"},
			new string[]{"guard", "hard laser", "thief"},
			new string[]{"guard", "guard", "hard laser", "hard floor"},
			new string[]{"guard", "guard", "thief", "hard wall"}};
		string[][] items = new string[][]{
			new string[]{"blocks", "sprint"},
			new string[]{"invisible", "dig", "sprint"},
			new string[]{"teleport", "sprint"},
			new string[]{"blocks", "freebie"},
			new string[]{"stun", "sprint", "dig"},
			new string[]{"hologram", "invisible"},
			new string[]{"stun", "dig"},
			new string[]{"quickcharge", "teleport", "sprint"},
			new string[]{"armor", "sprint"},
			new string[]{"blocks", "hologram"},
			new string[]{"invisible", "freebie", "sprint"},
			new string[]{"teleport", "dig"},
			new string[]{"stun", "invisible"},
			new string[]{"sprint", "quickcharge", "dig"},
			new string[]{"armor", "teleport"},
			new string[]{"blocks", "stun"},
			new string[]{"invisible", "dig", "sprint"}};
		// i % 3 cycles the map source: Abbott takes Catherine's map, Beatrix takes Zeta's, Dorian
		// takes Jones's, and Esther takes Catherine's again. Only width, height and map are
		// copied. Density, burglaryGoal, sequenceLength, forceHue, bigFloorTraps and inventory
		// come from the NewChallenge defaults, so Esther plays Catherine's map at density 0.35,
		// not 0.4.
		for (int i = 0; i < titles.Length; i++)
		{
			// challenges[i % 3] always reads one of the first three entries, because this loop
			// appends its entries after them.
			c = challenges[i % 3];
			challenges.Add(NewChallenge(titles[i], objectives[i], c.levelWidth, c.levelHeight, c.map, enemies[i], items[i]));
		}

		return challenges;
	}

	/// <summary>
	/// Sets every field the game reads to a default, so callers only override what differs. The
	/// enemy and item arrays are copied into new lists, so later edits to a challenge's lists leave
	/// the passed arrays unchanged.
	/// </summary>
	private static Challenge NewChallenge(string title, string objective, int width, int height, string map, string[] enemies, string[] items)
	{
		Challenge c = new Challenge();
		c.title = title;
		c.objective = objective;
		c.levelWidth = width;
		c.levelHeight = height;
		c.map = map;
		c.density = 0.35f;
		// For wallMultiplier and sequenceLength, -1 means not set. GodControl only replaces its
		// wall count or sequence length when the value is not -1.
		c.wallMultiplier = -1;
		c.burglaryGoal = 0.75f;
		c.sequenceLength = -1;
		c.healthPacks = 1;
		c.startingHealth = 1;
		c.inventorySlots = 2;
		c.inventoryItems = new List<string>();
		c.enemyString = string.Empty;
		// In challenge and single modes GodControl reads enemies[g] for each starting enemy g, so
		// this list needs at least that many entries.
		c.enemies = new List<string>(enemies);
		c.itemString = string.Empty;
		// GodControl gives gadget box g the item items[g] when that entry exists and is not
		// "random". Boxes past the end of the list keep their own item.
		c.items = new List<string>(items);
		c.forceHue = -1;
		// 999999 matches the unplayed marker that LoadScores uses.
		c.fastestTime = 999999;
		return c;
	}

	// Operation levels come in pairs, one building each. Enemy letters: s guard, l laser, f floor
	// trap, w sliding wall, o spotlight, b thief ("" for the unlocked traps). Item letters as in
	// LevelData: i invisible, s sprint, b blocks, t teleport, d dig, x stun, f freebie, q
	// quickcharge, a armor, r random; capitals the "+" versions.
	private static List<Operation> MakeOperations()
	{
		List<Operation> operations = new List<Operation>();
		Operation o;

		// The second argument is the operation's multiplier, stored as given.
		o = NewOperation("CLASSIC: Normal", 1);
		o.levels.Add(NewLevel("none", 14, 14, 0.3f, "", "rr"));
		o.levels.Add(NewLevel("sequence", 14, 14, 0.35f, "", "rr"));
		o.levels.Add(NewLevel("none", 18, 16, 0.45f, "", "rrr"));
		o.levels.Add(NewLevel("tag", 18, 16, 0.5f, "", "rrr"));
		operations.Add(o);

		o = NewOperation("CLASSIC: Hard", 1.5f);
		// An operation-wide starting health of 0.75 replaces the default of 1.
		o.startingHealth = 0.75f;
		o.levels.Add(NewLevel("sequence", 18, 18, 0.6f, "", "rr"));
		o.levels.Add(NewLevel("tag", 18, 18, 0.7f, "", "rr"));
		o.levels.Add(NewLevel("sequence", 22, 20, 0.8f, "", "rrr"));
		o.levels.Add(NewLevel("tag", 22, 20, 0.9f, "", "rrr"));
		operations.Add(o);

		o = NewOperation("CLASSIC: Boss Run", 2);
		o.levels.Add(NewLevel("none", 16, 16, 0.5f, "", "rr"));
		o.levels.Add(NewLevel("sequence", 16, 16, 0.6f, "", "rr"));
		o.levels.Add(NewLevel("none", 17, 17, 0.6f, "", ""));
		// endingLevel 2 makes GodControl build the boss floor with no guards, gadgets or upgrades,
		// one wall, furniture at 0.75, no health packs, and the boss spawned.
		o.levels[2].endingLevel = 2;
		operations.Add(o);

		o = NewOperation("MANDATORY: Sprint+", 1.25f);
		o.mandatoryItems = new string[]{"sprint+"};
		o.levels.Add(NewLevel("none", 16, 14, 0.4f, "", "r"));
		o.levels.Add(NewLevel("sequence", 16, 14, 0.5f, "", "r"));
		o.levels.Add(NewLevel("none", 20, 16, 0.6f, "", "r"));
		o.levels.Add(NewLevel("tag", 20, 16, 0.7f, "", "r"));
		operations.Add(o);

		o = NewOperation("MANDATORY: Dig+", 1.25f);
		o.mandatoryItems = new string[]{"dig+"};
		o.levels.Add(NewLevel("none", 16, 14, 0.4f, "", "r"));
		o.levels.Add(NewLevel("sequence", 16, 14, 0.5f, "", "r"));
		o.levels.Add(NewLevel("none", 20, 16, 0.6f, "", "r"));
		o.levels.Add(NewLevel("tag", 20, 16, 0.7f, "", "r"));
		// In operation mode wallMultiplier multiplies GodControl's wall count, so 2 doubles the
		// walls on every level of this operation.
		for (int i = 0; i < o.levels.Count; i++)
		{
			o.levels[i].wallMultiplier = 2;
		}
		operations.Add(o);

		o = NewOperation("MANDATORY: Teleport / Armor", 1.25f);
		// Raises the default of two inventory slots to three.
		o.inventorySlots = 3;
		o.mandatoryItems = new string[]{"teleport", "armor"};
		o.levels.Add(NewLevel("none", 16, 14, 0.4f, "", "r"));
		o.levels.Add(NewLevel("sequence", 16, 14, 0.5f, "", "r"));
		o.levels.Add(NewLevel("none", 20, 16, 0.6f, "", "r"));
		o.levels.Add(NewLevel("tag", 20, 16, 0.7f, "", "r"));
		operations.Add(o);

		o = NewOperation("MANDATORY: Stun", 1.25f);
		o.mandatoryItems = new string[]{"stun"};
		// GodControl keeps only the trap types whose letter is in "sb" from its full list, so
		// every random enemy here is a guard or a thief.
		o.levels.Add(NewLevel("none", 16, 14, 0.4f, "sb", "r"));
		o.levels.Add(NewLevel("sequence", 16, 14, 0.5f, "sb", "r"));
		o.levels.Add(NewLevel("none", 20, 16, 0.6f, "sb", "r"));
		o.levels.Add(NewLevel("tag", 20, 16, 0.7f, "sb", "r"));
		operations.Add(o);

		o = NewOperation("SQUAD: Sentry + Spotlight", 1.25f);
		o.levels.Add(NewLevel("none", 16, 16, 0.4f, "so", "rr"));
		o.levels.Add(NewLevel("sequence", 16, 16, 0.5f, "so", "rr"));
		o.levels.Add(NewLevel("none", 20, 18, 0.6f, "so", "rr"));
		o.levels.Add(NewLevel("tag", 20, 18, 0.7f, "so", "rr"));
		operations.Add(o);

		o = NewOperation("SQUAD: Floor Trap + Sensor Bomb", 1.25f);
		o.levels.Add(NewLevel("none", 16, 16, 0.4f, "fb", "rr"));
		o.levels.Add(NewLevel("sequence", 16, 16, 0.5f, "fb", "rr"));
		o.levels.Add(NewLevel("none", 20, 18, 0.6f, "fb", "rr"));
		o.levels.Add(NewLevel("tag", 20, 18, 0.7f, "fb", "rr"));
		operations.Add(o);

		o = NewOperation("SQUAD: Laser + Sliding Wall", 1.25f);
		o.levels.Add(NewLevel("none", 16, 16, 0.4f, "lw", "rr"));
		o.levels.Add(NewLevel("sequence", 16, 16, 0.5f, "lw", "rr"));
		o.levels.Add(NewLevel("none", 20, 18, 0.6f, "lw", "rr"));
		o.levels.Add(NewLevel("tag", 20, 18, 0.7f, "lw", "rr"));
		operations.Add(o);

		o = NewOperation("ODDITY: Teleport Festival", 1.5f);
		o.teleportFestival = true;
		o.levels.Add(NewLevel("tag", 16, 16, 0.4f, "s", "tt"));
		o.levels.Add(NewLevel("tag", 16, 16, 0.5f, "s", "tT"));
		o.levels.Add(NewLevel("tag", 20, 18, 0.6f, "s", "TT"));
		o.levels.Add(NewLevel("tag", 20, 18, 0.7f, "s", "TT"));
		operations.Add(o);

		o = NewOperation("ODDITY: Mashy Smashy Bomber Bot", 1.5f);
		o.mashySmashyMode = true;
		// Eating is replaced by bombs, and a level is done once every enemy is tagged
		// (GodControl's forceComplete): the tagger comes along, and there is no food goal.
		o.mandatoryItems = new string[]{"tagger"};
		o.levels.Add(NewLevel("none", 16, 16, 0.4f, "s", ""));
		o.levels.Add(NewLevel("none", 16, 16, 0.5f, "s", ""));
		o.levels.Add(NewLevel("none", 20, 18, 0.6f, "s", ""));
		o.levels.Add(NewLevel("none", 20, 18, 0.7f, "s", ""));
		for (int i = 0; i < o.levels.Count; i++)
		{
			// burglaryGoal 0 replaces NewLevel's -1 on every level of this operation.
			o.levels[i].burglaryGoal = 0;
		}
		operations.Add(o);

		o = NewOperation("ELITE: Wallless", 1.75f);
		o.levels.Add(NewLevel("none", 18, 18, 0.6f, "", "rr"));
		o.levels.Add(NewLevel("sequence", 18, 18, 0.7f, "", "rr"));
		o.levels.Add(NewLevel("tag", 22, 20, 0.8f, "", "rr"));
		o.levels.Add(NewLevel("none", 22, 20, 0.9f, "", "rr"));
		for (int i = 0; i < o.levels.Count; i++)
		{
			// wallMultiplier 0 brings GodControl's wall count to zero on every level.
			o.levels[i].wallMultiplier = 0;
		}
		operations.Add(o);

		o = NewOperation("ELITE: Fragility", 2);
		o.startingHealth = 0.25f;
		o.maxHealth = 0.25f;
		o.levels.Add(NewLevel("none", 16, 16, 0.5f, "", "rr"));
		o.levels.Add(NewLevel("sequence", 16, 16, 0.6f, "", "rr"));
		o.levels.Add(NewLevel("tag", 20, 18, 0.7f, "", "rr"));
		o.levels.Add(NewLevel("none", 20, 18, 0.8f, "", "rr"));
		for (int i = 0; i < o.levels.Count; i++)
		{
			// healthBoxes 0 replaces NewLevel's default of 1 on every level.
			o.levels[i].healthBoxes = 0;
		}
		operations.Add(o);

		o = NewOperation("ELITE: FPS", 2);
		o.fpsMode = true;
		o.levels.Add(NewLevel("none", 16, 16, 0.5f, "", "rr"));
		o.levels.Add(NewLevel("sequence", 16, 16, 0.6f, "", "rr"));
		o.levels.Add(NewLevel("tag", 20, 18, 0.7f, "", "rr"));
		o.levels.Add(NewLevel("none", 20, 18, 0.8f, "", "rr"));
		operations.Add(o);

		return operations;
	}

	/// <summary>
	/// highScore -1 matches the unplayed marker LoadScores uses. levels starts empty, and callers
	/// add levels in play order.
	/// </summary>
	private static Operation NewOperation(string title, float multiplier)
	{
		Operation o = new Operation();
		o.title = title;
		o.levels = new List<OperationLevel>();
		o.highScore = -1;
		o.multiplier = multiplier;
		o.startingHealth = 1;
		o.maxHealth = 1;
		o.inventorySlots = 2;
		o.mandatoryItems = new string[0];
		o.scanners = 1;
		return o;
	}

	/// <summary>
	/// wallMultiplier 1 leaves GodControl's wall count unchanged. A sequenceLength of -1 makes
	/// GodControl roll 3 to 5 pads. items starts empty, so every gadget box keeps its own item
	/// unless entries are added.
	/// </summary>
	private static OperationLevel NewLevel(string objective, int width, int height, float difficulty, string enemyString, string itemString)
	{
		OperationLevel l = new OperationLevel();
		l.objective = objective;
		l.levelWidth = width;
		l.levelHeight = height;
		l.difficulty = difficulty;
		l.density = 0.35f;
		l.wallMultiplier = 1;
		l.burglaryGoal = -1;
		l.sequenceLength = -1;
		l.healthBoxes = 1;
		l.enemyString = enemyString;
		l.itemString = itemString;
		l.items = new List<string>();
		return l;
	}
}
