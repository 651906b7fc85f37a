using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>What the floor tests (and the last building's) share: levels made as the campaign
/// makes them, and the hero placed where a job needs it, the job itself running through the
/// game's code (keys and frames).</summary>
public static class FloorRun
{
	/// <summary>Opens the game scene on its own (so LevelControl and TutorialControl exist), then
	/// makes the level through LevelControl as the game does and loads it.</summary>
	public static void Level(string dataDir, bool tutorialsRead, System.Action make)
	{
		SceneTest.FreshStatics();
		Scenes.Start("game", dataDir);
		HostCommands.Frames(1);
		if (tutorialsRead) TutorialControl.MarkAllTutorialsRead();
		make();
		Application.LoadLevel("game");
		// The load happens at the end of the first frame; the second is the level's own first.
		HostCommands.Frames(2);
	}

	/// <summary>A campaign floor of the given building, as the campaign makes it (the tutorial read).</summary>
	public static void Campaign(string dataDir, int building, int floor)
	{
		Level(dataDir, true, () =>
		{
			LevelControl.gameType = "campaign";
			LevelControl.myScript.MakeCampaign(0.25f);
			LevelControl.cCampaign.buildingsCompleted = building;
			LevelControl.myScript.MakeCampaignBuilding();
			LevelControl.cBuilding.currentFloor = floor;
			LevelControl.myScript.MakeBuildingLevel();
		});
	}

	public static void Until(System.Func<bool> done, int n = 900)
	{
		for (int i = 0; i < n && !done() && !Engine.quit; i++) HostCommands.Frames(1);
		Assert.True(done());
	}

	/// <summary>Waits for the elevator, spawns the hero with Space and waits for the level to play.</summary>
	public static void Spawn()
	{
		Until(() => GodControl.levelStatus == "elevator arrive");
		HostCommands.Frames(50);
		HostCommands.Press(HostCommands.ParseKeys("Space"));
		Assert.True(PlayerControl.spawned);
		Until(() => GodControl.levelStatus == "playing");
		Until(() => CameraControl.bossIntroTimer >= 1);
	}

	public static Vector2 HeroTile()
	{
		Vector3 p = GodControl.staticHero.transform.position;
		return new Vector2(Mathf.Floor(p.x), Mathf.Floor(p.z));
	}

	/// <summary>Puts the hero at the centre of a tile, at rest.</summary>
	public static void Place(Vector2 tile)
	{
		Place(new Vector3(tile.x + 0.5f, 0, tile.y + 0.5f));
	}

	public static void Place(Vector3 at)
	{
		GameObject hero = GodControl.staticHero;
		hero.transform.position = new Vector3(at.x, hero.transform.position.y, at.z);
		hero.GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	public static Vector2 ElevatorTile()
	{
		return new Vector2(Mathf.Floor(GodControl.heroSpawnPosition.x), Mathf.Floor(GodControl.heroSpawnPosition.y));
	}

	public static bool Food(string tile)
	{
		return tile == "low wall" || tile == "high wall" || tile == "double wall";
	}

	public static bool FoodGoalMet()
	{
		return GodControl.stolenObstacles >= GodControl.totalObstacles * GodControl.myScript.burglaryGoal;
	}

	/// <summary>Eats with Space from free tiles next to furniture until the food goal is met.</summary>
	public static void EatToGoal()
	{
		Eat(FoodGoalMet);
		Assert.True(FoodGoalMet());
	}

	/// <summary>Eats with Space until something is eaten.</summary>
	public static void EatOnce()
	{
		int before = GodControl.stolenObstacles;
		Eat(() => GodControl.stolenObstacles > before);
	}

	static void Eat(System.Func<bool> done)
	{
		var tried = new HashSet<Vector2>();
		string[,] map = GodControl.map;
		int w = map.GetLength(0), h = map.GetLength(1);
		for (int round = 0; round < 300 && !done(); round++)
		{
			Vector2 spot = new Vector2(-1, -1);
			for (int x = 0; x < w && spot.x < 0; x++)
				for (int y = 0; y < h && spot.x < 0; y++)
				{
					var t = new Vector2(x, y);
					if (map[x, y] != "air" || tried.Contains(t) || t == ElevatorTile()) continue;
					if ((x > 0 && Food(map[x - 1, y])) || (x < w - 1 && Food(map[x + 1, y])) || (y > 0 && Food(map[x, y - 1])) || (y < h - 1 && Food(map[x, y + 1])))
						spot = t;
				}
			Assert.True(spot.x >= 0, "no furniture left to eat");
			int before = GodControl.stolenObstacles;
			Place(spot);
			HostCommands.Frames(2);
			HostCommands.Press(HostCommands.ParseKeys("Space"));
			for (int i = 0; i < 8 && GodControl.stolenObstacles == before; i++) HostCommands.Frames(1);
			if (GodControl.stolenObstacles == before) tried.Add(spot);
		}
	}

	/// <summary>Takes a gadget box with Space from a free tile next to it.</summary>
	public static bool EatBox()
	{
		string[,] map = GodControl.map;
		int w = map.GetLength(0), h = map.GetLength(1);
		int count = PlayerControl.inventory.Count;
		for (int x = 0; x < w; x++)
			for (int y = 0; y < h; y++)
			{
				if (map[x, y] != "gadget") continue;
				foreach (var d in new[] { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) })
				{
					int ax = x + (int)d.x, ay = y + (int)d.y;
					if (ax < 0 || ay < 0 || ax >= w || ay >= h || map[ax, ay] != "air") continue;
					Place(new Vector2(ax, ay));
					HostCommands.Frames(2);
					HostCommands.Press(HostCommands.ParseKeys("Space"));
					for (int i = 0; i < 8 && PlayerControl.inventory.Count == count; i++) HostCommands.Frames(1);
					if (PlayerControl.inventory.Count > count) return true;
				}
			}
		return false;
	}

	/// <summary>The free tile nearest to a point, other than the one it is on.</summary>
	public static Vector2 FreeTileNear(Vector3 p)
	{
		string[,] map = GodControl.map;
		Vector2 best = new Vector2(-1, -1);
		float bestD = 999;
		for (int x = 0; x < map.GetLength(0); x++)
			for (int y = 0; y < map.GetLength(1); y++)
			{
				float d = new Vector2(x + 0.5f - p.x, y + 0.5f - p.z).magnitude;
				if (map[x, y] == "air" && d > 0.6f && d < bestD) { best = new Vector2(x, y); bestD = d; }
			}
		return best;
	}

	/// <summary>Steps onto the elevator and presses Space.</summary>
	public static void LeaveByElevator()
	{
		// heroSpawnPosition is the centre of the elevator's tile.
		Place(new Vector3(GodControl.heroSpawnPosition.x, 0, GodControl.heroSpawnPosition.y));
		HostCommands.Frames(5);
		HostCommands.Press(HostCommands.ParseKeys("Space"));
	}
}

public class FloorTests : SceneTest
{
	[Fact]
	public void ANewCampaignFloorIsPlayedFromTheElevatorToTheNextFloor()
	{
		// A new player's first run: the menu's Campaign button, the tutorial not yet read.
		SceneTest.FreshStatics();
		File.WriteAllText(Path.Combine(dataDir, "save data.txt"), "{\"shownStartupBird\":1}");
		Start("menu");
		Frames(60);
		Press("Return");
		FloorRun.Until(() => Application.loadedLevelName == "game");
		FloorRun.Until(() => GodControl.levelStatus == "elevator arrive");
		Frames(50);
		Assert.False(PlayerControl.spawned);
		Assert.Equal(3f, ElevatorControl.platformPosition);

		// Space spawns the hero on the raised platform, which comes down; then the level plays.
		Press("Space");
		Assert.True(PlayerControl.spawned);
		Assert.Equal("elevator arrive", GodControl.levelStatus);
		Frames(30);
		Assert.InRange(ElevatorControl.platformPosition, 0.5f, 2.5f);
		FloorRun.Until(() => GodControl.levelStatus == "playing");
		Assert.Equal(0f, ElevatorControl.platformPosition);

		// Walking: W/A/S/D roll the hero (two seconds of it close the first tip), and the
		// crouch the next tip asks for opens eating.
		Vector3 start = GodControl.staticHero.transform.position;
		float moved = 0;
		foreach (string key in new[] { "W", "S", "D", "A" })
		{
			Hold(key, 35);
			moved = Mathf.Max(moved, (GodControl.staticHero.transform.position - start).magnitude);
		}
		Assert.True(moved > 0.5f, "the hero did not move: " + moved);
		Assert.False(TutorialControl.canEat);
		Press("LeftShift");
		Assert.True(PlayerControl.crouching);
		Press("LeftShift");
		Frames(5);
		Assert.True(TutorialControl.canEat);

		// Eating furniture with Space raises food and score alike (below the goal), as the HUD
		// shows; past the goal the score counts double.
		Assert.Equal(0, GodControl.stolenObstacles);
		FloorRun.EatOnce();
		Assert.True(GodControl.stolenObstacles > 0);
		Assert.Equal((float)GodControl.stolenObstacles, LevelControl.cCampaign.score);
		string screen = HostCommands.Screen();
		Assert.Contains("FOOD " + GodControl.stolenObstacles + "/" + Mathf.Ceil(GodControl.totalObstacles * GodControl.myScript.burglaryGoal), screen);
		Assert.Contains("SCORE " + GodControl.stolenObstacles, screen);
		Assert.Contains("HEALTH 100/100", screen);
		FloorRun.EatToGoal();
		Assert.True(LevelControl.cCampaign.score > GodControl.stolenObstacles);

		// Away from the elevator Space only eats; on it, Space wins and the platform rises with
		// the hero.
		Assert.Equal("playing", GodControl.levelStatus);
		FloorRun.LeaveByElevator();
		Assert.Equal("victory", GodControl.levelStatus);
		float y = GodControl.staticHero.transform.position.y;
		Frames(60);
		Assert.True(ElevatorControl.platformPosition > 1.5f);
		Assert.True(GodControl.staticHero.transform.position.y > y + 1);

		// The next floor of the building loads.
		FloorRun.Until(() => GodControl.levelStatus == "elevator arrive" && LevelControl.cBuilding.currentFloor == 1, 600);
		Assert.Equal("game", Application.loadedLevelName);
		Assert.Equal(0, GodControl.stolenObstacles);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void ASequenceFloorIsWonOnlyAfterItsPadsAreSteppedOnInOrder()
	{
		// Building 3 of the campaign asks for a sequence.
		FloorRun.Campaign(dataDir, 2, 0);
		Assert.Equal("sequence", GodControl.objective);
		FloorRun.Spawn();
		var pads = new List<Transform>(GodControl.sequenceTargets);
		Assert.InRange(pads.Count, 3, 5);
		Assert.Equal("red", Pad(pads[pads.Count - 1]).mode);

		// With the food goal met but the pads not done, the elevator does not let the hero out.
		FloorRun.EatToGoal();
		FloorRun.LeaveByElevator();
		Assert.Equal("playing", GodControl.levelStatus);

		// A pad out of turn does nothing; the red one turns off and lights the next.
		FloorRun.Place(Tile(pads[0]));
		Frames(3);
		Assert.Equal(pads.Count, GodControl.sequenceTargets.Count);
		for (int i = pads.Count - 1; i >= 0; i--)
		{
			Assert.Contains("SEQUENCE " + (i + 1) + " LEFT", HostCommands.Screen());
			FloorRun.Place(Tile(pads[i]));
			Frames(3);
			Assert.Equal("off", Pad(pads[i]).mode);
			Assert.Equal(i, GodControl.sequenceTargets.Count);
			if (i > 0) Assert.Equal("red", Pad(pads[i - 1]).mode);
		}
		Assert.True(GodControl.objectiveComplete);
		Assert.Contains("SEQUENCE DONE", HostCommands.Screen());

		FloorRun.LeaveByElevator();
		Assert.Equal("victory", GodControl.levelStatus);
		Assert.Null(Engine.lastException);
	}

	static SequencePadControl Pad(Transform pad) { return pad.GetComponent<SequencePadControl>(); }

	static Vector2 Tile(Transform t) { return new Vector2(Mathf.Floor(t.position.x), Mathf.Floor(t.position.z)); }

	[Fact]
	public void POrEscapePausesAndResumes()
	{
		SceneTest.FreshStatics();
		Start("game");
		FloorRun.Spawn();
		Transform hero = GodControl.staticHero.transform;

		Press("P");
		Assert.True(GodControl.paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("PAUSED", HostCommands.Screen());
		Vector3 at = hero.position;
		Hold("D", 30);
		Assert.Equal(at, hero.position);

		Press("P");
		Assert.False(GodControl.paused);
		Assert.DoesNotContain("PAUSED", HostCommands.Screen());
		// Time speeds up again over a fraction of a second.
		Frames(1);
		Assert.InRange(Time.timeScale, 0.01f, 0.5f);
		Frames(60);
		Assert.Equal(1f, Time.timeScale);
		Hold("D", 30);
		Assert.True(hero.position.x > at.x + 0.3f);

		Press("Escape");
		Assert.True(GodControl.paused);
		Press("Escape");
		Assert.False(GodControl.paused);

		// No pause while a transition runs.
		TransitionControl.transitionAction = "menu";
		Press("P");
		Assert.False(GodControl.paused);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void TheCameraTurnsWithZCAndTheMouseAndTheHeroWalksTheWayItLooks()
	{
		SceneTest.FreshStatics();
		Start("game");
		FloorRun.Spawn();
		CameraControl cam = CameraControl.cameraScript;
		Transform hero = GodControl.staticHero.transform;
		Assert.Same(hero, cam.target);
		Assert.Equal(0f, cam.goalRot);

		// C turns right at 120 degrees a second; the camera eases round behind the hero, and W
		// then rolls the hero the way the camera looks (+x).
		Hold("C", 45);
		Assert.InRange(cam.goalRot, 88f, 92f);
		Frames(60);
		Assert.InRange(cam.transform.eulerAngles.y, 85f, 95f);
		Assert.True(cam.transform.position.x < hero.position.x - 4);
		Vector3 at = hero.position;
		Hold("W", 20);
		Assert.True(hero.position.x > at.x + 0.3f);
		Assert.InRange(hero.position.z, at.z - 0.1f, at.z + 0.1f);
		Hold("Z", 45);
		Assert.InRange(cam.goalRot, -2f, 2f);

		// The mouse turns it too, scaled by the sensitivity the options set.
		float rot = cam.goalRot;
		HostCommands.Execute("mouse 10 0", System.IO.TextWriter.Null);
		Frames(1);
		float plain = cam.goalRot - rot;
		Assert.True(plain > 0);
		ControllerControl.mouseSensitivity = 1;
		rot = cam.goalRot;
		HostCommands.Execute("mouse 10 0", System.IO.TextWriter.Null);
		Frames(1);
		Assert.Equal(2 * plain, cam.goalRot - rot, 3);

		// A shake dies away.
		CameraControl.shake = 10;
		Frames(20);
		Assert.InRange(CameraControl.shake, 0.01f, 5f);
		Frames(120);
		Assert.Equal(0f, CameraControl.shake);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void FadedBuildingPillarsAndEdgesKeepOneMaterialEach()
	{
		FloorRun.Campaign(dataDir, 1, 0);
		FloorRun.Spawn();
		Hold("C", 90);
		Frames(60);
		// The renderers the camera fades (a pillar among them) are faded in place, frame after frame.
		var faded = new Dictionary<Renderer, Material>();
		foreach (BuildingPillarControl p in Object.FindObjectsOfType(typeof(BuildingPillarControl)))
			if (p.renderer.sharedMaterial != p.solidMaterial) faded[p.renderer] = p.renderer.sharedMaterial;
		Assert.NotEmpty(faded);
		foreach (BuildingEdgeControl e in Object.FindObjectsOfType(typeof(BuildingEdgeControl)))
			foreach (Renderer r in e.renderers)
				if (r.sharedMaterial != e.solidMaterial) faded[r] = r.sharedMaterial;
		Frames(2);
		foreach (KeyValuePair<Renderer, Material> f in faded) Assert.Same(f.Value, f.Key.sharedMaterial);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void TheTutorialFloorsAreWonInTurnAndEndAtTheMenu()
	{
		FloorRun.Level(dataDir, false, () =>
		{
			LevelControl.gameType = "tutorial";
			LevelControl.myScript.MakeTutorialBuilding();
			LevelControl.myScript.MakeTutorialLevel();
		});
		var objectives = new List<string>();
		for (int floor = 0; floor < 4; floor++)
		{
			Assert.Equal(floor, LevelControl.cBuilding.currentFloor);
			Assert.Equal(12, GodControl.levelWidth);
			objectives.Add(GodControl.objective);
			FloorRun.Spawn();
			if (floor == 0)
			{
				// The first floor teaches: two seconds of rolling, then a crouch, before eating.
				Assert.False(TutorialControl.canEat);
				foreach (string key in new[] { "W", "S", "D", "A" }) Hold(key, 35);
				Press("LeftShift");
				Press("LeftShift");
				Frames(5);
				Assert.True(TutorialControl.canEat);
			}
			if (GodControl.objective == "tag")
			{
				// The gold box holds the tagger; tagging every enemy completes the objective.
				Assert.True(FloorRun.EatBox());
				Assert.Equal("tagger", PlayerControl.inventory[PlayerControl.selectedGadget].type);
				for (int i = 0; i < 10 && GodControl.untaggedEnemies.Count > 0; i++)
				{
					Transform enemy = GodControl.untaggedEnemies[0];
					FloorRun.Place(FloorRun.FreeTileNear(enemy.position));
					Frames(2);
					Press("Mouse0");
				}
				Frames(2);
				Assert.True(GodControl.objectiveComplete);
			}
			FloorRun.EatToGoal();
			FloorRun.LeaveByElevator();
			Assert.Equal("victory", GodControl.levelStatus);
			if (floor < 3)
				FloorRun.Until(() => GodControl.levelStatus == "elevator arrive" && LevelControl.cBuilding.currentFloor == floor + 1, 600);
		}
		// "key" floors are played without one.
		Assert.Equal(new[] { "none", "none", "tag", "none" }, objectives);
		FloorRun.Until(() => Application.loadedLevelName == "menu", 600);
		Assert.Null(Engine.lastException);
	}
}
