using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The campaign's last building (building 6): the boss floor and the final floor, made
/// as the campaign makes them (GodControl.endingLevel 2 and 3).</summary>
public class LastBuildingTests : SceneTest
{
	static Vector3 Boss() { return GodControl.cBoss.transform.position; }

	static float DistanceToMouth()
	{
		Vector3 h = GodControl.staticHero.transform.position, m = BossControl.vacuumTarget;
		return new Vector2(h.x - m.x, h.z - m.z).magnitude;
	}

	static bool Holds(string type)
	{
		return PlayerControl.inventory.Exists(g => g.type == type);
	}

	/// <summary>The free tile farthest from the boss, where the hero waits.</summary>
	static Vector2 FarFromBoss()
	{
		Vector3 b = Boss();
		Vector2 best = Vector2.zero;
		float far = -1;
		for (int x = 0; x < GodControl.levelWidth; x++)
			for (int y = 0; y < GodControl.levelHeight; y++)
			{
				float d = new Vector2(x + 0.5f - b.x, y + 0.5f - b.z).magnitude;
				if (GodControl.map[x, y] == "air" && d > far) { far = d; best = new Vector2(x, y); }
			}
		return best;
	}

	static bool BoxOnTheFloor()
	{
		foreach (string tile in GodControl.map) if (tile == "gadget") return true;
		return false;
	}

	/// <summary>Waits (the hero out of reach) until the boss has dropped a box, then takes it.</summary>
	static void TakeTheBossBox(string type)
	{
		FloorRun.Place(FarFromBoss());
		FloorRun.Until(BoxOnTheFloor, 300);
		Assert.True(FloorRun.EatBox());
		Assert.True(Holds(type));
		FloorRun.Place(FarFromBoss());
	}

	void BossFloor()
	{
		FloorRun.Campaign(dataDir, 6, 1);
		Assert.Equal(2, GodControl.endingLevel);
		Assert.NotNull(GodControl.cBoss);
		Assert.Equal(0, BossControl.currentStage);
		// The boss holds the camera for its intro, and the hero cannot move until it is nearly over.
		Assert.True(CameraControl.bossIntroTimer < 1);
	}

