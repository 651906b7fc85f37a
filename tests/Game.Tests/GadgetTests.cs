using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A "game" scene built the way the custom-level menu builds one (gameType "single", the chosen
/// challenge settings, LevelControl.MakeLevel, then the scene), on a profile that has read the
/// tutorials, with the hero spawned from the elevator. The camera looks along +z, so D, A, W and S
/// steer the hero along +x, -x, +z and -z.
/// </summary>
public abstract class LevelTest : SceneTest
{
	static readonly string[] ReadTopics = { "player start", "player move", "use gadget", "elevator start",
		"gadget start", "pick up gadget", "guard", "recharging", "freebie", "furniture", "tagger start",
		"pick up tagger", "mashy smashy start" };

	protected static void ReadTutorials(int currentLevel)
	{
		JSONPlayerPrefs.Load();
		foreach (string t in ReadTopics) JSONPlayerPrefs.SetInt("tutorial_" + t, 1);
		JSONPlayerPrefs.SetInt("Current Level", currentLevel);
		JSONPlayerPrefs.SetInt("shownStartupBird", 1);
		JSONPlayerPrefs.Save();
	}

	/// <summary>enemies and items use the custom level's letters (s guard, l laser, b thief; b blocks,
	/// x stun...). currentLevel below 10 keeps lasers easy (one beam).</summary>
	protected void StartCustom(string enemies, string items, string objective = "none", int walls = 0, int currentLevel = 12)
	{
		ReadTutorials(currentLevel);
		LevelControl.gameType = "single";
		ChallengeControl.MakeCustomChallenge();
		Challenge c = ChallengeControl.selectedChallenge;
		c.title = "Test";
		c.objective = objective;
		c.density = 0.1f;
		c.wallMultiplier = walls;
		c.startingHealth = 1;
		c.inventorySlots = 3;
		c.burglaryGoal = 0.75f;
		c.healthPacks = 0;
		c.enemyString = enemies;
		c.itemString = items;
		new GameObject("Menu Level Control").AddComponent<LevelControl>().MakeLevel(16, 16);
		Start("game");
		Spawn();
	}

	protected static void Spawn()
	{
		Frames(50);
		Press("Space");
		for (int i = 0; i < 400 && GodControl.levelStatus != "playing"; i++) Frames(1);
		Assert.Equal("playing", GodControl.levelStatus);
	}

	protected static Transform HeroT { get { return GodControl.staticHero.transform; } }

	protected static void PutHero(Vector2 tile)
	{
		HeroT.position = new Vector3(tile.x + 0.5f, HeroT.position.y, tile.y + 0.5f);
		HeroT.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Frames(2);
	}

	protected static readonly Vector2[] Sides = { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) };

	protected static Vector2 Tile(Vector3 p) { return new Vector2(Mathf.Floor(p.x), Mathf.Floor(p.z)); }

	protected static string MapAt(Vector2 t) { return GodControl.map[(int)t.x, (int)t.y]; }

	protected static bool Air(int x, int y)
	{
		return x >= 0 && y >= 0 && x < GodControl.levelWidth && y < GodControl.levelHeight && GodControl.map[x, y] == "air";
	}

	/// <summary>An air tile with air all round it (r tiles), away from the elevator and the lasers,
	/// meeting extra.</summary>
	protected static Vector2 OpenTile(int r = 1, Func<Vector2, bool> extra = null)
	{
		for (int x = 0; x < GodControl.levelWidth; x++)
			for (int y = 0; y < GodControl.levelHeight; y++)
			{
				Vector2 t = new Vector2(x, y);
				if ((t + Vector2.one * 0.5f - GodControl.heroSpawnPosition).magnitude < 2) continue;
				bool ok = true;
				for (int dx = -r; dx <= r && ok; dx++)
					for (int dy = -r; dy <= r && ok; dy++)
						ok = Air(x + dx, y + dy);
				foreach (Transform e in GodControl.enemies)
					if (ok && e != null && e.tag == "Laser" && (Tile(e.position) - t).magnitude < r + 1) ok = false;
				if (ok && (extra == null || extra(t))) return t;
			}
		throw new InvalidOperationException("no open tile");
	}

	protected static T Enemy<T>(string tag) where T : Component
	{
		foreach (Transform e in GodControl.enemies)
			if (e != null && e.tag == tag) return e.GetComponent<T>();
		return null;
	}

	/// <summary>Gives the hero items the way a pickup does (inventory entries made with new Gadget).</summary>
	protected static void Give(params string[] types)
	{
		PlayerControl.inventory.Clear();
		foreach (string t in types) PlayerControl.inventory.Add(new Gadget(t));
		PlayerControl.selectedGadget = 0;
	}

	protected static void Select(string type)
	{
		Press("" + (PlayerControl.inventory.FindIndex(g => g.type == type) + 1));
		Assert.Equal(type, PlayerControl.inventory[PlayerControl.selectedGadget].type);
	}

	protected static int Count<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Length;
	}

	/// <summary>Puts the hero in front of the guard (along its facing, dist units), on air; with
	/// clear, only where nothing stands between them at the heights a guard shoots at.</summary>
	protected static bool InFrontOf(GuardControl guard, float dist, bool clear = false)
	{
		Vector3 f = guard.transform.rotation * Vector3.forward;
		Vector3 p = guard.transform.position + new Vector3(f.x, 0, f.z).normalized * dist;
		if (!Air((int)Mathf.Floor(p.x), (int)Mathf.Floor(p.z))) return false;
		Vector3 g = guard.transform.position;
		if (clear)
			foreach (float y in new[] { 0.5f, 1.5f })
				foreach (RaycastHit h in Physics.SphereCastAll(new Vector3(g.x, y, g.z), 0, new Vector3(p.x - g.x, 0, p.z - g.z), dist))
					if (h.transform != guard.transform && h.transform != HeroT) return false;
		HeroT.position = new Vector3(p.x, 0, p.z);
		HeroT.GetComponent<Rigidbody>().velocity = Vector3.zero;
		return true;
	}

	protected static int Named(string name)
	{
		int n = 0;
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
			if (t.gameObject.name == name) n++;
		return n;
	}

	protected static string Key(Vector2 d)
	{
		return d.x > 0 ? "D" : d.x < 0 ? "A" : d.y > 0 ? "W" : "S";
	}
}

