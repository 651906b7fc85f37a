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
		FreshStatics();
	}

	/// <summary>
	/// The game's statics as a new process has them (earlier tests leave theirs behind). No level
	/// yet: "game" started on its own builds its default floor; the menu opens on its main list.
	/// </summary>
	public static void FreshStatics()
	{
		JSONPlayerPrefs.saveData = null;
		MusicControl.hasSpawned = false;
		MusicControl.extraIntensity = 0;
		LevelControl.cLevel = null;
		LevelControl.cBuilding = null;
		LevelControl.cCampaign = null;
		LevelControl.gameType = null;
		LevelControl.infiniteCampaign = false;
		ChallengeControl.selectedChallenge = null;
		ChallengeControl.selectedOperation = null;
		PlayerControl.inventory = null;
		PlayerControl.loading = false;
		PlayerControl.cheatMode = false;
		GodControl.storyLevel = false;
		GodControl.paused = false;
		blindMenuControl.menuState = "main";
		blindMenuControl.customTitleValue = null;
		blindMenuControl.pickerOpen = false;
		blindMenuControl.widthValue = 16;
		blindMenuControl.heightValue = 16;
		blindMenuControl.objectiveValue = 1;
		blindMenuControl.burglaryValue = 0.75f;
		blindMenuControl.difficultyValue = 0;
		MenuControllerControl.konamiCodeIndex = 0;
		TransitionControl.konamiAlpha = 0;
		TransitionControl.buildingCaption = -1;
		StoryWindowControl.cEntry = null;
		ControllerControl.mouseSensitivity = 0;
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