	[Fact]
	public void TheGateFloorFlashesAtAGadgetAndIsWonAtItsPad()
	{
		// The game scene on its own makes the gate floor of building 6, as the campaign does.
		SceneTest.FreshStatics();
		Start("game");
		Frames(1);
		Assert.Equal(1, GodControl.endingLevel);
		Assert.Equal("sequence", GodControl.objective);
		Assert.Equal(new Vector2(3, 8), FloorRun.ElevatorTile());
		FloorRun.Spawn();
		GodControl.heroScript.pickupGadget("sprint");
		Light flash = ((EndingGateControl)Object.FindObjectOfType(typeof(EndingGateControl))).flashLight;
		Assert.Equal(0f, flash.intensity);

		// A gadget here only makes the gate flash; it is not spent.
		Press("Mouse0");
		Assert.True(flash.intensity > 1);
		Assert.Equal(0, PlayerControl.sprint);
		Assert.Equal(100f, PlayerControl.inventory[0].charge);
		Frames(60);
		Assert.Equal(0f, flash.intensity);

		// Through the gate to the pad, and back: the floor is won.
		for (int i = 0; i < 40 && !GodControl.objectiveComplete; i++) Hold("D", 10);
		Assert.True(GodControl.objectiveComplete);
		Assert.Equal(new Vector2(13, 8), FloorRun.HeroTile());
		FloorRun.LeaveByElevator();
		Assert.Equal("victory", GodControl.levelStatus);
		FloorRun.Until(() => GodControl.endingLevel == 2 && GodControl.levelStatus == "elevator arrive", 600);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void TheBossGoesFromStageZeroToFiveAndTheElevatorThenLetsTheHeroOut()
	{
		BossFloor();
		FloorRun.Spawn();
		Assert.Contains("BOSS STAGE 0", HostCommands.Screen());

		// Stage 0: the boss drops a stun, which cannot be thrown away now.
		TakeTheBossBox("stun");
		Hold("F", 80);
		Assert.True(Holds("stun"));
		// The elevator does not let the hero out before the boss is beaten.
		FloorRun.LeaveByElevator();
		Assert.Equal("playing", GodControl.levelStatus);
		// Caught by the vacuum with a stun: the boss eats the stun instead, lets the hero go and is
		// stunned; then stage 1.
		FloorRun.Place(BossControl.vacuumTarget);
		Frames(2);
		Assert.True(PlayerControl.vacuumDeath);
		Assert.True(BossControl.eatingStun);
		Assert.False(Holds("stun"));
		FloorRun.Until(() => !PlayerControl.vacuumDeath, 200);
		FloorRun.Place(FarFromBoss());
		Assert.Equal(0, BossControl.currentStage);
		FloorRun.Until(() => BossControl.currentStage == 1, 300);
		Assert.Equal("playing", GodControl.levelStatus);
		Assert.False(PlayerControl.dead);

		// Stage 1: it drops blocks. Hunting the hero straight on, the boss runs into a placed
		// block, which it cannot break: stunned, then stage 2.
		TakeTheBossBox("blocks");
		Assert.True(Lure(), "no straight way for the boss into a block");
		FloorRun.Until(() => BossControl.currentStage == 2, 400);
		Assert.False(PlayerControl.dead);

		// Stage 2: blocks may go now, for a stun; a thief the boss lets out, caught by a stun trap
		// next to the boss, gives stage 3.
		FloorRun.Place(FarFromBoss());
		Hold("F", 80);
		Assert.False(Holds("blocks"));
		TakeTheBossBox("stun");
		Assert.True(TrapAThief(), "no thief came out");
		Frames(2);
		Assert.Equal(3, BossControl.currentStage);

		// Stage 3: the boss stands open and still; a stun dropped inside it gives stage 4.
		Frames(2);
		Assert.All(GodControl.cBoss.GetComponentsInChildren<Collider>(), c => Assert.False(c.enabled));
		FloorRun.Until(() => PlayerControl.inventory.Find(g => g.type == "stun").charge >= 100, 600);
		Vector3 boss = Boss();
		FloorRun.Place(boss);
		Frames(2);
		Assert.True(BossControl.playerInsideOven);
		Press("Mouse0");
		Assert.Equal(4, BossControl.currentStage);

		// Stage 4: it breaks down, then stage 5; the elevator now lets the hero out, to the final floor.
		Frames(2);
		Assert.Equal(4, BossControl.currentStage);
		FloorRun.Until(() => BossControl.currentStage == 5, 300);
		Assert.Equal(boss, Boss());
		Frames(2);
		Assert.Contains("BOSS STAGE 5", HostCommands.Screen());
		FloorRun.LeaveByElevator();
		Assert.Equal("victory", GodControl.levelStatus);
		FloorRun.Until(() => GodControl.endingLevel == 3 && GodControl.levelStatus == "elevator arrive", 600);
		Assert.Null(Engine.lastException);
	}

	/// <summary>Leads the boss straight on at a placed block: the hero keeps three units ahead of
	/// it on its centre line (out of its vacuum's reach), drops a block on the way and backs off
	/// past the block while the boss comes on. False if no straight way was found.</summary>
	bool Lure()
	{
		Vector3 c = Boss();
		foreach (var d in new[] { Vector3.right, -Vector3.right, Vector3.forward, -Vector3.forward })
		{
			// Its way and the hero's: two tiles wide, free and inside the level.
			Vector3 side = new Vector3(d.z, 0, d.x) * 0.5f;
			bool free = true;
			for (float k = 1.5f; k < 6 && free; k++)
				foreach (Vector3 p in new[] { c + d * k + side, c + d * k - side })
				{
					int x = Mathf.FloorToInt(p.x), z = Mathf.FloorToInt(p.z);
					free &= x >= 0 && z >= 0 && x < GodControl.levelWidth && z < GodControl.levelHeight && GodControl.map[x, z] == "air";
				}
			if (!free) continue;
			FloorRun.Place(c + d * 3);
			Frames(1);
			Press("Mouse0");
			Assert.Equal(new Vector2(Mathf.Floor(c.x + d.x * 3), Mathf.Floor(c.z + d.z * 3)), GodControl.lastBlock);
			for (int i = 0; i < 400 && BossControl.currentStage == 1; i++)
			{
				FloorRun.Place(Boss() + d * 3);
				Assert.True(DistanceToMouth() > 1.5f);
				Frames(1);
			}
			return true;
		}
		return false;
	}

	/// <summary>Waits for a thief the boss lets out and drops a stun trap just beyond it (not in
	/// the thief's reach, nor the boss's vacuum's).</summary>
	bool TrapAThief()
	{
		FloorRun.Until(() => PlayerControl.inventory.Find(g => g.type == "stun").charge >= 100, 600);
		for (int i = 0; i < 900; i++)
		{
			foreach (Transform e in GodControl.enemies)
			{
				if (e == null || e.tag != "Thief") continue;
				Vector3 b = Boss();
				Vector3 outward = new Vector3(e.position.x - b.x, 0, e.position.z - b.z).normalized;
				FloorRun.Place(e.position + outward * 0.85f);
				if (DistanceToMouth() < 1.6f) { FloorRun.Place(FarFromBoss()); continue; }
				Press("Mouse0");
				return true;
			}
			if (i % 30 == 0) FloorRun.Place(FarFromBoss());
			Frames(1);
		}
		return false;
	}

	[Fact]
	public void CaughtByTheVacuumWithoutAStunTheHeroIsLostAndTheRunEndsInStats()
	{
		BossFloor();
		FloorRun.Spawn();
		Assert.False(Holds("stun"));
		FloorRun.Place(BossControl.vacuumTarget);
		Frames(2);
		Assert.True(PlayerControl.vacuumDeath);
		Assert.False(BossControl.eatingStun);
		// The hero cannot get away or use a gadget while it is pulled in; it dies in the boss.
		Hold("S", 30);
		Assert.True(DistanceToMouth() < 1.5f);
		FloorRun.Until(() => PlayerControl.dead, 400);
		Assert.Equal("defeat", GodControl.levelStatus);
		Assert.True(PlayerControl.health < 0);
		// Health falls far below nothing in there; the HUD shows none left.
		Assert.Contains("HEALTH 0/" + Mathf.Round(GodControl.heroScript.maxHealth * 100), HostCommands.Screen());
		FloorRun.Until(() => Application.loadedLevelName == "stats", 600);
		Assert.False(LevelControl.cCampaign.victory);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void TheFinalFloorEndsInTheEndingOnceTheGuardHasWatchedTheHeroTenSeconds()
	{
		FloorRun.Campaign(dataDir, 6, 2);
		Assert.Equal(3, GodControl.endingLevel);
		List<Transform> guards = GodControl.enemies.FindAll(e => e.tag == "Guard");
		Assert.Single(guards);
		Assert.Equal(new Vector2(8, 8), new Vector2(Mathf.Floor(guards[0].position.x), Mathf.Floor(guards[0].position.z)));
		FloorRun.Spawn();
		float health = PlayerControl.health;

		// No pause here, and the elevator is no way out.
		Press("P");
		Assert.False(GodControl.paused);
		FloorRun.LeaveByElevator();
		Assert.Equal("playing", GodControl.levelStatus);

		// In the guard's sight: after ten seconds the campaign is won; the guard never shoots.
		FloorRun.Place(new Vector2(5, 8));
		Frames(60 * 9);
		Assert.False(LevelControl.cCampaign.victory);
		Assert.Equal("game", Application.loadedLevelName);
		FloorRun.Until(() => LevelControl.cCampaign.victory, 180);
		Assert.Equal("ending", TransitionControl.transitionAction);
		Assert.Equal(health, PlayerControl.health);
		FloorRun.Until(() => Application.loadedLevelName == "ending", 600);
		Assert.Null(Engine.lastException);
	}
}