/// <summary>
/// Gadget boxes and the gadgets (PlayerControl's UseGadget branch, BlockControl, TrapControl with
/// GodControl's trap check, holograms, teleports, dig, the passive items) and the mashy-smashy
/// bomb (BombControl through GodControl.BreakTile).
/// </summary>
public class GadgetTests : LevelTest
{
	[Fact]
	public void BoxesArePickedUpSelectedUsedAndDiscarded()
	{
		StartCustom("", "bx");
		// Eat each box from a side, pushing against it.
		for (int n = 1; n <= 2; n++)
		{
			Vector2 box = new Vector2(-1, -1), side = box;
			for (int x = 0; x < 16 && box.x < 0; x++)
				for (int y = 0; y < 16 && box.x < 0; y++)
					if (GodControl.map[x, y] == "gadget")
						foreach (Vector2 d in Sides)
							if (box.x < 0 && Air(x - (int)d.x, y - (int)d.y)) { box = new Vector2(x, y); side = d; }
			PutHero(box - side);
			Hold(Key(side), 10);
			Press("Space");
			Frames(3);
			Assert.Equal(n, PlayerControl.inventory.Count);
			Assert.Equal("air", MapAt(box));
		}
		Assert.Equal(new[] { "blocks", "stun" }, PlayerControl.inventory.ConvertAll(g => g.type).ToArray().OrderBy());

		// E and Q step through the items (wrapping), 1-5 pick one.
		Press("1");
		Assert.Equal(0, PlayerControl.selectedGadget);
		Press("E");
		Assert.Equal(1, PlayerControl.selectedGadget);
		Press("E");
		Assert.Equal(0, PlayerControl.selectedGadget);
		Press("Q");
		Assert.Equal(1, PlayerControl.selectedGadget);
		Press("3");
		Assert.Equal(1, PlayerControl.selectedGadget);

		// A block takes the hero's tile at once; it hangs until the hero moves off, then lands.
		Select("blocks");
		Vector2 tile = OpenTile(2);
		PutHero(tile);
		Press("Mouse0");
		Assert.Equal("low wall", MapAt(tile));
		GameObject block = GodControl.tileObjects[(int)tile.x, (int)tile.y, 0];
		BlockControl bc = block.GetComponent<BlockControl>();
		Assert.Equal("PlacedBlock", block.tag);
		Assert.DoesNotContain(tile, GodControl.openTiles);
		Assert.Equal(0, PlayerControl.inventory[PlayerControl.selectedGadget].charge);
		Frames(30);
		Assert.True(bc.myGraphic.localPosition.y > 1);
		Assert.False(bc.myLight.enabled);
		Assert.False(block.GetComponent<Collider>().enabled);
		Hold("D", 40);
		Frames(60);
		Assert.NotEqual(tile, Tile(HeroT.position));
		Assert.Equal(0, bc.myGraphic.localPosition.y);
		Assert.True(bc.myLight.enabled);
		Assert.True(block.GetComponent<Collider>().enabled);
		// Out of charge: a second press places nothing.
		Press("Mouse0");
		Assert.Equal(1, Count<BlockControl>());

		// Holding F for dropGadgetTime throws the selected item away.
		Hold("F", 30);
		Assert.Equal(2, PlayerControl.inventory.Count);
		Hold("F", 70);
		Assert.Equal(new[] { "stun" }, PlayerControl.inventory.ConvertAll(g => g.type).ToArray());
		Assert.Null(Engine.lastException);
	}

