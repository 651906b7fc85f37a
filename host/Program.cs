// The host example: does the engine's part. It starts the named scene (default "menu") with the
// current folder (or --data DIR) as Application.dataPath, then runs frames from commands typed on
// standard input, one a line, until the input ends, `quit`, or Application.Quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string scene = "menu";
		string data = Directory.GetCurrentDirectory();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--help" || args[i] == "-h")
			{
				Console.WriteLine("usage: dotnet run --project host -- [scene] [--data DIR]");
				Console.WriteLine("scenes: " + string.Join(", ", Scenes.Names));
				Console.WriteLine(HostCommands.Help);
				return 0;
			}
			else scene = args[i];
		}
		if (Array.IndexOf(Scenes.Names, scene) < 0)
		{
			Console.Error.WriteLine("unknown scene \"" + scene + "\"; scenes: " + string.Join(", ", Scenes.Names));
			return 2;
		}
		Directory.CreateDirectory(data);
		Engine.SceneLoaded += name => Console.WriteLine("[scene] " + name);
		Scenes.Start(scene, Path.GetFullPath(data));
		HostCommands.Run(Console.In, Console.Out);
		return 0;
	}
}

/// <summary>The typed commands, the frame loop and the printouts (screen, status, map). Tests can
/// call Execute line by line, or Screen/Status/Map directly after running frames.</summary>
public static class HostCommands
{
	public const string Help =
		"commands: frames N | hold KEY[+KEY...] N | press KEY | mouse DX DY | screen | status | map | quit";

	/// <summary>Runs commands until the input ends, `quit`, or Application.Quit.</summary>
	public static void Run(TextReader input, TextWriter output)
	{
		string line;
		while (!Engine.quit && (line = input.ReadLine()) != null)
		{
			if (!Execute(line, output)) break;
		}
		if (Engine.quit) output.WriteLine("[quit] Application.Quit");
		output.Flush();
	}

