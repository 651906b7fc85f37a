using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a new run of the program: an empty world, a fresh data folder (where the
/// save file lives) and the statics a new process would have. Scenes are built with the host's
/// builders and driven with its commands.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected readonly string dataDir;

	protected SceneTest()
	{
		Engine.Reset();
		dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataDir);
		Application.dataPath = dataDir;
		MusicControl.hasSpawned = false;
		MusicControl.extraIntensity = 0;
		JSONPlayerPrefs.saveData = null;
		// No level yet: "game" started on its own builds its default floor; the menu opens on its main list.
		LevelControl.cLevel = null; LevelControl.cBuilding = null; LevelControl.cCampaign = null; LevelControl.gameType = null;
		blindMenuControl.menuState = "main";
	}

	protected void Start(string scene)
	{
		Scenes.Start(scene, dataDir);
	}

	protected static void Frames(int n)
	{
		HostCommands.Frames(n);
	}

	protected static void Press(string keys)
	{
		HostCommands.Press(HostCommands.ParseKeys(keys));
	}

	protected static void Hold(string keys, int frames)
	{
		HostCommands.Hold(HostCommands.ParseKeys(keys), frames);
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(dataDir, true); } catch (IOException) { }
	}
}