	// A box made on a gadget tile draws its item from the level's current items as it wakes.
	static string Draw(params string[] items)
	{
		GodControl god = GameObject.FindWithTag("God").GetComponent<GodControl>();
		god.currentItems = new List<string>(items);
		Vector2 t = OpenTile(0);
		GodControl.map[(int)t.x, (int)t.y] = "gadget";
		GameObject box = (GameObject)UnityEngine.Object.Instantiate(god.gadgetBoxPrefab, new Vector3(t.x + 0.5f, 0.5f, t.y + 0.5f), Quaternion.identity);
		Assert.Null(Engine.lastException);
		return box.GetComponent<GadgetBoxControl>().myItem;
	}

	[Fact]
	public void ABoxPassesOverUnweighedItemsAndIsEmptyWithNone()
	{
		StartCustom("", "");
		// An unweighed name (the tagger) first is passed over; with nothing to draw the box is empty.
		Assert.Equal("sprint", Draw("tagger", "sprint"));
		Assert.Equal("", Draw());
	}

	[Fact]
	public void ATaggerIsDroppedAsABoxAndPickedUpAgain()
	{
		StartCustom("", "");
		Give("tagger");
		PlayerControl.hasTagger = true;
		Vector2 tile = OpenTile(1);
		PutHero(tile);
		Hold("F", 70);
		Assert.Empty(PlayerControl.inventory);
		Assert.False(PlayerControl.hasTagger);
		// The box (BlockControl on a gadget box) takes the tile as a gadget tile and hangs over the hero.
		Assert.Equal("gadget", MapAt(tile));
		GadgetBoxControl box = GodControl.tileObjects[(int)tile.x, (int)tile.y, 0].GetComponent<GadgetBoxControl>();
		Assert.Equal("tagger", box.myItem);
		Hold("D", 40);
		Frames(60);
		Assert.Equal(0, box.myGraphic.localPosition.y);
		PutHero(tile + new Vector2(1, 0));
		Hold("A", 10);
		Press("Space");
		Frames(3);
		Assert.Equal("tagger", Assert.Single(PlayerControl.inventory).type);
		Assert.True(PlayerControl.hasTagger);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void StunTrapsStunGuardsAndBlowUpThieves()
	{
		StartCustom("sb", "");
		GuardControl guard = Enemy<GuardControl>("Guard");
		ThiefControl thief = Enemy<ThiefControl>("Thief");
		Give("stun", "stun");
		// A thief that walks into a trap blows up. (Traps are laid away from the enemies, and the
		// hero leaves: a thief chases a hero within 4 units.)
		Vector2 tile = OpenTile(1, t => (t - Tile(thief.transform.position)).magnitude > 6 && (t - Tile(guard.transform.position)).magnitude > 4);
		PutHero(tile);
		Press("Mouse0");
		Transform trap = Assert.Single(GodControl.traps);
		Assert.Equal("PlayerTrap", trap.tag);
		Assert.Equal(tile, Tile(trap.position));
		Hold("D", 60);
		thief.transform.position = new Vector3(trap.position.x - 0.8f, thief.transform.position.y, trap.position.z);
		Frames(3);
		Assert.True(thief == null);
		Assert.Empty(GodControl.traps);
		Assert.True(trap == null);
		Assert.Equal(1, Named("Trap Explode(Clone)"));

		// A guard that comes within a unit sets one off: it and every guard near are stunned.
		Vector2 tile2 = OpenTile(1, t => (t - Tile(guard.transform.position)).magnitude > 5);
		PutHero(tile2);
		Press("2");
		Press("Mouse0");
		Transform trap2 = Assert.Single(GodControl.traps);
		Hold("D", 60);
		guard.transform.position = new Vector3(trap2.position.x + 0.8f, guard.transform.position.y, trap2.position.z);
		Frames(2);
		Assert.InRange(guard.stunTimer, 9.5f, 10);
		Assert.Empty(GodControl.traps);
		Vector3 stunned = guard.transform.position;
		Frames(120);
		Assert.Equal(stunned, guard.transform.position);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void ATrapGoesOffTheFrameAfterALaterThiefBlewUp()
	{
		StartCustom("bb", "");
		List<ThiefControl> thieves = new List<ThiefControl>();
		foreach (Transform e in GodControl.enemies) thieves.Add(e.GetComponent<ThiefControl>());
		Give("stun", "stun");
		Vector2 c = OpenTile(2, t => (t - Tile(thieves[0].transform.position)).magnitude > 6 && (t - Tile(thieves[1].transform.position)).magnitude > 6);
		PutHero(c - Vector2.right);
		Press("Mouse0");
		PutHero(c + Vector2.right);
		Press("2");
		Press("Mouse0");
		PutHero(OpenTile(0, t => (t - c).magnitude > 8));
		Vector3 p1 = GodControl.traps[0].position, p2 = GodControl.traps[1].position;
		// The later thief in the list blows up on the first trap; the next frame, before the list
		// is pruned past it, the earlier one sets off the second.
		thieves[1].transform.position = new Vector3(p1.x + 0.5f, thieves[1].transform.position.y, p1.z);
		for (int i = 0; i < 10 && thieves[1] != null; i++) Frames(1);
		Assert.True(thieves[1] == null);
		thieves[0].transform.position = new Vector3(p2.x + 0.8f, thieves[0].transform.position.y, p2.z);
		Frames(2);
		Assert.True(thieves[0] == null);
		Assert.Empty(GodControl.traps);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void InvisibleHidesTheHeroFromAGuardUntilUsedAgain()
	{
		StartCustom("s", "");
		GuardControl guard = Enemy<GuardControl>("Guard");
		Give("invisible");
		PutHero(OpenTile(1, t => (t - Tile(guard.transform.position)).magnitude > 6));
		Press("Mouse0");
		Assert.Equal(1, PlayerControl.invisibility);
		Vector3 p = HeroT.position;
		Hold("D", 30);
		Assert.Equal(p.x, HeroT.position.x, 2);

		// Stood in front of the guard for a second, it sees nothing (what it saw before fades)
		// and does not shoot.
		float health = PlayerControl.health;
		for (int i = 0; i < 20; i++)
		{
			InFrontOf(guard, 3);
			Frames(3);
		}
		Assert.True(guard.spottedCounter < guard.spottedThreshold);
		Assert.Equal(health, PlayerControl.health);

		// The second press (0.75 s on) ends it, and the guard spots the hero.
		Press("Mouse0");
		Assert.Equal(0, PlayerControl.invisibility);
		for (int i = 0; i < 40 && guard.spottedCounter <= guard.spottedThreshold; i++)
		{
			InFrontOf(guard, 3);
			Frames(3);
		}
		Assert.True(guard.spottedCounter > guard.spottedThreshold);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void AGuardGoesForAHologram()
	{
		StartCustom("s", "");
		GuardControl guard = Enemy<GuardControl>("Guard");
		Give("hologram", "invisible");
		for (int i = 0; i < 100 && !InFrontOf(guard, 3); i++) Frames(3);
		Frames(2);
		Vector3 at = HeroT.position;
		Press("Mouse0");
		Transform holo = Assert.Single(GodControl.holograms);
		// Made where the hero stands, without shoving it away.
		Assert.True((at - HeroT.position).magnitude < 0.2f);
		Vector2 holoTile = Tile(holo.position);
		// The hero hides beside it.
		Press("2");
		Press("Mouse0");
		Assert.Equal(1, PlayerControl.invisibility);
		bool pathed = false;
		for (int i = 0; i < 300 && GodControl.holograms.Count > 0; i++)
		{
			Frames(1);
			pathed |= guard.cPath.Count > 0 && guard.cPath[guard.cPath.Count - 1] == holoTile;
		}
		Assert.True(pathed);
		// Reached (or shot), it is gone.
		Assert.Empty(GodControl.holograms);
		Assert.True(holo == null);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void AHologramInFrontOfAGuardDrawsItsEyeFromTheHeroBesideIt()
	{
		StartCustom("s", "");
		GuardControl guard = Enemy<GuardControl>("Guard");
		Give("invisible", "hologram");
		Press("Mouse0");
		Frames(50);
		// Hidden, the hero goes 6 units ahead of the guard, shows itself and leaves a hologram
		// where it stands.
		for (int i = 0; i < 300 && !InFrontOf(guard, 6, true); i++) Frames(3);
		Frames(2);
		Press("Mouse0");
		Assert.Equal(0, PlayerControl.invisibility);
		Press("2");
		Press("Mouse0");
		Assert.Single(GodControl.holograms);
		// Seeing the hologram, the guard does not look for the hero in the same spot.
		Frames(60);
		Assert.False(guard.hasSpottedPlayer);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void TeleportsLandAwayAndEatTheLandingTile()
	{
		StartCustom("sl", "");
		Give("teleport", "teleport+");
		// Four tiles along +x from the hero, a low piece of furniture.
		Vector2 from = new Vector2(-1, -1);
		for (int x = 0; x + 4 < 16 && from.x < 0; x++)
			for (int y = 0; y < 16 && from.x < 0; y++)
				if (Air(x, y) && GodControl.map[x + 4, y] == "low wall" && GodControl.tileObjects[x + 4, y, 1] == null
					&& (new Vector2(x + 0.5f, y + 0.5f) - GodControl.heroSpawnPosition).magnitude > 1)
					from = new Vector2(x, y);
		PutHero(from);
		int food = GodControl.stolenObstacles;
		Hold("D", 1);
		Hold("D+Mouse0", 1);
		Frames(2);
		Vector2 landed = from + new Vector2(4, 0);
		Assert.Equal(landed, Tile(HeroT.position));
		Assert.Equal("air", MapAt(landed));
		Assert.True(GodControl.stolenObstacles > food);
		// Spent (what it ate charges it back a little).
		Assert.Equal(GodControl.stolenObstacles - food, PlayerControl.inventory[0].charge);

		// teleport+ stops the enemies until it lands; the hero roams with its collider lifted.
		Press("2");
		Press("Mouse0");
		Assert.True(PlayerControl.teleporting);
		GuardControl guard = Enemy<GuardControl>("Guard");
		Transform laser = Enemy<Transform>("Laser");
		Vector3 g = guard.transform.position;
		Quaternion l = laser.rotation;
		Hold("W", 30);
		Frames(30);
		Assert.Equal(g, guard.transform.position);
		Assert.Equal(l, laser.rotation);
		Press("Mouse0");
		Assert.False(PlayerControl.teleporting);
		Assert.Equal("air", MapAt(Tile(HeroT.position)));
		Frames(30);
		Assert.NotEqual(l, laser.rotation);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void DigEatsAPermawallAndCostsNothingWhenNoneIsNear()
	{
		StartCustom("", "", walls: 2);
		Give("dig");
		PutHero(OpenTile(1));
		Press("Mouse0");
		Frames(3);
		Assert.Equal(100, PlayerControl.inventory[0].charge);

		Vector2 wall = new Vector2(-1, -1), side = wall;
		for (int x = 0; x < 16 && wall.x < 0; x++)
			for (int y = 0; y < 16 && wall.x < 0; y++)
				if (GodControl.map[x, y] == "permawall")
					foreach (Vector2 d in Sides)
						if (wall.x < 0 && Air(x - (int)d.x, y - (int)d.y)) { wall = new Vector2(x, y); side = d; }
		PutHero(wall - side);
		Hold(Key(side), 10);
		int food = GodControl.stolenObstacles;
		Press("Mouse0");
		Frames(3);
		Assert.Equal("air", MapAt(wall));
		Assert.Equal(food + 1, GodControl.stolenObstacles);
		Assert.Equal(0, PlayerControl.inventory[0].charge);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void SprintMakesTheHeroFaster()
	{
		StartCustom("", "");
		Give("sprint");
		Vector2 start = OpenTile(0, t => { for (int k = -1; k <= 8; k++) if (!Air((int)t.x + k, (int)t.y)) return false; return true; });
		PutHero(start);
		Hold("D", 40);
		float walk = HeroT.position.x - (start.x + 0.5f);
		PutHero(start);
		Frames(20);
		Press("Mouse0");
		Assert.Equal(1, PlayerControl.sprint);
		Hold("D", 40);
		float sprint = HeroT.position.x - (start.x + 0.5f);
		Assert.True(sprint > walk * 1.5f, "walked " + walk + ", sprinted " + sprint);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void AlwaysSprintKeepsTheSprintAndItsTimerUp()
	{
		StartCustom("", "");
		// What the custom level's Infinite Sprint toggle sets. A spent timer would end the sprint
		// (and play its end sound) every frame before it is set again.
		ChallengeControl.selectedChallenge.alwaysSprint = true;
		Frames(30);
		Assert.Equal(1, PlayerControl.sprint);
		Assert.True(PlayerControl.sprintTimer > 0);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void TheTaggerTagsANearEnemyAndCompletesTheTagObjective()
	{
		StartCustom("s", "", "tag");
		GuardControl guard = Enemy<GuardControl>("Guard");
		Give("tagger");
		Assert.Contains(guard.transform, GodControl.untaggedEnemies);
		// Out of reach (2 units): nothing is tagged.
		PutHero(OpenTile(1, t => (t - Tile(guard.transform.position)).magnitude > 5));
		Press("Mouse0");
		Assert.Single(GodControl.untaggedEnemies);
		// Close and in sight: tagged, with a line drawn to it; the objective is done.
		for (int i = 0; i < 100 && GodControl.untaggedEnemies.Count > 0; i++)
		{
			if (InFrontOf(guard, 1.5f, true)) Press("Mouse0");
			else Frames(3);
		}
		Assert.Empty(GodControl.untaggedEnemies);
		Assert.Contains(guard.transform, GodControl.taggedEnemies);
		Assert.True(Named("Line Connector(Clone)") > 0);
		Frames(2);
		Assert.True(GodControl.objectiveComplete);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void ASlidingWallBlocksTheHeroAndIsTaggedFromBesideIt()
	{
		StartCustom("w", "", "tag");
		Transform wall = GodControl.untaggedEnemies[0];
		Vector2 tile = Tile(wall.position);
		Vector2 side = Array.Find(Sides, d => Air((int)(tile.x + d.x), (int)(tile.y + d.y)));
		PutHero(tile + side);
		Hold(Key(Vector2.zero - side), 30);
		Assert.Equal(tile + side, Tile(HeroT.position));
		Give("tagger");
		Press("Mouse0");
		Assert.Empty(GodControl.untaggedEnemies);
		Frames(2);
		Assert.True(GodControl.objectiveComplete);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void PassiveItemsChargeProtectAndRevive()
	{
		StartCustom("", "");
		// quickcharge: each held one adds the food eaten once more to the others' charge.
		Give("quickcharge", "quickcharge", "blocks");
		PlayerControl.inventory[2].charge = 0;
		PlayerControl.newCharge = 2;
		Frames(1);
		Assert.Equal(6, PlayerControl.inventory[2].charge);
		// quickcharge+ fills the others.
		Give("quickcharge+", "blocks");
		PlayerControl.inventory[1].charge = 0;
		Press("Mouse0");
		Assert.Equal(100, PlayerControl.inventory[1].charge);
		Assert.Equal(0, PlayerControl.inventory[0].charge);

		// freebie: a death is undone once, at a quarter health, hidden.
		Give("freebie", "freebie+");
		PlayerControl.health = -0.1f;
		Frames(1);
		Assert.Equal(0.25f, PlayerControl.health, 3);
		Assert.Equal(1, PlayerControl.invisibility);
		Assert.Equal("freebie+", Assert.Single(PlayerControl.inventory).type);
		Frames(50);
		Press("Mouse0");
		Assert.Equal(0, PlayerControl.invisibility);
		// freebie+: half the starting health and a free teleport+.
		PlayerControl.health = -0.1f;
		Frames(1);
		Assert.Equal(0.5f, PlayerControl.health, 3);
		Assert.True(PlayerControl.teleporting);
		Assert.Empty(PlayerControl.inventory);
		Frames(50);
		Press("Mouse0");
		Assert.False(PlayerControl.teleporting);
		Assert.Equal("playing", GodControl.levelStatus);

		// armor: one lets three quarters of a hit land.
		Give("armor");
		PlayerControl.health -= 0.4f;
		Frames(1);
		Assert.Equal(0.2f, PlayerControl.health, 3);
		// No freebie left: a death loses the level.
		PlayerControl.health = -1;
		Frames(1);
		Assert.Equal("defeat", GodControl.levelStatus);
		Assert.True(PlayerControl.dead);
		Assert.Null(Engine.lastException);
	}

	// ---------------------------------------------------------------- mashy-smashy bombs

	void StartMashySmashy(bool removeEnemies = true)
	{
		ReadTutorials(12);
		Start("menu");
		Frames(2);
		// As the operation's Play button does.
		ChallengeControl.selectedOperation = ChallengeControl.allOperations.Find(o => o.mashySmashyMode);
		LevelControl.gameType = "operation";
		LevelControl.MakeOperation();
		TransitionControl.transitionAction = "game";
		for (int i = 0; i < 600 && Application.loadedLevelName != "game"; i++) Frames(1);
		Spawn();
		if (!removeEnemies) return;
		foreach (Transform e in GodControl.enemies) if (e != null) UnityEngine.Object.Destroy(e.gameObject);
		Frames(1);
	}

	[Fact]
	public void AMashySmashyLevelIsDoneOnceTheCarriedTaggerHasTaggedEveryEnemy()
	{
		StartMashySmashy(false);
		Assert.Equal("tagger", PlayerControl.inventory[0].type);
		Assert.NotEmpty(GodControl.untaggedEnemies);
		Vector3 exit = GodControl.myScript.startFlag.transform.position;
		// Space at the exit throws a bomb: the level isn't done while an enemy is untagged.
		HeroT.position = new Vector3(exit.x, HeroT.position.y, exit.z);
		Press("Space");
		Frames(5);
		Assert.Equal("playing", GodControl.levelStatus);
		foreach (Transform enemy in GodControl.untaggedEnemies.ToArray())
		{
			PutHero(Tile(enemy.position));
			Press("Mouse0");
		}
		Frames(1);
		Assert.Empty(GodControl.untaggedEnemies);
		Assert.True(GodControl.objectiveComplete);
		HeroT.position = new Vector3(exit.x, HeroT.position.y, exit.z);
		Press("Space");
		Frames(5);
		Assert.Equal("victory", GodControl.levelStatus);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void ABombGoesWhereTheHeroSteersAndBreaksWhatItLandsOn()
	{
		StartMashySmashy();
		// A piece of furniture with air on its +x side and two tiles of air below that.
		Vector2 piece = new Vector2(-1, -1);
		for (int x = 0; x + 1 < 16 && piece.x < 0; x++)
			for (int y = 2; y < 16 && piece.x < 0; y++)
				if ((GodControl.map[x, y] == "low wall" || GodControl.map[x, y] == "double wall") && Air(x + 1, y) && Air(x + 1, y - 1) && Air(x + 1, y - 2)
					&& (new Vector2(x + 1.5f, y + 0.5f) - GodControl.heroSpawnPosition).magnitude > 1)
					piece = new Vector2(x, y);
		string before = MapAt(piece);
		// The hero comes up from below, then presses against the piece and throws.
		PutHero(piece + new Vector2(1, -2));
		for (int i = 0; i < 60 && Tile(HeroT.position) != piece + new Vector2(1, 0); i++) Hold("W", 1);
		Hold("A", 6);
		Hold("A+Space", 1);
		Frames(60);
		Assert.NotEqual(before, MapAt(piece));
		Assert.True(GodControl.smashedFood > 0);
		Assert.Null(Engine.lastException);
	}
}

static class ArrayExtensions
{
	public static string[] OrderBy(this string[] a) { string[] b = (string[])a.Clone(); Array.Sort(b); return b; }
}
