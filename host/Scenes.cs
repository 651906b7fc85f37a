// The scene builders: what Unity would load from each scene file, built in code with blank art.
// Scenes.RegisterAll() registers one builder per scene name with the engine stand-in, so that
// Engine.LoadScene and Application.LoadLevel reach them.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Scenes
{
	/// <summary>Every scene name the code loads, plus the subtitle authoring tool.</summary>
	public static readonly string[] Names = { "menu", "game", "intermission", "stats", "ending", "congrats", "little bird", "yfyiar", SubtitleTool };
	public const string SubtitleTool = "subtitle utility";

	static readonly List<GameObject> made = new List<GameObject>();
	static bool registered;

	/// <summary>Registers every builder with the engine stand-in (once).</summary>
	public static void RegisterAll()
	{
		if (registered) return;
		registered = true;
		Register("menu", BuildMenu);
		Register("game", BuildGame);
		Register("intermission", BuildIntermission);
		Register("stats", BuildStats);
		Register("ending", BuildEnding);
		Register("congrats", BuildCongrats);
		Register("little bird", BuildLittleBird);
		Register("yfyiar", BuildTrophies);
		Register(SubtitleTool, BuildSubtitleUtility);
	}

	static void Register(string name, Action build)
	{
		Engine.RegisterScene(name, () =>
		{
			made.Clear();
			build();
			Placeholders.Fill(made);
			made.Clear();
		});
	}

	/// <summary>Sets the data folder (where the save file lives), registers the builders and loads
	/// the scene now, as the engine does at start.</summary>
	public static void Start(string scene, string dataPath)
	{
		if (dataPath != null) Application.dataPath = dataPath;
		RegisterAll();
		Engine.LoadScene(scene);
	}

	// ---------------------------------------------------------------- object helpers

	/// <summary>A scene object.</summary>
	public static GameObject Obj(string name, GameObject parent = null, string tag = null, int layer = 0)
	{
		var go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
		}
		if (tag != null) go.tag = tag;
		go.layer = layer;
		made.Add(go);
		return go;
	}

	/// <summary>A child at a local position (scene object or part of a prefab, like its parent).</summary>
	public static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0, string tag = null, int layer = -1)
	{
		var go = Obj(name, parent, tag, layer < 0 ? parent.layer : layer);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>A prefab: an object outside the scene, cloned by Instantiate.</summary>
	public static GameObject Prefab(string name, string tag = null, int layer = 0)
	{
		var go = Engine.CreatePrefab(name);
		if (tag != null) go.tag = tag;
		go.layer = layer;
		made.Add(go);
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>Blank art: a quad mesh and a renderer with a blank material.</summary>
	public static MeshRenderer Visual(GameObject go)
	{
		var mf = go.GetComponent<MeshFilter>() ?? go.AddComponent<MeshFilter>();
		mf.sharedMesh = Placeholders.QuadMesh();
		var mr = go.AddComponent<MeshRenderer>();
		mr.sharedMaterial = Placeholders.BlankMaterial();
		return mr;
	}

	public static BoxCollider Box(GameObject go, Vector3 size, Vector3 center)
	{
		var b = go.AddComponent<BoxCollider>();
		b.size = size;
		b.center = center;
		return b;
	}

	/// <summary>A blank prefab with a box collider on layer L, tagged T, with blank art.</summary>
	public static GameObject SolidPrefab(string name, Vector3 size, Vector3 center, int layer = 8, string tag = null)
	{
		var p = Prefab(name, tag, layer);
		Box(p, size, center);
		Visual(p);
		return p;
	}

	/// <summary>An effect prefab: a particle system with its renderer, gone after a second.</summary>
	public static GameObject EffectPrefab(string name, bool selfDestroy = true)
	{
		var p = Prefab(name);
		Add<ParticleSystem>(p);
		Visual(p);
		if (selfDestroy) Add<FlashKiller>(p).timer = 60;
		return p;
	}

	public static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }

	// ---------------------------------------------------------------- shared scene parts

	static GameObject kongObject;

	/// <summary>The objects that persist across loads, made only if they don't exist yet: the
	/// first scene makes them, and every builder calls this first, so any scene can be the first.</summary>
	public static void EnsurePersistent()
	{
		if (JSONPlayerPrefs.instance == null) Add<JSONPlayerPrefs>(Obj("JSON Player Prefs"));
		if (!MusicControl.hasSpawned)
		{
			var music = Add<MusicControl>(Obj("Music"));
			var track = Prefab("Music Track");
			var src = Add<AudioSource>(track);
			src.loop = true;
			music.trackPrefab = track;
			music.statusBuffer = 1;
			music.stems = new List<MusicStem>();
			foreach (var tag in new[] { "sneak", "caution", "engage" })
				for (int i = 1; i <= 3; i++) music.stems.Add(Stem(tag + " " + i, tag));
			music.bossStems = new List<MusicStem> { Stem("boss sneak", "sneak"), Stem("boss caution", "caution"), Stem("boss engage", "engage") };
		}
		if (VoiceoverControl.myScript == null)
		{
			var vo = Add<VoiceoverControl>(Obj("Voiceover"));
			vo.audioSource = Add<AudioSource>(vo.gameObject);
			vo.timColor = new Color(0.6f, 0.8f, 1f);
			vo.bethColor = new Color(1f, 0.7f, 0.6f);
			vo.storylines = new Storyline[8];
			for (int s = 0; s < vo.storylines.Length; s++)
			{
				var line = new Storyline { name = "Storyline " + (s + 1), entries = new StoryEntry[6] };
				for (int e = 0; e < line.entries.Length; e++)
					line.entries[e] = new StoryEntry
					{
						name = "Entry " + (e + 1),
						audioClip = Placeholders.SilentClip("story " + (s + 1) + "." + (e + 1), 2f),
						subtitleString = "0,(story " + (s + 1) + ", entry " + (e + 1) + ")",
					};
				vo.storylines[s] = line;
			}
		}
		if (kongObject == null)
		{
			kongObject = Obj("Kongregate API");
			Add<KongAPIControl>(kongObject);
		}
		if (SteamAPIControl.instance == null) Add<SteamAPIControl>(Obj("Steam API"));
	}

	static MusicStem Stem(string name, string tag)
	{
		return new MusicStem { name = name, audioClip = Placeholders.SilentClip(name, 4f), blacklist = new List<string>(), tags = new List<string> { tag } };
	}

	/// <summary>The main camera (tagged MainCamera), as every scene has.</summary>
	public static GameObject MainCamera(Vector3 position)
	{
		var cam = Obj("Main Camera", null, "MainCamera");
		cam.transform.position = position;
		Add<Camera>(cam);
		return cam;
	}

	/// <summary>A blindGUI layer object.</summary>
	public static blindGUILayer Layer(string name, GameObject parent = null, string tag = null)
	{
		return Add<blindGUILayer>(Obj(name, parent, tag));
	}

	/// <summary>A blindGUI text element.</summary>
	public static blindGUIText Text(string name, GameObject parent, string text, float x = 0, float y = 0)
	{
		var t = Add<blindGUIText>(Child(parent, name));
		t.m_text = text;
		t.m_offset = new Vector2(x, y);
		return t;
	}

	/// <summary>A blindGUI button with its label as a blindGUIText child.</summary>
	public static blindGUIButton Button(string name, GameObject parent, string label, float x = 0, float y = 0)
	{
		var b = Add<blindGUIButton>(Child(parent, name));
		b.m_offset = new Vector2(x, y);
		Text(name + " Label", b.gameObject, label);
		return b;
	}

	/// <summary>The TransitionControl every scene has (fade, loading text, scene changes).</summary>
	public static TransitionControl Transition()
	{
		var t = Add<TransitionControl>(Obj("Transition"));
		t.transitionSpeed = 1.5f;
		return t;
	}
}
