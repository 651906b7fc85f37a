/*
 * Tests that the Options, tutorial and story menus change the profile and that the change holds
 * when the menu is started again. Begin writes a JSON profile into dataDir and starts the menu
 * scene. Key presses then move through the rows, and MenuRun.Again restarts from the same folder,
 * so anything asserted after it must have been saved. SelectedRow and Drawn read the screen:
 * slider titles or button labels, and text drawn by GUI or by blindGUI.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class OptionsStoryTests : SceneTest
{
	/// <summary>
	/// A JSON member, not a whole object, so callers put it inside braces next to other members.
	/// </summary>
	const string Bird = "\"shownStartupBird\":1";

	/// <summary>
	/// The tutorial topics. TutorialRead turns each into a saved key, and restarting the tutorial
	/// deletes those keys.
	/// </summary>
	static readonly string[] topics = { "player start", "player move", "use gadget", "elevator start", "elevator ready", "furniture",
		"upgrade start", "upgrade unlock", "inventory", "scanner", "scanner activate", "multiplier", "health box", "gadget start",
		"pick up gadget", "guard", "recharging", "freebie", "sequence start", "tagger start", "pick up tagger", "story pedestal",
		"mashy smashy start" };

	/// <summary>A profile whose tutorial has been read.</summary>
	static string TutorialRead()
	{
		// "player start" becomes "\"tutorial_player start\":1". The members are joined with commas
		// and no braces, so the result can be put into a larger object.
		return string.Join(",", topics.Select(t => "\"tutorial_" + t + "\":1"));
	}

	/// <summary>
	/// Statics are reset before the profile is written and the menu scene starts. The ten frames
	/// let the menu build before any key is pressed.
	/// </summary>
	void Begin(string json)
	{
		SceneTest.FreshStatics();
		MenuRun.Profile(dataDir, json);
		Start("menu");
		Frames(10);
	}

	/// <summary>Opens Options from the main menu of a new profile (Campaign, Options, Quit).</summary>
	static void OpenOptions()
	{
		// One S from the first row, Campaign, selects Options.
		HostCommands.Press(HostCommands.ParseKeys("S"));
		Assert.Equal("Options", MenuRun.Selected());
		HostCommands.Press(HostCommands.ParseKeys("Return"));
		// The menu's Back joins the rows once it has risen.
		HostCommands.Frames(150);
	}

	/// <summary>The title of the selected slider row ("Music volume - "), or the selected button's label.</summary>
	static string SelectedRow()
	{
		blindGUITexturedContainer selected = MenuControllerControl.GetSelected();
		// A slider's selectable part is a child of the object that holds SliderControl, so the
		// parent is searched. If there is no parent or no slider, the button label is used.
		SliderControl slider = selected == null || selected.transform.parent == null ? null : (SliderControl)selected.transform.parent.GetComponent(typeof(SliderControl));
		return slider != null ? slider.titleDisplay.m_text : MenuRun.Selected();
	}

	/// <summary>Whether the screen shows the text: GUI text drawn this frame, or a visible blindGUI text (the tooltips).</summary>
	static bool Drawn(string part)
	{
		// Both sources are checked, because game tooltips and menu tooltips are drawn by different
		// systems.
		return GUI.drawnText.Any(t => t.Contains(part)) || MenuRun.Texts().Any(t => t.Contains(part));
	}

	[Fact]
	public void MusicVolumeAndVideoPresetAreKeptForTheNextRun()
	{
		Begin("{" + Bird + "}");
		OpenOptions();
		Assert.Equal("Music volume - ", SelectedRow());
		// Holding A for 60 frames brings the music volume down to 0.6.
		Hold("A", 60);
		Assert.Equal(0.6f, AudioOptionsControl.musicVolume);
		// Three rows separate Music volume from Video preset.
		for (int i = 0; i < 3; i++) Press("S");
		Assert.Equal("Video preset - ", SelectedRow());
		// 200 frames are enough to reach preset 0, which is shown as "Low".
		Hold("A", 200);
		Assert.Equal(0, VideoOptionsControl.graphicsPreset);
		Assert.Contains("Low", MenuRun.Texts());
		Press("Escape");
		Frames(10);
		// Escape closes Options completely, and no OptionsMenuControl is left in the scene.
		Assert.Empty(Object.FindObjectsOfType(typeof(OptionsMenuControl)));

		// Again reloads from dataDir, so these values can only come from the saved profile.
		MenuRun.Again(dataDir, "menu");
		Frames(10);
		Assert.Equal(0.6f, AudioOptionsControl.musicVolume);
		Assert.Equal(0, VideoOptionsControl.graphicsPreset);
		OpenOptions();
		List<string> texts = MenuRun.Texts();
		// A value's text comes right after its title in the text list.
		Assert.Equal("60%", texts[texts.IndexOf("Music volume - ") + 1]);
		Assert.Equal("Low", texts[texts.IndexOf("Video preset - ") + 1]);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void EverySelectedRowIsOnScreen()
	{
		Begin("{" + Bird + "}");
		OpenOptions();
		// One check per row: "\n> " marks the selected row on the screen text, so every row must
		// scroll into view.
		for (int i = 0; i < MenuControllerControl.currentButtons.Count; i++)
		{
			Assert.Contains("\n> ", HostCommands.Screen());
			Press("S");
		}
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void StealBoundToAnotherKeyIsUsedByTheGameAndItsTooltips()
	{
		Begin("{" + Bird + "}");
		OpenOptions();
		// Sixteen rows down from Music volume is the Steal binding.
		for (int i = 0; i < 16; i++) Press("S");
		Assert.Equal("Steal: Space", SelectedRow());
		Press("Return");
		// Return starts key capture, and the next key pressed becomes the binding.
		Assert.Equal("Steal: press a key (Escape cancels)", SelectedRow());
		Press("K");
		Assert.Equal("Steal: K", SelectedRow());
		Press("Escape");
		Frames(10);

		// The next run: the game takes K, and the tooltips name it.
		MenuRun.Again(dataDir, "menu");
		Frames(10);
		Press("Return");
		MenuRun.UntilScene("game");
		// Waits for the elevator for at most 600 frames.
		for (int i = 0; i < 600 && GodControl.levelStatus != "elevator arrive"; i++) Frames(1);
		Frames(120);
		// Space is the old binding, so it must no longer spawn the player.
		Press("Space");
		Frames(60);
		Assert.False(PlayerControl.spawned);
		Press("K");
		Assert.True(PlayerControl.spawned);
		for (int i = 0; i < 600 && GodControl.levelStatus != "playing"; i++) Frames(1);
		// Counting every obstacle as stolen brings up the win tooltip.
		GodControl.stolenObstacles = GodControl.totalObstacles;
		Frames(30);
		Assert.True(Drawn("press\nK to win."));
		// Space must not win either; only K does.
		Press("Space");
		Assert.Equal("playing", GodControl.levelStatus);
		Press("K");
		Assert.Equal("victory", GodControl.levelStatus);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void RestartingTheTutorialShowsItsTooltipsAgain()
	{
		// Every tutorial key is present, so the restart has keys to delete.
		Begin("{" + Bird + "," + TutorialRead() + "}");
		OpenOptions();
		Press("W");
		Press("W");
		Assert.Equal("Restart tutorial", SelectedRow());
		Press("Return");
		Assert.Equal("Tutorial restarted", SelectedRow());
		// Restarting deletes the read keys, so the tooltips come back in the game.
		Assert.False(JSONPlayerPrefs.HasKey("tutorial_player start"));
		Press("Escape");
		Frames(10);

		Press("Return");
		MenuRun.UntilScene("game");
		Frames(60);
		Assert.True(Drawn("Rotate the camera with the mouse"));
		MenuRun.Spawn();
		Frames(10);
		Assert.True(Drawn("Roll around with"));
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void AStoryPedestalPlaysItsEntryAndTheStoryMenuPlaysItAgain()
	{
		// One floor done and no story found yet: the first floor of a campaign is a story floor.
		Begin("{" + Bird + ",\"Current Level\":1," + TutorialRead() + "}");
		Press("Return");
		Frames(60);
		Assert.Equal("Go!", MenuRun.Selected());
		Press("Return");
		MenuRun.UntilScene("game");
		Assert.True(GodControl.storyLevel);
		MenuRun.Spawn();

		// Single throws unless the floor has exactly one pedestal.
		TileTracker pedestal = Object.FindObjectsOfType(typeof(TileTracker)).Cast<TileTracker>().Single(t => t.storyPedestal);
		// Tiles are addressed by the floored x and z of the pedestal's position.
		GodControl.StealTile(new Vector2(Mathf.Floor(pedestal.transform.position.x), Mathf.Floor(pedestal.transform.position.z)));
		Assert.Equal(1, UnlockControl.storiesFound);
		Assert.True(VoiceoverControl.playing);
		Frames(10);
		Assert.True(Drawn("(story 1, entry 1)"));
		Frames(150);
		// After 160 frames the entry has finished playing.
		Assert.False(VoiceoverControl.playing);

		// The next run: the story menu lists the entry and plays it again; Back stops it.
		MenuRun.Again(dataDir, "menu");
		Frames(10);
		Press("S");
		Assert.Equal("Story", MenuRun.Selected());
		Press("Return");
		Frames(150);
		Assert.Equal(new[] { "STORY", "Storyline 1: Entry 1", "Back" }, MenuRun.Texts());
		Assert.Equal("Storyline 1: Entry 1", MenuRun.Selected());
		Press("Return");
		Frames(10);
		Assert.True(VoiceoverControl.playing);
		Assert.Contains("(story 1, entry 1)", MenuRun.Texts());
		// The first Escape only stops playback and stays in the story menu. The second goes back
		// to main.
		Press("Escape");
		Assert.False(VoiceoverControl.playing);
		Assert.DoesNotContain("(story 1, entry 1)", MenuRun.Texts());
		Assert.Equal("story", blindMenuControl.menuState);
		Press("Escape");
		Assert.Equal("main", blindMenuControl.menuState);
		Assert.Null(Engine.lastException);
	}
}