	/// <summary>Runs one command line. Returns false when the run should end.</summary>
	public static bool Execute(string line, TextWriter output)
	{
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return true;
		try
		{
			switch (w[0].ToLowerInvariant())
			{
				case "frames":
					Frames(w.Length > 1 ? int.Parse(w[1]) : 1);
					break;
				case "hold":
					if (w.Length < 2) throw new FormatException("hold KEY[+KEY...] N");
					Hold(ParseKeys(w[1]), w.Length > 2 ? int.Parse(w[2]) : 1);
					break;
				case "press":
					if (w.Length < 2) throw new FormatException("press KEY");
					Press(ParseKeys(w[1]));
					break;
				case "mouse":
					if (w.Length < 3) throw new FormatException("mouse DX DY");
					Input.MoveMouse(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture));
					break;
				case "screen": output.Write(Screen()); break;
				case "status": output.Write(Status()); break;
				case "map": output.Write(Map()); break;
				case "quit": return false;
				case "help": output.WriteLine(Help); break;
				default: output.WriteLine("? unknown command: " + line.Trim() + "  (" + Help + ")"); break;
			}
		}
		catch (FormatException e) { output.WriteLine("? " + e.Message); }
		catch (ArgumentException e) { output.WriteLine("? " + e.Message); }
		output.Flush();
		return !Engine.quit;
	}

	/// <summary>Runs n frames, stopping early if the game quits.</summary>
	public static void Frames(int n)
	{
		for (int i = 0; i < n && !Engine.quit; i++) Engine.Frame();
	}

	/// <summary>Holds the keys for n frames, then releases them.</summary>
	public static void Hold(List<KeyCode> keys, int n)
	{
		Input.SetHeldKeys(keys);
		Frames(n);
		Input.SetHeldKeys(new KeyCode[0]);
	}

	/// <summary>Holds the keys one frame, then runs one frame with them released.</summary>
	public static void Press(List<KeyCode> keys)
	{
		Hold(keys, 1);
		Frames(1);
	}

	public static List<KeyCode> ParseKeys(string spec)
	{
		var keys = new List<KeyCode>();
		foreach (string name in spec.Split('+'))
		{
			if (name.Length == 0) continue;
			KeyCode k;
			// A digit is the number key (Enum.TryParse would take "1" as the value 1, no key at all).
			if (!(name.Length == 1 && char.IsDigit(name[0]) && Enum.TryParse("Alpha" + name, true, out k)) && !Enum.TryParse(name, true, out k))
				throw new ArgumentException("unknown key \"" + name + "\" (KeyCode names: Space, LeftShift, W, A, S, D, Mouse0, Escape, Return, UpArrow...)");
			keys.Add(k);
		}
		return keys;
	}

	/// <summary>The text drawn this frame: GUI labels and boxes, then the visible blindGUI texts,
	/// with the selected menu button marked "> ".</summary>
	public static string Screen()
	{
		var sb = new StringBuilder();
		sb.AppendLine("--- screen: " + Application.loadedLevelName + ", frame " + Time.frameCount
			+ (TransitionControl.transitionAlpha > 0 ? ", fade " + TransitionControl.transitionAlpha.ToString("0.00", CultureInfo.InvariantCulture) : ""));
		foreach (string t in GUI.drawnText)
			if (!string.IsNullOrEmpty(t)) sb.AppendLine("  " + t.Replace("\n", "\n  "));
		blindGUITexturedContainer selected = MenuControllerControl.GetSelected();
		var texts = blindGUI.VisibleTextElements();
		// The selected button's label is its text child; a selected slider bar is marked by its row.
		bool labelled = selected != null && texts.Exists(e => selected.IsLabelledBy(e));
		blindGUIParentElement row = selected != null && !labelled ? selected.ParentElement() : null;
		bool marked = false;
		foreach (blindGUIParentElement e in texts)
		{
			string t = e.ShownText();
			if (string.IsNullOrEmpty(t)) continue;
			// A checkbox (toggle button) shows its state before its label.
			blindGUIButton toggle = e.ParentElement() as blindGUIButton;
			if (toggle != null && toggle.m_toggle) t = (toggle.m_pushed ? "[x] " : "[ ] ") + t;
			bool mark = !marked && selected != null && (labelled ? selected.IsLabelledBy(e) : row != null && row.IsLabelledBy(e));
			marked |= mark;
			sb.AppendLine((mark ? "> " : "  ") + t.Replace("\n", "\n  "));
		}
		sb.AppendLine("---");
		return sb.ToString();
	}

	/// <summary>Scene, level status (with a challenge's or custom level's title), hero tile, health, score, inventory with charges.</summary>
	public static string Status()
	{
		var sb = new StringBuilder();
		var inv = CultureInfo.InvariantCulture;
		sb.AppendLine("scene: " + Application.loadedLevelName);
		if (Application.loadedLevelName == "game" && GodControl.map != null)
		{
			bool titled = (LevelControl.gameType == "single" || LevelControl.gameType == "challenge") && ChallengeControl.selectedChallenge != null;
			sb.AppendLine("level: " + GodControl.levelStatus + " (" + LevelControl.gameType + (titled ? " \"" + ChallengeControl.selectedChallenge.title + "\"" : "") + ", " + GodControl.levelWidth + "x" + GodControl.levelHeight
				+ (GodControl.endingLevel != 0 ? ", ending level " + GodControl.endingLevel : "") + ", objective " + GodControl.objective
				+ (GodControl.objectiveComplete ? " done" : "") + ")");
			var hero = GodControl.staticHero;
			if (hero != null)
			{
				Vector3 p = hero.transform.position;
				sb.AppendLine("hero: tile (" + Mathf.FloorToInt(p.x) + ", " + Mathf.FloorToInt(p.z) + ")"
					+ (PlayerControl.spawned ? " spawned" : " waiting at the elevator")
					+ (PlayerControl.crouching ? ", crouching" : "") + (PlayerControl.dead ? ", dead" : ""));
			}
			sb.AppendLine("health: " + PlayerControl.health.ToString("0.##", inv));
			sb.AppendLine("food: " + GodControl.stolenObstacles + " of " + GodControl.totalObstacles);
		}
		if (LevelControl.cCampaign != null)
			sb.AppendLine("score: " + LevelControl.cCampaign.score.ToString("0.##", inv) + " (multiplier " + LevelControl.cCampaign.multiplier.ToString("0.##", inv) + ")");
		if (PlayerControl.inventory != null)
		{
			var items = new List<string>();
			for (int i = 0; i < PlayerControl.inventory.Count; i++)
			{
				var g = PlayerControl.inventory[i];
				items.Add((i == PlayerControl.selectedGadget ? "*" : "") + g.type + " " + g.charge.ToString("0", inv) + "/" + g.maxCharge.ToString("0", inv));
			}
			sb.AppendLine("inventory: [" + string.Join(", ", items) + "] (" + PlayerControl.inventorySlots + " slots)");
		}
		// What the speakers would play: the music stems (clip and volume) and the voiceover.
		var music = (MusicControl)UnityEngine.Object.FindObjectOfType(typeof(MusicControl));
		if (music != null)
		{
			var stems = new List<string>();
			foreach (AudioSource a in music.GetComponentsInChildren<AudioSource>())
				if (a.isPlaying && a.clip != null) stems.Add(a.clip.name + " " + a.volume.ToString("0.00", inv));
			sb.AppendLine("music: [" + string.Join(", ", stems) + "] (intensity " + MusicControl.intensity.ToString("0.00", inv) + ")");
		}
		if (VoiceoverControl.playing && VoiceoverControl.myScript != null && VoiceoverControl.myScript.audioSource.clip != null)
			sb.AppendLine("voiceover: " + VoiceoverControl.myScript.audioSource.clip.name);
		// What the display would be set to.
		sb.AppendLine("video: " + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height + (UnityEngine.Screen.fullScreen ? " full screen" : " windowed")
			+ ", pixel lights " + QualitySettings.pixelLightCount + ", shadows " + (VideoOptionsControl.shadowLight != null ? VideoOptionsControl.shadowLight.shadows.ToString() : "-")
			+ ", antialiasing " + QualitySettings.antiAliasing + ", SSAO " + (VideoOptionsControl.SSAO ? "on" : "off")
			+ ", vsync " + QualitySettings.vSyncCount + ", anisotropic " + QualitySettings.anisotropicFiltering);
		return sb.ToString();
	}

	static readonly Dictionary<string, char> tileChars = new Dictionary<string, char> {
		{ "air", '.' }, { "outside", ' ' }, { "permawall", '#' }, { "low wall", 'o' }, { "high wall", 'O' },
		{ "double wall", '8' }, { "gadget", 'g' }, { "health", '+' }, { "inventory", 'u' }, { "scanner", 'u' },
		{ "multiplier", 'u' }, { "sequence", 's' }, { "door", 'd' }, { "enemy", 'e' }, { "gate", '|' },
		{ "key", 'k' }, { "player", 'b' }, { "trap", 't' }, { "roomless", 'r' } };

	public const string MapLegend = "@ hero  E elevator  G guard  T thief  L laser  B boss  . floor  # wall  o/O low/high furniture  8 stacked  g gadget  + health  u upgrade  s pad  | gate  b block";

	/// <summary>GodControl.map, one character a tile, +z up; the hero, elevator and enemies marked.</summary>
	public static string Map()
	{
		var map = GodControl.map;
		if (Application.loadedLevelName != "game" || map == null) return "(no level map in scene " + Application.loadedLevelName + ")\n";
		int w = map.GetLength(0), h = map.GetLength(1);
		var grid = new char[w, h];
		for (int x = 0; x < w; x++)
			for (int y = 0; y < h; y++)
			{
				string t = map[x, y];
				char c;
				grid[x, y] = t == null ? '?' : tileChars.TryGetValue(t, out c) ? c : t[0];
			}
		Mark(grid, GodControl.heroSpawnPosition.x, GodControl.heroSpawnPosition.y, 'E');
		if (GodControl.sequenceTargets != null)
			foreach (Transform pad in GodControl.sequenceTargets)
				if (pad != null) Mark(grid, pad.position.x, pad.position.z, 's');
		if (GodControl.enemies != null)
			foreach (Transform e in GodControl.enemies)
			{
				if (e == null) continue;
				char c = e.tag == "Guard" ? 'G' : e.tag == "Thief" ? 'T' : e.tag == "Laser" ? 'L' : 'X';
				Mark(grid, e.position.x, e.position.z, c);
			}
		if (GodControl.cBoss != null)
		{
			// The boss covers the 2x2 tiles around its position.
			Vector3 b = GodControl.cBoss.transform.position;
			for (int dx = -1; dx <= 0; dx++)
				for (int dz = -1; dz <= 0; dz++) Mark(grid, b.x + dx + 0.5f, b.z + dz + 0.5f, 'B');
		}
		if (GodControl.staticHero != null)
			Mark(grid, GodControl.staticHero.transform.position.x, GodControl.staticHero.transform.position.z, '@');
		var sb = new StringBuilder();
		for (int y = h - 1; y >= 0; y--)
		{
			for (int x = 0; x < w; x++) sb.Append(grid[x, y]);
			sb.AppendLine();
		}
		sb.AppendLine(MapLegend);
		return sb.ToString();
	}

	static void Mark(char[,] grid, float x, float z, char c)
	{
		int ix = Mathf.FloorToInt(x), iz = Mathf.FloorToInt(z);
		if (ix >= 0 && iz >= 0 && ix < grid.GetLength(0) && iz < grid.GetLength(1)) grid[ix, iz] = c;
	}
}
