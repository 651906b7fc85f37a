using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// What the menu tests share: a profile written before the run, a new run of the program with the
/// same data folder, the statics a new process starts with, and the steps of a level the game's
/// own victory check then ends (hero spawned at the elevator, the food goal met, Steal pressed).
/// </summary>
public static class MenuRun
{
	/// <summary>Writes the save file the run starts with.</summary>
	public static void Profile(string dataDir, string json)
	{
		File.WriteAllText(Path.Combine(dataDir, "save data.txt"), json);
	}

	/// <summary>Ends the run and starts the program again on the same data folder.</summary>
	public static void Again(string dataDir, string scene)
	{
		Engine.Reset();
		SceneTest.FreshStatics();
		Scenes.Start(scene, dataDir);
	}

	public static List<string> Texts()
	{
		return blindGUI.VisibleTextElements().ConvertAll(e => e.ShownText());
	}

	/// <summary>The text of the selected menu button (its label), or null.</summary>
	public static string Selected()
	{
		blindGUITexturedContainer selected = MenuControllerControl.GetSelected();
		if (selected == null) return null;
		// A button's label is its text child; a list row's button sits under the row's text.
		blindGUIText label = (blindGUIText)selected.GetComponentInChildren(typeof(blindGUIText));
		if (label == null) label = selected.ParentElement() as blindGUIText;
		return label != null ? label.m_text : selected.name;
	}

	/// <summary>Runs frames until the scene is loaded (at most n).</summary>
	public static void UntilScene(string scene, int n = 900)
	{
		for (int i = 0; i < n && Application.loadedLevelName != scene && !Engine.quit; i++) HostCommands.Frames(1);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	/// <summary>Waits for the elevator, spawns the hero (Space) and waits until the level plays.</summary>
	public static void Spawn()
	{
		for (int i = 0; i < 600 && GodControl.levelStatus != "elevator arrive"; i++) HostCommands.Frames(1);
		for (int i = 0; i < 20 && !PlayerControl.spawned; i++)
		{
			HostCommands.Frames(60);
			HostCommands.Press(HostCommands.ParseKeys("Space"));
		}
		Assert.True(PlayerControl.spawned);
		for (int i = 0; i < 600 && GodControl.levelStatus != "playing"; i++) HostCommands.Frames(1);
		Assert.Equal("playing", GodControl.levelStatus);
	}

	/// <summary>The hero stands on the elevator with the food goal met; Steal there wins the level.</summary>
	public static void Win()
	{
		Spawn();
		GodControl.stolenObstacles = GodControl.totalObstacles;
		HostCommands.Frames(2);
		HostCommands.Press(HostCommands.ParseKeys("Space"));
		Assert.Equal("victory", GodControl.levelStatus);
	}
}

public class MenuTests : SceneTest
{
	const string Bird = "\"shownStartupBird\":1";

	void Begin(string json, string scene = "menu")
	{
		SceneTest.FreshStatics();
		MenuRun.Profile(dataDir, json);
		Start(scene);
	}

