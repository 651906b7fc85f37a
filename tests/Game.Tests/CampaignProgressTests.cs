using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class CampaignProgressTests : SceneTest
{
	[Fact]
	public void TheSaveWrittenAtTheIntermissionIsReadBackByContinue()
	{
		// A story already found, as on the first building's last floor: the next building's
		// first floor then asks nothing of the unlocks while it is made.
		SceneTest.FreshStatics();
		MenuRun.Profile(dataDir, "{\"shownStartupBird\":1,\"Stories Found\":1}");
		Start("menu");
		Frames(10);
		Press("Return");
		MenuRun.UntilScene("game");
		Assert.Equal("campaign", LevelControl.gameType);

		// The first building: two floors won.
		MenuRun.Win();
		for (int i = 0; i < 900 && GodControl.levelStatus == "victory"; i++) Frames(1);
		Assert.Equal(1, LevelControl.cBuilding.currentFloor);
		MenuRun.Spawn();
		PlayerControl.health = 0.6f;
		PlayerControl.inventory.Add(new Gadget("sprint"));
		GodControl.stolenObstacles = GodControl.totalObstacles;
		Frames(2);
		Press("Space");
		Assert.Equal("victory", GodControl.levelStatus);
		float score = LevelControl.cCampaign.score;
		MenuRun.UntilScene("intermission");
		Frames(2);
		// The first scene made the objects that last, and the loads made no second copy.
		foreach (System.Type t in new[] { typeof(JSONPlayerPrefs), typeof(MusicControl), typeof(VoiceoverControl), typeof(KongAPIControl), typeof(SteamAPIControl) })
			Assert.Single(Object.FindObjectsOfType(t));

		// The run ends here; the next one finds the save.
		MenuRun.Again(dataDir, "menu");
		Frames(320);
		Assert.Contains("Challenges", MenuRun.Texts());
		Press("Return");
		Frames(200);
		Assert.Equal("Continue: building 2, floor 1", MenuRun.Selected());
		Press("Return");
		Assert.False(JSONPlayerPrefs.HasKey("buildingsCompleted"));
		Assert.DoesNotContain("buildingsCompleted", File.ReadAllText(Path.Combine(dataDir, "save data.txt")));

		MenuRun.UntilScene("game");
		Frames(2);
		Assert.Equal("campaign", LevelControl.gameType);
		Assert.Equal(1, LevelControl.cCampaign.buildingsCompleted);
		Assert.Equal(2, LevelControl.cCampaign.floorsCompleted);
		Assert.Equal(0, LevelControl.cBuilding.currentFloor);
		Assert.Equal(score, LevelControl.cCampaign.score);
		Assert.Equal(0.6f, PlayerControl.health);
		Assert.Single(PlayerControl.inventory);
		Assert.Equal("sprint", PlayerControl.inventory[0].type);
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void TheLittleBirdShowsOnlyOnTheFirstRun()
	{
		SceneTest.FreshStatics();
		Start("menu");
		Frames(5);
		Assert.Equal("little bird", Application.loadedLevelName);
		Frames(30);
		Press("Space");
		MenuRun.UntilScene("menu");
		Frames(300);
		Assert.Equal(new[] { "Not the Robots", "Campaign", "Options", "Quit" }, MenuRun.Texts());

		MenuRun.Again(dataDir, "menu");
		Frames(300);
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Equal(new[] { "Not the Robots", "Campaign", "Options", "Quit" }, MenuRun.Texts());
		Assert.Null(Engine.lastException);
	}
}
