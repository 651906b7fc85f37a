using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The third-party stand-ins as the game's code uses them: Steam achievements from the
/// operations list, cInput bindings in tooltips and play, CombineChildren on the level's pieces.</summary>
public class StandInUseTests : SceneTest
{
	void WriteSave(string json) { File.WriteAllText(Path.Combine(dataDir, "save data.txt"), json); }

	[Fact]
	public void OperationsListSendsTheEarnedAchievementsToSteam()
	{
		WriteSave("{\"shownStartupBird\":1,\"operation_unlocked_CLASSIC: Hard\":1,\"operation_unlocked_CLASSIC: Boss Run\":1,\"operation_cheated_CLASSIC: Boss Run\":1}");
		Assert.DoesNotContain("OPERATION_1", Steamworks.SteamInterface.Stats.Achievements);
		Start("menu");
		Frames(150);
		Press("S");
		Assert.Contains("> Operations", HostCommands.Screen());
		Press("Return");
		Frames(120);
		Assert.Contains("2. CLASSIC: Hard", HostCommands.Screen());
		Assert.Contains("OPERATION_1", Steamworks.SteamInterface.Stats.Achievements);
		Assert.DoesNotContain("OPERATION_2", Steamworks.SteamInterface.Stats.Achievements);   // cheated
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void KeyBoundInTheOptionsIsNamedInTooltipsAndPlays()
	{
		WriteSave("{\"shownStartupBird\":1}");
		Start("menu");
		Frames(150);
		Press("S");
		Press("Return");                        // Options
		Frames(120);
		for (int i = 0; i < 12; i++) Press("W"); // up from the top wraps round to the key rows
		Assert.Contains("> Steal: Space", HostCommands.Screen());
		Press("Return");
		Press("G");
		Assert.Contains("> Steal: G", HostCommands.Screen());

		Start("game");                          // the gate floor: the pad, then back to the elevator
		Frames(60);
		Press("Space");
		Frames(30);
		Assert.False(PlayerControl.spawned);
		Press("G");
		Frames(120);
		Assert.True(PlayerControl.spawned);
		Hold("D", 200); Frames(60); Hold("A", 200); Frames(60);
		Assert.Contains("G to win.", HostCommands.Screen());
		Press("G");
		Frames(300);
		Assert.Equal(2, GodControl.endingLevel);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void LevelPiecesAreMergedIntoOneMeshEach()
	{
		Start("game");
		Frames(2);
		var merged = Object.FindObjectsOfType(typeof(CombineChildren)).Cast<CombineChildren>()
			.Where(c => c.GetComponent<MeshFilter>() != null).ToList();
		Assert.True(merged.Count > 5);
		foreach (CombineChildren c in merged)
		{
			MeshFilter[] parts = c.GetComponentsInChildren<MeshFilter>().Where(f => f.gameObject != c.gameObject).ToArray();
			Assert.Equal("Combined mesh", c.GetComponent<MeshFilter>().sharedMesh.name);
			Assert.InRange(c.GetComponent<MeshFilter>().sharedMesh.vertexCount, parts.Sum(f => f.sharedMesh.vertexCount), int.MaxValue);
			Assert.All(parts, f => Assert.False(f.GetComponent<Renderer>().enabled));
		}
		Assert.Null(Engine.lastException);
	}
}