	[Fact]
	public void MainMenuShowsCampaignAndTheButtonsItsUnlocksAllow()
	{
		Begin("{" + Bird + ",\"Current Level\":4,\"Stories Found\":1,\"operation_unlocked_CLASSIC: Normal\":1}");
		Frames(320);

		Assert.Equal(new[] { "Not the Robots", "Campaign", "Operations", "Challenges", "Custom Level", "Story", "Options", "Credits", "Quit" }, MenuRun.Texts());
		Assert.Equal("Campaign", MenuRun.Selected());
		Press("S");
		Assert.Equal("Operations", MenuRun.Selected());
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void ChallengePopupPlaysTheChallengeAndAWinRecordsTheBestTime()
	{
		Begin("{" + Bird + ",\"Current Level\":2}");
		Frames(10);
		Press("S");
		Assert.Equal("Challenges", MenuRun.Selected());
		Press("Return");
		Frames(300);
		Assert.Equal(new[] { "Challenges", "1. Catherine", "2. ???", "3. ???" }, MenuRun.Texts().GetRange(0, 4));
		Assert.Equal(new[] { "20. ???", "Back" }, MenuRun.Texts().GetRange(20, 2));

		Press("Return");
		Frames(30);
		Assert.Contains("Catherine\nNot completed", MenuRun.Texts());
		Assert.Equal("Play", MenuRun.Selected());
		Press("Return");
		MenuRun.UntilScene("game");
		Assert.Equal("challenge", LevelControl.gameType);
		Assert.Equal("Catherine", ChallengeControl.selectedChallenge.title);

		MenuRun.Win();
		float time = JSONPlayerPrefs.GetFloat("challenge_Catherine");
		Assert.True(JSONPlayerPrefs.HasKey("challenge_Catherine"));
		Assert.True(time > 0);

		// Back to the list: the next challenge is open and the popup shows the time.
		MenuRun.UntilScene("menu");
		Frames(300);
		Assert.Contains("2. Zeta", MenuRun.Texts());
		Assert.Contains("3. ???", MenuRun.Texts());
		Assert.Equal("1. Catherine", MenuRun.Selected());
		Press("Return");
		Frames(30);
		Assert.Contains("Catherine\nBest time: " + (Mathf.Round(time * 100) / 100f) + " s", MenuRun.Texts());
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void TwentyChallengesDoneAddTheBonusRowThatOpensTheTrophyRoom()
	{
		string times = string.Join("", ChallengeControl.allChallenges.Select(c => ",\"challenge_" + c.title + "\":30"));
		Begin("{" + Bird + ",\"Current Level\":2" + times + "}");
		Frames(10);
		Press("S");
		Press("Return");
		Frames(300);
		Press("W");
		Press("W");
		Assert.StartsWith("21. ", MenuRun.Selected());
		Press("Return");
		MenuRun.UntilScene("yfyiar");
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void HoldingCrouchAsAWonChallengeFadesOutReplaysIt()
	{
		Begin("{" + Bird + ",\"Current Level\":2}");
		Frames(10);
		Press("S");
		Press("Return");
		Frames(60);
		Press("Return");
		Frames(10);
		Press("Return");
		MenuRun.UntilScene("game");
		GameObject firstLevel = GodControl.staticHero;

		MenuRun.Win();
		Hold("LeftShift", 500);

		Assert.Equal("game", Application.loadedLevelName);
		Assert.True(firstLevel == null);
		Assert.Equal("challenge", LevelControl.gameType);
		Assert.Equal("Catherine", ChallengeControl.selectedChallenge.title);
		Assert.Equal("elevator arrive", GodControl.levelStatus);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void OperationsPlayOneLevelAfterAnotherAndStoreTheScore()
	{
		Begin("{" + Bird + ",\"operation_unlocked_CLASSIC: Normal\":1}");
		Frames(10);
		Press("S");
		Assert.Equal("Operations", MenuRun.Selected());
		Press("Return");
		Frames(300);
		List<string> list = MenuRun.Texts();
		Assert.Equal("OPERATIONS", list[0]);
		Assert.Equal("1. CLASSIC: Normal", list[1]);
		Assert.Equal("2.  ???", list[2]);
		Assert.Equal(15, list.FindAll(t => t.EndsWith("???") || t.StartsWith("1. ")).Count);

		Press("Return");
		Frames(30);
		Assert.Contains("CLASSIC: Normal\n4 floors\nNot completed", MenuRun.Texts());
		Press("Return");
		MenuRun.UntilScene("game");
		Assert.Equal("operation", LevelControl.gameType);
		Assert.Equal(0, ChallengeControl.selectedOperation.cLevelIndex);

		// The first floor won, the second follows in the same building.
		MenuRun.Win();
		for (int i = 0; i < 900 && GodControl.levelStatus == "victory"; i++) Frames(1);
		Assert.Equal("game", Application.loadedLevelName);
		Assert.Equal(1, ChallengeControl.selectedOperation.cLevelIndex);
		Assert.Equal("sequence", GodControl.objective);

		// Lost there: the score of the floors done is stored.
		MenuRun.Spawn();
		PlayerControl.health = 0;
		Frames(2);
		Assert.Equal("defeat", GodControl.levelStatus);
		MenuRun.UntilScene("stats");
		Assert.True(JSONPlayerPrefs.HasKey("operation_score_CLASSIC: Normal"));
		Assert.True(JSONPlayerPrefs.GetFloat("operation_score_CLASSIC: Normal") >= 1);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void CustomLevelPickersTogglesAndSlidersGoIntoTheLevelGoPlays()
	{
		Begin("{" + Bird + ",\"Current Level\":4}");
		Frames(10);
		Press("S");
		Press("S");
		Assert.Equal("Custom Level", MenuRun.Selected());
		Press("Return");
		Frames(200);
		// The overlay has faded in.
		Assert.Contains("SELECT ENEMIES (3)", MenuRun.Texts());
		Assert.Contains("Infinite Charge", MenuRun.Texts());
		Assert.Equal("Enemies", MenuRun.Selected());

		// Enemy picker: Thief added.
		Press("Return");
		Frames(5);
		Assert.Contains("Enemies: ssl", MenuRun.Texts());
		for (int i = 0; i < 5; i++) Press("S");
		Assert.Equal("Thief", MenuRun.Selected());
		Press("Return");
		Assert.Equal("sslb", blindMenuControl.customEnemyValue);
		Press("Escape");
		Frames(120);
		Assert.False(blindMenuControl.pickerOpen);
		Assert.Contains("SELECT ENEMIES (4)", MenuRun.Texts());

		// Item picker: Invisible added.
		Press("S");
		Press("Return");
		Frames(5);
		Press("Return");
		Assert.Equal("rri", blindMenuControl.customItemValue);
		Press("Escape");
		Frames(120);
		Assert.Equal("Items", MenuRun.Selected());

		// After a picker: Enemies, Items, Back, then the toggles and the sliders.
		Press("S");
		Press("S");
		Assert.Equal("Infinite Charge", MenuRun.Selected());
		Press("Return");
		Assert.True(blindMenuControl.myScript.infiniteChargeBox.m_pushed);
		for (int i = 0; i < 3; i++) Press("S");
		Assert.Equal("width", SliderName());
		Hold("D", 40);
		int width = blindMenuControl.widthValue;
		Assert.True(width > 16);
		Press("S");
		Press("S");
		Assert.Equal("objective", SliderName());
		Hold("A", 60);
		Assert.Equal(0, blindMenuControl.objectiveValue);
		Assert.Contains("None", MenuRun.Texts());
		for (int i = 0; i < 7; i++) Press("S");
		Assert.Equal("Go!", MenuRun.Selected());
		Press("Return");

		Challenge level = ChallengeControl.selectedChallenge;
		Assert.Equal("single", LevelControl.gameType);
		Assert.Matches("^(The|A|Undeniably|A Sorta|My) [^ ]+ (Level|Floor|Creation|Attempt|Thing|Masterpiece)$", level.title);
		Assert.Equal("sslb", level.enemyString);
		Assert.Equal("rri", level.itemString);
		Assert.True(level.infiniteCharge);
		Assert.Equal(width, level.levelWidth);
		Assert.Equal("none", level.objective);
		MenuRun.UntilScene("game");
		Assert.Equal(width, GodControl.levelWidth);
		Assert.Equal("none", GodControl.objective);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void ATitleTypedIntoTheClickedTitleBoxIsTheCustomLevelsTitle()
	{
		Begin("{" + Bird + ",\"Current Level\":4}");
		Frames(10);
		Press("S");
		Press("S");
		Press("Return");
		Frames(200);
		// A click beside the box gives it no keys: S moves the selection.
		Input.MoveMouse(400, 300);
		Press("Mouse0");
		Press("S");
		Assert.Equal("Items", MenuRun.Selected());
		Press("W");
		// On the box (1300, 150 from the top left of 1920x1080), the keys type; Return ends it.
		Input.MoveMouse(0, 65);
		Press("Mouse0");
		foreach (string key in new[] { "LeftShift+S", "A", "F", "E", "Space", "Alpha2", "Backspace", "Alpha1", "Return" })
			Press(key);
		Assert.Equal("Enemies", MenuRun.Selected());
		Assert.Contains("Safe 1", MenuRun.Texts());
		Press("S");
		Assert.Equal("Items", MenuRun.Selected());
		for (int i = 0; i < 300 && MenuRun.Selected() != "Go!"; i++) Press("S");
		Press("Return");
		Assert.Equal("Safe 1", ChallengeControl.selectedChallenge.title);
		MenuRun.UntilScene("game");
		Assert.Null(Engine.lastException);
	}

	/// <summary>The name of the slider whose bar is selected, or null.</summary>
	static string SliderName()
	{
		blindGUITexturedContainer selected = MenuControllerControl.GetSelected();
		SliderControl slider = selected == null ? null : (SliderControl)selected.transform.parent.GetComponent(typeof(SliderControl));
		if (slider == null) return null;
		string title = slider.titleDisplay.m_text;
		return title.StartsWith("Room width") ? "width" : title.StartsWith("Objective") ? "objective" : title;
	}

	[Fact]
	public void CreditsListTheNames()
	{
		Begin("{" + Bird + ",\"Current Level\":1}");
		Frames(10);
		Press("W");
		Press("W");
		Assert.Equal("Credits", MenuRun.Selected());
		Press("Return");
		Frames(400);
		List<string> texts = MenuRun.Texts();
		Assert.Contains("A game by Robin Vale", texts);
		Assert.Contains("Taylor Brook (The Villain)", texts);
		Assert.Equal("Back", MenuRun.Selected());
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void BackReturnsToTheMainMenuAndTakesAnOpenPopupAway()
	{
		Begin("{" + Bird + ",\"Current Level\":2}");
		Frames(10);
		Press("S");
		Press("Return");
		Frames(200);
		Press("Return");
		Frames(10);
		Assert.Contains("Catherine\nNot completed", MenuRun.Texts());

		// Back (the last button), with the popup open.
		Press("W");
		Assert.Equal("Back", MenuRun.Selected());
		Press("Return");
		Frames(300);
		Assert.Equal("main", blindMenuControl.menuState);
		Assert.Equal(new[] { "Not the Robots", "Campaign", "Challenges", "Options", "Credits", "Quit" }, MenuRun.Texts());
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(ChallengePopupControl)));

		// The list again: the row opens its popup.
		Press("S");
		Press("Return");
		Frames(200);
		Press("Return");
		Frames(10);
		Assert.Contains("Catherine\nNot completed", MenuRun.Texts());
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void QuitEndsTheProgram()
	{
		Begin("{" + Bird + "}");
		Frames(10);
		Press("W");
		Assert.Equal("Quit", MenuRun.Selected());
		Press("Return");
		Frames(200);
		Assert.True(Engine.quit);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void KonamiCodeFlashesAndTurnsOnCheatModeOnly()
	{
		Begin("{" + Bird + ",\"operation_unlocked_CLASSIC: Normal\":1}");
		Frames(10);
		Press("S");
		Press("Return");
		Frames(200);

		// A slip (B too early) starts the count again.
		foreach (string key in new[] { "UpArrow", "UpArrow", "DownArrow", "B" }) Press(key);
		Assert.Equal(0, MenuControllerControl.konamiCodeIndex);
		Assert.False(PlayerControl.cheatMode);

		foreach (string key in new[] { "UpArrow", "UpArrow", "UpArrow", "DownArrow", "DownArrow", "LeftArrow", "RightArrow", "LeftArrow", "RightArrow", "B" })
			Press(key);
		Assert.Equal(0f, TransitionControl.konamiAlpha);
		HostCommands.Hold(HostCommands.ParseKeys("A"), 1);
		Assert.Equal(1f, TransitionControl.konamiAlpha);
		Assert.True(PlayerControl.cheatMode);
		Assert.Contains("Cheat mode active", HostCommands.Screen());
		Frames(60);
		Assert.Equal(0f, TransitionControl.konamiAlpha);

		// Typed on the operations list, it opens no operation.
		Assert.False(UnlockControl.IsOperationUnlocked(11));
		Assert.Contains("12.  ???", MenuRun.Texts());
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void UnlockRules()
	{
		SceneTest.FreshStatics();
		JSONPlayerPrefs.Load();

		// A new profile: the campaign only.
		Assert.Equal(0, UnlockControl.currentLevel);
		Assert.Equal(0, UnlockControl.GetUnlockedChallenges());
		Assert.Equal(0f, UnlockControl.GetCampaignDifficulty());
		Assert.False(UnlockControl.IsCustomLevelAvailable());
		Assert.True(UnlockControl.IsItemUnlocked("sprint"));
		Assert.False(UnlockControl.IsItemUnlocked("blocks"));
		Assert.False(UnlockControl.IsItemUnlocked("no such item"));
		Assert.Equal(new List<string> { "guard", "easy laser" }, UnlockControl.GetUnlockedTraps());
		Assert.False(UnlockControl.IsOperationUnlocked(0));

		// Floors completed in a campaign raise it, and it is kept in the save; a new campaign
		// does not lower it.
		LevelControl.cCampaign = new Campaign(0);
		LevelControl.cCampaign.floorsCompleted = 2;
		UnlockControl.RaiseLevel();
		Assert.Equal(2, UnlockControl.currentLevel);
		Assert.Equal(2, JSONPlayerPrefs.GetInt("Current Level"));
		LevelControl.cCampaign = new Campaign(0);
		UnlockControl.RaiseLevel();
		Assert.Equal(2, UnlockControl.currentLevel);
		Assert.Equal(1, UnlockControl.GetUnlockedChallenges());
		Assert.False(UnlockControl.IsCustomLevelAvailable());
		Assert.Equal(2f / 12f, UnlockControl.GetCampaignDifficulty());
		Assert.True(UnlockControl.IsItemUnlocked("blocks"));
		Assert.True(UnlockControl.IsTrapUnlocked("easy floor"));
		Assert.False(UnlockControl.IsTrapUnlocked("easy wall"));

		// Each challenge finished opens the next one.
		JSONPlayerPrefs.SetInt("Current Level", 4);
		JSONPlayerPrefs.SetFloat("challenge_Catherine", 30);
		JSONPlayerPrefs.SetFloat("challenge_Zeta", 40);
		JSONPlayerPrefs.SetFloat("challenge_Jones", 50);
		JSONPlayerPrefs.SetInt("operation_unlocked_CLASSIC: Hard", 1);
		JSONPlayerPrefs.SetInt("operation_cheated_CLASSIC: Hard", 1);
		JSONPlayerPrefs.Save();
		JSONPlayerPrefs.saveData = null;
		JSONPlayerPrefs.Load();
		Assert.Equal(4, UnlockControl.currentLevel);
		Assert.True(UnlockControl.IsCustomLevelAvailable());
		Assert.Equal(4, UnlockControl.GetUnlockedChallenges());
		Assert.Equal(30f, ChallengeControl.allChallenges[0].fastestTime);

		// An operation unlocked while cheating is marked; earned again without cheating, it no
		// longer is.
		Assert.True(UnlockControl.IsOperationUnlocked(1));
		Assert.True(UnlockControl.IsOperationCheated(1));
		UnlockControl.UnlockOperation("CLASSIC: Hard");
		Assert.False(UnlockControl.IsOperationCheated(1));
		UnlockControl.UnlockOperation("CLASSIC: Normal");
		Assert.True(UnlockControl.IsOperationUnlocked(0));
		Assert.False(UnlockControl.IsOperationCheated(0));
	}
}
