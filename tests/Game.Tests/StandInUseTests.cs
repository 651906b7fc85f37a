/*
 * Writes a save with two unlocked operations, one of them marked cheated. It then opens the
 * Operations menu and captures what is printed, so it can check that only the achievement for the
 * operation that was not cheated is sent to Steam.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The third-party stand-ins as the game's code uses them: Steam achievements from the
/// operations list.</summary>
public class StandInUseTests : SceneTest
{
	/// <summary>
	/// The menu reads this file from dataDir when it starts.
	/// </summary>
	void WriteSave(string json) { File.WriteAllText(Path.Combine(dataDir, "save data.txt"), json); }

	[Fact]
	public void OperationsListSendsTheEarnedAchievementsToSteam()
	{
		WriteSave("{\"shownStartupBird\":1,\"operation_unlocked_CLASSIC: Hard\":1,\"operation_unlocked_CLASSIC: Boss Run\":1,\"operation_cheated_CLASSIC: Boss Run\":1}");
		Start("menu");
		Frames(150);
		Press("S");
		Assert.Contains("> Operations", HostCommands.Screen());
		// Captured collects the console output printed while the menu opens.
		string printed = MediaTests.Captured(() => { Press("Return"); Frames(120); });
		Assert.Contains("2. CLASSIC: Hard", HostCommands.Screen());
		Assert.Contains("Steam: achievements stored: OPERATION_1", printed);
		Assert.DoesNotContain("OPERATION_2", printed);   // cheated
		Assert.Null(Engine.lastException);
	}
}
