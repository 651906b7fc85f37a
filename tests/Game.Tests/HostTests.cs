using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The host's typed commands drive a scene as the README tells a new user.</summary>
public class HostTests : SceneTest
{
	static string Run(params string[] lines)
	{
		var output = new StringWriter();
		HostCommands.Run(new StringReader(string.Join("\n", lines)), output);
		return output.ToString();
	}

	[Fact]
	public void FirstRunShowsTheLittleBirdThenTheMenuButtons()
	{
		Start("menu");
		string bird = Run("frames 120", "screen");
		Assert.Contains("--- screen: little bird", bird);
		Assert.Contains("(a little bird: press any key)", bird);
		string menu = Run("press Space", "frames 200", "screen");
		Assert.Contains("--- screen: menu", menu);
		Assert.Contains("> Campaign", menu);
		Assert.Contains("  Options", menu);
		// The first scene made the objects that last, and the loads made no second copy.
		foreach (System.Type t in new[] { typeof(JSONPlayerPrefs), typeof(MusicControl), typeof(VoiceoverControl), typeof(KongAPIControl), typeof(SteamAPIControl) })
			Assert.Single(Object.FindObjectsOfType(t));
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void GameAloneShowsTheGateFloorAndTheWaitingHero()
	{
		Start("game");
		string[] map = Run("frames 60", "map").Split('\n');
		Assert.Equal("...@....|....s...", map[8]);          // the elevator row: hero, gate, pad
		Assert.Equal(17, map.TakeWhile(l => l.Length == 17).Count());
		string status = Run("status");
		Assert.Contains("level: elevator arrive (campaign, 17x17, ending level 1, objective sequence)", status);
		Assert.Contains("hero: tile (3, 8) waiting at the elevator", status);
		Assert.Contains("spawned", Run("press Space", "frames 120", "status"));
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void BadScenesAndCommandsAreRefusedAndQuitEndsTheRun()
	{
		Assert.Equal(2, Program.Main(new[] { "nowhere" }));
		Start("congrats");
		string output = Run("jump", "hold Nokey 3", "frames x", "press", "quit", "frames 30");
		Assert.Contains("? unknown command: jump", output);
		Assert.Contains("? unknown key \"Nokey\"", output);
		Assert.Equal(4, output.Split('\n').Count(l => l.StartsWith("?")));
		Assert.Equal(0, Time.frameCount);                  // nothing ran, and nothing after quit
		Assert.Null(Engine.lastException);
	}
}
