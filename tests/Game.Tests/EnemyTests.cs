using UnityEngine;
using Xunit;

/// <summary>
/// The enemies' rules against the hero: GuardControl (spotting, chasing, shooting), LaserControl
/// (beams that burn, the high one passing over a crouching hero) and ThiefControl (a catch).
/// </summary>
public class EnemyTests : LevelTest
{
	[Fact]
	public void AGuardSpotsChasesAndShootsTheHero()
	{
		StartCustom("s", "");
		GuardControl guard = Enemy<GuardControl>("Guard");
		// Hidden (the invisible gadget) while it takes its place in front of the guard, in the open.
		Give("invisible");
		Press("Mouse0");
		Frames(50);
		bool placed = false;
		for (int i = 0; i < 300 && !placed; i++)
		{
			placed = InFrontOf(guard, 5, true);
			if (!placed) Frames(3);
		}
		Assert.True(placed);
		Frames(2);
		Press("Mouse0");
		Assert.Equal(0, PlayerControl.invisibility);
		for (int i = 0; i < 60 && guard.spottedCounter <= guard.spottedThreshold; i++)
		{
			InFrontOf(guard, 5, true);
			Frames(2);
		}
		Assert.True(guard.hasSpottedPlayer);
		Assert.True(guard.overdriveTimer > 0);
		// It heads for the hero and shoots: health falls.
		float health = PlayerControl.health;
		bool chasing = false;
		for (int i = 0; i < 240 && PlayerControl.health == health; i++)
		{
			Frames(1);
			chasing |= guard.cPath.Count > 0 && (guard.cPath[guard.cPath.Count - 1] - Tile(HeroT.position)).magnitude < 1.5f;
		}
		Assert.True(PlayerControl.health < health);
		Assert.True(chasing);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void ALaserBurnsAStandingHeroButItsHighBeamMissesACrouchingOne()
	{
		// Before "hard laser" is unlocked every laser is easy: one beam, low (0.5) or high (1.5).
		StartCustom("llllll", "", currentLevel: 5);
		LaserControl high = null, low = null;
		foreach (Transform e in GodControl.enemies)
		{
			if (e == null || e.tag != "Laser") continue;
			Transform beam = e.Find("Laser Beam(Clone)");
			Assert.True(e.GetComponent<LaserControl>().easyMode);
			if (Beside(e.GetComponent<LaserControl>()).x < 0) continue;
			if (beam.position.y > 1) high = e.GetComponent<LaserControl>(); else low = e.GetComponent<LaserControl>();
		}
		Assert.NotNull(high);
		Assert.NotNull(low);
		foreach (Transform e in GodControl.enemies)
			if (e != null && e != high.transform && e != low.transform) Object.Destroy(e.gameObject);
		// Stunned (half a second here), either beam shrinks to nothing.
		low.stunTimer = high.stunTimer = 0.5f;
		Frames(2);
		Assert.Equal(0f, low.transform.Find("Laser Beam(Clone)").localScale.x);
		Assert.Equal(0f, high.transform.Find("Laser Beam(Clone)").localScale.x);
		Frames(40);

		// Crouched: the low beam burns...
		Press("LeftShift");
		Frames(30);
		Assert.True(PlayerControl.crouching);
		float health = PlayerControl.health;
		Assert.True(BurnBeside(low, 300) < health);
		// ...the high one passes over for a whole turn of its beam.
		Object.Destroy(low.gameObject);
		health = PlayerControl.health;
		Assert.Equal(health, BurnBeside(high, 300));
		// Standing, the high beam burns.
		Press("LeftShift");
		Frames(30);
		Assert.False(PlayerControl.crouching);
		Assert.True(BurnBeside(high, 300) < health);
		Assert.Null(Engine.lastException);
	}

	// A spot a unit and a half off the laser with nothing between (-1, -1 if none).
	static Vector2 Beside(LaserControl laser)
	{
		Vector2 l = Tile(laser.transform.position);
		foreach (Vector2 d in Sides)
			if (Air((int)(l.x + d.x), (int)(l.y + d.y)) && Air((int)(l.x + 2 * d.x), (int)(l.y + 2 * d.y)))
			{
				Vector3 from = laser.transform.position + Vector3.up * 0.5f, to = new Vector3(l.x + d.x * 1.5f + 0.5f, 0.5f, l.y + d.y * 1.5f + 0.5f);
				bool clear = true;
				foreach (RaycastHit h in Physics.SphereCastAll(from, 0, to - from, (to - from).magnitude))
					if (h.transform != laser.transform && h.transform != HeroT) clear = false;
				if (clear) return l + d * 1.5f;
			}
		return new Vector2(-1, -1);
	}

	// The hero held beside the laser (where the beam sweeps) until it is hit.
	static float BurnBeside(LaserControl laser, int frames)
	{
		Vector2 spot = Beside(laser);
		float h = PlayerControl.health;
		for (int i = 0; i < frames && PlayerControl.health == h; i++)
		{
			HeroT.position = new Vector3(spot.x + 0.5f, HeroT.position.y, spot.y + 0.5f);
			HeroT.GetComponent<Rigidbody>().velocity = Vector3.zero;
			Frames(1);
		}
		return PlayerControl.health;
	}

	[Fact]
	public void AThiefCatchesTheHeroAndTakesHalfItsHealth()
	{
		StartCustom("b", "");
		ThiefControl thief = Enemy<ThiefControl>("Thief");
		Vector2 near = OpenTile(0, t => { float d = (t - Tile(thief.transform.position)).magnitude; return d >= 2 && d < 3; });
		PutHero(near);
		for (int i = 0; i < 300 && thief != null; i++) Frames(1);
		Assert.True(thief == null);
		Assert.Equal(0.5f, PlayerControl.health, 3);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void ASuperThiefShovesFurnitureAwayWithALine()
	{
		StartCustom("b", "");
		ThiefControl thief = Enemy<ThiefControl>("Thief");
		// Beside a piece of furniture, away from the hero.
		Vector2 spot = OpenTile(0, t => t.x + 1 < GodControl.levelWidth && GodControl.tileObjects[(int)t.x + 1, (int)t.y, 0] != null && GodControl.map[(int)t.x + 1, (int)t.y].EndsWith(" wall"));
		PutHero(OpenTile(0, t => (t - spot).magnitude > 8));
		thief.superMode = true;
		for (int i = 0; i < 1800 && Named("Line Connector(Clone)") == 0; i++)
		{
			thief.transform.position = new Vector3(spot.x + 0.5f, thief.transform.position.y, spot.y + 0.5f);
			Frames(1);
		}
		Assert.True(Named("Line Connector(Clone)") > 0);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void AShovedStackedPieceLandsAsALowWallAndLeavesOneBehind()
	{
		StartCustom("b", "");
		ThiefControl thief = Enemy<ThiefControl>("Thief");
		// Beside a stacked piece, with nothing else around that could be shoved.
		Vector2 from = new Vector2(-1, -1);
		Vector2 spot = OpenTile(0, t =>
		{
			int stacked = 0, other = 0;
			foreach (Vector2 d in Sides)
			{
				Vector2 n = t + d;
				if (n.x < 0 || n.y < 0 || n.x >= GodControl.levelWidth || n.y >= GodControl.levelHeight) continue;
				if (GodControl.tileObjects[(int)n.x, (int)n.y, 1] != null) { stacked++; from = n; }
				else if (GodControl.tileObjects[(int)n.x, (int)n.y, 0] != null) other++;
			}
			return stacked == 1 && other == 0;
		});
		GameObject piece = GodControl.tileObjects[(int)from.x, (int)from.y, 1];
		Assert.Equal("double wall", MapAt(from));
		PutHero(OpenTile(0, t => (t - spot).magnitude > 8));
		thief.superMode = true;
		for (int i = 0; i < 1800 && Tile(piece.transform.position) == from; i++)
		{
			thief.transform.position = new Vector3(spot.x + 0.5f, thief.transform.position.y, spot.y + 0.5f);
			Frames(1);
		}
		Vector2 to = Tile(piece.transform.position);
		Assert.NotEqual(from, to);
		Assert.Equal("low wall", MapAt(from));
		Assert.Equal("low wall", MapAt(to));
		Assert.Null(Engine.lastException);
	}
}
