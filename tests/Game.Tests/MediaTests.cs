/*
 * Scene-level tests that start a scene, step frames and press keys, then check the game's statics,
 * components, screen text and files in dataDir. Each test ends by asserting that
 * Engine.lastException is null, so an exception caught during any frame still fails it. The
 * helpers at the top write the save file, list the playing music sources, capture Console output
 * and decode the PNG that the wallpaper writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The jobs that need no missing class: music, transitions, wallpaper, trophies and
/// congrats, the subtitle tool, Kongregate, video settings (JOBS-MENU.md section 2).</summary>
public class MediaTests : SceneTest
{
	/// <summary>
	/// Overwrites the save file in dataDir; the tests call it before Start.
	/// </summary>
	void WriteSave(string json) { File.WriteAllText(Path.Combine(dataDir, "save data.txt"), json); }

	/// <summary>
	/// Lists the playing AudioSources under the MusicControl found in the scene; a stopped source
	/// is left out, so a layer that has ended no longer counts.
	/// </summary>
	static List<AudioSource> Stems()
	{
		var music = (MusicControl)Object.FindObjectOfType(typeof(MusicControl));
		return music.GetComponentsInChildren<AudioSource>().Where(a => a.isPlaying).ToList();
	}

	/// <summary>
	/// Returns false when nothing plays, so silent music fails the check instead of passing it
	/// vacuously.
	/// </summary>
	static bool AllStems(string prefix) { var s = Stems(); return s.Count > 0 && s.All(a => a.clip.name.StartsWith(prefix)); }

	/// <summary>
	/// Console.Out is restored in finally, so a failing assertion inside run does not leave later
	/// output captured.
	/// </summary>
	internal static string Captured(Action run)
	{
		TextWriter old = Console.Out;
		var sw = new StringWriter();
		Console.SetOut(sw);
		try { run(); } finally { Console.SetOut(old); }
		return sw.ToString();
	}

	/// <summary>The gate floor (the game scene on its own): back to the elevator after the pad, and out.</summary>
	static void WinTheGateFloor()
	{
		Hold("D", 200); Frames(60); Hold("A", 200); Frames(60);
		Press("Space"); Frames(300);
	}

	[Fact]
	public void MusicFollowsHealthAlertVoiceoverAndTheBossFloor()
	{
		Start("game");
		var music = (MusicControl)Object.FindObjectOfType(typeof(MusicControl));
		Frames(60); Press("Space"); Frames(120);
		Assert.True(AllStems("sneak "), "full health, nobody alerted: the sneak layer");

		PlayerControl.health = 0.3f;            // what a guard's shot leaves
		Frames(30);
		Assert.Contains(Stems(), a => a.clip.name.StartsWith("engage "));
		Assert.DoesNotContain(Stems(), a => a.clip.name.StartsWith("sneak "));

		PlayerControl.health = 2;
		MusicControl.extraIntensity = 1;        // GuardControl.cs:471, a guard spots the hero
		Frames(60);
		Assert.Contains(Stems(), a => a.clip.name.StartsWith("engage "));
		Frames(600);                            // the alert wears off
		Assert.True(AllStems("sneak "));

		// Full-strength volumes keyed by clip name, so that after ducking each stem is compared
		// with its own earlier volume.
		Dictionary<string, float> full = Stems().ToDictionary(a => a.clip.name, a => a.volume);
		VoiceoverControl.PlayEntry(0, 0);       // a 2 s line: the music ducks to half
		Frames(60);
		// The last argument is the precision in decimal places: a stem at 0.8 must read 0.4 while
		// the line plays.
		foreach (AudioSource a in Stems()) Assert.Equal(full[a.clip.name] * 0.5f, a.volume, 2);
		Frames(150);                            // the line is over: back to full
		Assert.False(VoiceoverControl.playing);
		foreach (AudioSource a in Stems()) Assert.Equal(full[a.clip.name], a.volume, 2);

		WinTheGateFloor();
		Assert.Equal(2, GodControl.endingLevel);
		Assert.True(AllStems("boss "), "the boss floor plays the boss stems");
		Assert.Same(music, Object.FindObjectsOfType(typeof(MusicControl)).Single());
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void CampaignStartFadesOutWithANewIntroAndSavesOnTheLoad()
	{
		// Earlier intro picks are stored as 3, 1, 6, 2, so the picks made on entering the fade can
		// be told apart from them.
		WriteSave("{\"shownStartupBird\":1,\"CampaignIntro_1\":3,\"CampaignIntro_2\":1,\"CampaignIntro_3\":6,\"CampaignIntro_4\":2}");
		Start("menu");
		Frames(150);
		Assert.Contains("> Campaign", HostCommands.Screen());
		Press("Return");
		Frames(20);
		Assert.InRange(TransitionControl.transitionAlpha, 0.2f, 0.9f);
		string screen = HostCommands.Screen();
		// Passes if the screen holds any one of the caption words.
		Assert.Contains(new[] { "Loading...", "Preparing...", "Thinking...", "Working...", "Computing...", "Calculating...", "Designing..." }, screen.Contains);
		Assert.EndsWith("...", TransitionControl.cIntro);
		Assert.Contains(TransitionControl.cIntro, screen);

		// Each new intro (cIntro cleared, as the end of a fade does) picks no word it picked last,
		// through the load and the fade-in; the file holds them once the game scene is up.
		int[] last = Enumerable.Range(1, 4).Select(i => JSONPlayerPrefs.GetInt("CampaignIntro_" + i)).ToArray();
		Assert.NotEqual(new[] { 3, 1, 6, 2 }, last);
		bool saved = false;
		// Runs for up to 200 frames, until the fade-in ends. Each frame clears cIntro so that a
		// new intro is picked, and each of the four indexes must differ from its value one frame
		// before.
		for (int n = 0; n < 200 && TransitionControl.transitionAlpha > 0; n++)
		{
			int[] before = (int[])last.Clone();
			string scene = Application.loadedLevelName;
			TransitionControl.cIntro = string.Empty;
			Frames(1);
			// On the frame where the scene switches from menu to game, the save file must already
			// hold the current picks.
			if (scene == "menu" && Application.loadedLevelName == "game")
			{
				JSONObject file = JSONObject.Parse(File.ReadAllText(Path.Combine(dataDir, "save data.txt")));
				for (int i = 0; i < 4; i++) Assert.Equal(JSONPlayerPrefs.GetInt("CampaignIntro_" + (i + 1)), (int)file.GetNumber("CampaignIntro_" + (i + 1)));
				saved = true;
			}
			if (TransitionControl.transitionAlpha <= 0) break;
			for (int i = 0; i < 4; i++)
			{
				last[i] = JSONPlayerPrefs.GetInt("CampaignIntro_" + (i + 1));
				Assert.NotEqual(before[i], last[i]);
			}
		}
		Assert.True(saved, "the load saved the file");
		Frames(1);                              // faded in: the captions are gone
		Assert.Equal(0f, TransitionControl.transitionAlpha);
		Assert.DoesNotContain("...", HostCommands.Screen());
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void WallpaperFollowsTheColourSeedAndSavesAsPng()
	{
		// Restarts the game scene and returns its WallpaperControl after two frames; a second call
		// with an unchanged colour seed must reproduce the pixels exactly.
		Func<WallpaperControl> build = () => { Start("game"); Frames(2); return (WallpaperControl)Object.FindObjectOfType(typeof(WallpaperControl)); };
		WallpaperControl wall = build();
		Color[] first = wall.renderTexture.GetPixels();
		Assert.True(first.Distinct().Count() > 4, "a pattern, not a blank");
		Assert.Equal(first, build().renderTexture.GetPixels());
		LevelControl.cBuilding.colorSeed++;
		wall = build();
		Assert.NotEqual(first, wall.renderTexture.GetPixels());

		wall.SaveImage(wall.renderTexture, "wallpaper");
		int w, h;
		Color32[] png = DecodePng(File.ReadAllBytes(Path.Combine(dataDir, "wallpaper.png")), out w, out h);
		Assert.Equal(wall.renderTexture.width, w);
		Assert.Equal(wall.renderTexture.height, h);
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++)
			{
				// The texture stores rows bottom-up while the PNG lists them top-down, so texture
				// row y is PNG row h-1-y; with h = 4, texture row 0 is row 3 of the file.
				Color32 c = wall.renderTexture.GetPixel(x, y), p = png[(h - 1 - y) * w + x];
				Assert.True(c.r == p.r && c.g == p.g && c.b == p.b && c.a == p.a, "pixel " + x + "," + y);
			}
		Assert.Null(Engine.lastException);
	}

	/// <summary>An 8-bit RGBA PNG's pixels, rows from the top (any of the five row filters).</summary>
	static Color32[] DecodePng(byte[] png, out int w, out int h)
	{
		Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
		Func<int, int> be = i => png[i] << 24 | png[i + 1] << 16 | png[i + 2] << 8 | png[i + 3];
		var idat = new MemoryStream();
		w = h = 0;
		// A chunk is a 4-byte length, a 4-byte type, the data and a 4-byte CRC, so the next chunk
		// starts 12 + length bytes on. The CRC is not checked, and several IDAT chunks are joined
		// in order.
		for (int pos = 8; pos < png.Length; pos += 12 + be(pos))
		{
			string type = Encoding.ASCII.GetString(png, pos + 4, 4);
			// Byte 16 from the chunk start is the bit depth and byte 17 the colour type; only
			// 8-bit RGBA (type 6) is accepted.
			if (type == "IHDR") { w = be(pos + 8); h = be(pos + 12); Assert.Equal(8, png[pos + 16]); Assert.Equal(6, png[pos + 17]); }
			if (type == "IDAT") idat.Write(png, pos + 8, be(pos));
		}
		var raw = new MemoryStream();
		using (var z = new ZLibStream(new MemoryStream(idat.ToArray()), CompressionMode.Decompress)) z.CopyTo(raw);
		byte[] d = raw.ToArray();
		int stride = w * 4;
		var rows = new byte[h, stride];
		for (int r = 0; r < h; r++)
		{
			// Each inflated row starts with one filter-type byte, so a row takes stride + 1 bytes.
			int f = d[r * (stride + 1)];
			for (int i = 0; i < stride; i++)
			{
				// a is the same channel of the pixel to the left (4 bytes back), b is the byte
				// above and c the one above-left; outside the image each counts as zero.
				int x = d[r * (stride + 1) + 1 + i], a = i >= 4 ? rows[r, i - 4] : 0, b = r > 0 ? rows[r - 1, i] : 0, c = i >= 4 && r > 0 ? rows[r - 1, i - 4] : 0;
				int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
				// Filter 0 is None, 1 Sub, 2 Up, 3 Average and 4 Paeth. The byte cast adds modulo
				// 256, so a stored 250 with a prediction of 10 gives 4.
				int pred = f == 0 ? 0 : f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
				rows[r, i] = (byte)(x + pred);
			}
		}
		var px = new Color32[w * h];
		for (int r = 0; r < h; r++)
			for (int x = 0; x < w; x++)
				px[r * w + x] = new Color32(rows[r, x * 4], rows[r, x * 4 + 1], rows[r, x * 4 + 2], rows[r, x * 4 + 3]);
		return px;
	}

	[Fact]
	public void TrophiesCongratsStatsAndEndingShowThenGoBackToTheMenuOnAKey()
	{
		WriteSave("{\"shownStartupBird\":1}");
		Start("yfyiar");
		var trophy = (TrophyControl)Object.FindObjectOfType(typeof(TrophyControl));
		Frames(60);
		// Exactly one plaque is enabled at a time, and the camera moving over the next 60 frames
		// shows that the shot is animating.
		Renderer shown = trophy.plaques.Single(p => p.enabled);
		Vector3 from = Camera.main.transform.position;
		Frames(60);
		Assert.NotEqual(from, Camera.main.transform.position);
		Frames(1600);                           // after the last shot the next plaque shows
		Assert.NotSame(shown, trophy.plaques.Single(p => p.enabled));
		// The file has no audio_music key until the scene load below writes it.
		Assert.DoesNotContain("audio_music", File.ReadAllText(Path.Combine(dataDir, "save data.txt")));
		Press("Space");
		Frames(60);
		Assert.Equal("menu", Application.loadedLevelName);
		// The audio options' defaults, set at the scene's start, reach the file with the load.
		Assert.Contains("\"audio_music\":1", File.ReadAllText(Path.Combine(dataDir, "save data.txt")));

		// Each of these scenes must ignore a key while it is still fading in, then go to the menu
		// on a second press.
		foreach (string scene in new[] { "congrats", "stats", "ending" })
		{
			Start(scene);
			Frames(10);
			Press("Space");                     // still fading in: not yet
			Frames(60);
			Assert.Equal(scene, Application.loadedLevelName);
			Press("Space");
			Frames(60);
			Assert.Equal("menu", Application.loadedLevelName);
		}
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void SubtitleToolPlaysScrubsEditsAndExportsWhatVoiceoverReads()
	{
		Start(Scenes.SubtitleTool);
		Frames(5);
		var tool = SubtitleUtility.myScript;
		Assert.Contains("Tim:", HostCommands.Screen());
		Press("Space"); Frames(60);             // play a second: the line at 44100 is up
		Assert.Contains("(first line)", HostCommands.Screen());
		Press("Space");                         // pause
		int at = tool.audioSource.timeSamples;
		Frames(30);
		Assert.Equal(at, tool.audioSource.timeSamples);
		Press("M");                             // a mark at the playhead
		// The three loaded entries plus the new mark.
		Assert.Equal(4, tool.subtitles.Count);
		Hold("RightArrow", 30);                 // scrub 100000 samples
		Assert.InRange(tool.audioSource.timeSamples, at + 95000, at + 105000);
		Hold("LeftShift+LeftArrow", 1);
		Assert.Equal(0, tool.audioSource.timeSamples);

		HostCommands.Execute("mouse -764 0", TextWriter.Null);   // over the mark at 44100
		Press("Mouse0");
		Hold("RightArrow", 60);                 // move it 50000 samples, past the new mark
		// The export is written to the console as position,text entries joined by '|', which the
		// asserts below split.
		string export = Captured(() => Press("E")).Trim();
		string[] parts = export.Split('|');
		Assert.Equal(4, parts.Length);
		Assert.StartsWith("0,Tim:|", export);
		Assert.Contains(parts, p => p.StartsWith(at + ","));
		Assert.Contains(parts, p => p.EndsWith(",(first line)") && int.Parse(p.Split(',')[0]) > at + 45000);

		// Feeding the export to VoiceoverControl shows that it reads the same format: positions
		// come back sorted and texts keep the export order.
		VoiceoverControl.myScript.storylines[0].entries[0].subtitleString = export;
		VoiceoverControl.PlayEntry(0, 0);
		int[] read = VoiceoverControl.subtitles.Select(s => s.position).ToArray();
		Assert.Equal(read.OrderBy(p => p), read);
		Assert.Equal(parts.Select(p => p.Substring(p.IndexOf(',') + 1)), VoiceoverControl.subtitles.Select(s => s.text));

		Press("Delete");                        // the selected mark goes
		Assert.DoesNotContain("(first line)", Captured(() => Press("E")));
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void KongregateCallbackSetsTheUserAndDemoAchievementsGoToIt()
	{
		WriteSave("{\"shownStartupBird\":1}");
		Start("menu");
		Frames(2);
		var kong = (KongAPIControl)Object.FindObjectOfType(typeof(KongAPIControl));
		// The argument holds user id, name and auth token separated by '|', as the three asserts
		// read them.
		kong.OnKongregateAPILoaded("4021|zeta_b|a1b2c3");   // the page's SendMessage
		Assert.True(KongAPIControl.isKongregate);
		Assert.Equal(4021, kong.userId);
		Assert.Equal("zeta_b", KongAPIControl.username);
		Assert.Equal("a1b2c3", kong.gameAuthToken);
		Engine.LoadScene("congrats");
		Frames(2);
		Assert.Same(kong, Object.FindObjectOfType(typeof(KongAPIControl)));

		AlphaVersionControl.demoVersion = true;
		// The finally resets the statics this test changes, so later tests see the demo flag off
		// and the Guest user again.
		try
		{
			Assert.Contains("ExternalCall: kongregate.stats.submit(OPERATION_3, 1)", Captured(() => SteamAPIControl.UnlockAchievement("OPERATION_3")));
		}
		finally { AlphaVersionControl.demoVersion = false; KongAPIControl.isKongregate = false; KongAPIControl.username = "Guest"; }
		Assert.Null(Engine.lastException);
	}

	[Fact]
	public void StoredVideoSettingsApplyInEachSceneAndMTogglesFullScreen()
	{
		// The preset is stored before Start, so the scene start must apply it: preset 0 means no
		// pixel lights, no shadows, VertexLit and SSAO off.
		PlayerPrefs.SetInt("video_preset", 0);
		PlayerPrefs.Save();
		Start("game");
		Frames(2);
		var ssao = Camera.main.GetComponent<SSAOEffectDepthCutoff>();
		Assert.Equal(0, QualitySettings.pixelLightCount);
		Assert.Equal(RenderingPath.VertexLit, Camera.main.renderingPath);
		Assert.Equal(LightShadows.None, VideoOptionsControl.shadowLight.shadows);
		Assert.False(ssao.enabled);

		PlayerPrefs.SetInt("video_preset", 3);  // as the options menu stores a preset
		PlayerPrefs.Save();
		Start("game");
		Frames(2);
		ssao = Camera.main.GetComponent<SSAOEffectDepthCutoff>();
		Assert.Equal(3, QualitySettings.pixelLightCount);
		Assert.Equal(RenderingPath.DeferredLighting, Camera.main.renderingPath);
		Assert.Equal(LightShadows.Soft, VideoOptionsControl.shadowLight.shadows);
		Assert.Equal(4, QualitySettings.antiAliasing);
		Assert.True(ssao.enabled);

		bool full = Screen.fullScreen;
		// Each M press flips fullscreen once, so two presses restore the starting state.
		Press("M");
		Assert.Equal(!full, Screen.fullScreen);
		Press("M");
		Assert.Equal(full, Screen.fullScreen);
		Assert.Null(Engine.lastException);
	}
}
