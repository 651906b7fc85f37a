using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The third-party stand-ins as the game's code uses them: Steam achievements from the
/// operations list.</summary>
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
}
