// The menu scene and the small scenes: intermission, stats, ending, congrats, "little bird",
// yfyiar (trophies) and the subtitle authoring tool. JOBS-MENU.md section 1 lists what each holds.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>What every scene has: the persistent objects, a main camera, the options back-ends
	/// (video, audio, key bindings) and the transition.</summary>
	static GameObject Common(Vector3 cameraPosition)
	{
		EnsurePersistent();
		var cam = MainCamera(cameraPosition);
		Add<AudioListener>(cam);
		Add<VideoOptionsControl>(Obj("Video Options"));
		var options = Obj("Options");
		Add<AudioOptionsControl>(options);
		Add<ControllerControl>(options);
		return cam;
	}

	static readonly string[] mainButtons = { "Campaign", "Operations", "Challenges", "Custom Level", "Story", "Options", "Credits", "Quit", "Full Game" };

	static void BuildMenu()
	{
		Common(V(0, 1, -10));
		Tutorial();
		Transition();
		Add<MenuControllerControl>(Obj("Menu Controller"));
		// The hero's script: outside the game it only draws "Cheat mode active" once the code is typed.
		Add<PlayerControl>(Obj("Hero"));
		var level = Add<LevelControl>(Obj("Level Control"));

		var container = Layer("Menu Container");
		var menu = Add<blindMenuControl>(Obj("Menu"));
		menu.menuContainer = container;
		menu.levelScript = level;
		menu.menuTimeScale = 1.5f;
		menu.menuAnimationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		menu.incompleteChallengeColor = new Color(0.6f, 0.6f, 0.6f);
		menu.incompleteOperationColor = new Color(1f, 0.8f, 0.4f);
		menu.unavailableChallengeColor = new Color(0.4f, 0.4f, 0.4f);
		// Anchors follow the code's offsets: the title drops in from above (Top, y -200 to 10),
		// buttons rise from below (BottomLeft, y -150 up to their row) and leave to the left.
		menu.titleBar = Text("Title Bar", container.gameObject, "", 0, -200);
		menu.titleBar.m_anchor = blindGUIAnchor.Top;
		menu.demoDisplay = Text("Demo Display", container.gameObject, "Demo", 0, 60);
		menu.demoDisplay.m_anchor = blindGUIAnchor.Bottom;
		menu.demoDisplay.m_alpha = 0;

		menu.menuButtons = new blindGUIButton[mainButtons.Length];
		for (int i = 0; i < mainButtons.Length; i++)
		{
			menu.menuButtons[i] = Button(mainButtons[i] + " Button", container.gameObject, mainButtons[i], 20, -150);
			menu.menuButtons[i].m_anchor = blindGUIAnchor.BottomLeft;
		}
		menu.campaignButton = menu.menuButtons[0];
		menu.operationsButton = menu.menuButtons[1];
		menu.challengesButton = menu.menuButtons[2];
		menu.customButton = menu.menuButtons[3];
		menu.storyButton = menu.menuButtons[4];
		menu.optionsButton = menu.menuButtons[5];
		menu.creditsButton = menu.menuButtons[6];
		menu.quitButton = menu.menuButtons[7];
		menu.fullGameButton = menu.menuButtons[8];
		menu.backButton = Button("Back Button", container.gameObject, "Back", 0, -100);
		menu.backButton.m_anchor = blindGUIAnchor.BottomLeft;

		menu.subMenuLayer = Layer("Sub Menu Layer", container.gameObject).transform;

		// The custom level overlay: hidden (alpha 0) until the custom menu fades it in.
		var custom = Layer("Custom Level Layer", container.gameObject);
		custom.m_alpha = 0;
		menu.customLevelLayer = custom;
		var cg = custom.gameObject;
		menu.titleBox = Add<blindGUITextField>(Child(cg, "Title Box"));
		menu.titleBox.m_offset = new Vector2(1300, 150);
		menu.infiniteChargeBox = Toggle(cg, "Infinite Charge", 1300, 700);
		menu.infiniteSprintBox = Toggle(cg, "Infinite Sprint", 1300, 750);
		menu.infiniteScannerBox = Toggle(cg, "Infinite Scanner", 1300, 800);
		menu.enemySelectButton = Button("Enemy Select Button", cg, "Enemies", 1300, 250);
		menu.enemySelectText = Text("Enemy Select Text", cg, "", 1450, 250);
		menu.itemSelectButton = Button("Item Select Button", cg, "Items", 1300, 350);
		menu.itemSelectText = Text("Item Select Text", cg, "", 1450, 350);
		menu.enemyPickerPrefab = Picker("Enemy Picker", false);
		menu.itemPickerPrefab = Picker("Item Picker", true);

		// Sub-menu items the menu instantiates and fills in.
		menu.titleSubItemPrefab = TextPrefab("Title Sub Item");
		menu.textSubItemPrefab = TextPrefab("Text Sub Item");
		menu.talreNexSubItemPrefab = TextPrefab("Talre Nex Sub Item");
		var row = TextPrefab("Challenge Sub Item");
		Add<blindGUIButton>(Child(row, "Challenge List Button"));
		menu.challengeSubItemPrefab = row;
		var go = Prefab("Button Sub Item");
		Add<blindGUIButton>(go).m_anchor = blindGUIAnchor.Bottom;
		Add<blindGUIText>(Child(go, "Button Sub Item Label")).m_text = "Go!";
		menu.buttonSubItemPrefab = go;
		menu.sliderSubItemPrefab = SliderPrefab();
		menu.challengePopupPrefab = Popup("Challenge Popup");
		menu.operationPopupPrefab = Popup("Operation Popup");
		// The options menu and the story window build their own rows (roots without a blindGUI
		// element, so the rows are laid out in the menu container's frame).
		var optionsMenu = Prefab("Options Menu");
		Add<OptionsMenuControl>(optionsMenu);
		menu.optionsMenu = optionsMenu;
		var stories = Prefab("Story Window");
		Add<StoryWindowControl>(stories);
		menu.storyWindow = stories;
	}

	static blindGUIButton Toggle(GameObject parent, string label, float x, float y)
	{
		var b = Button(label + " Box", parent, label, x, y);
		b.m_toggle = true;
		return b;
	}

	/// <summary>A sub-menu item: a text rising from below the screen (Bottom anchor).</summary>
	static GameObject TextPrefab(string name)
	{
		var p = Prefab(name);
		Add<blindGUIText>(p).m_anchor = blindGUIAnchor.Bottom;
		return p;
	}

	/// <summary>A custom level picker: PickerControl builds its own rows (root without a blindGUI element).</summary>
	static GameObject Picker(string name, bool items)
	{
		var p = Prefab(name);
		Add<PickerControl>(p).itemPicker = items;
		return p;
	}

	/// <summary>A slider row: a root element the menu moves (Bottom anchor, like every row) with
	/// SliderControl, a title and a value, and the bar (300 wide) with its handle.</summary>
	static GameObject SliderPrefab()
	{
		var p = Prefab("Slider Sub Item");
		Add<blindGUITexturedContainer>(p).m_anchor = blindGUIAnchor.Bottom;
		var s = Add<SliderControl>(p);
		s.titleDisplay = Add<blindGUIText>(Child(p, "Slider Title"));
		s.titleDisplay.m_anchor = blindGUIAnchor.Center;
		s.titleDisplay.m_offset = new Vector2(-300, 0);
		s.valueDisplay = Add<blindGUIText>(Child(p, "Slider Value"));
		s.valueDisplay.m_anchor = blindGUIAnchor.Center;
		s.valueDisplay.m_offset = new Vector2(250, 0);
		s.barDisplay = Add<blindGUITexturedContainer>(Child(p, "Slider Bar"));
		s.barDisplay.m_anchor = blindGUIAnchor.Center;
		s.handle = Add<blindGUIButton>(Child(s.barDisplay.gameObject, "Slider Handle"));
		s.handle.m_anchor = blindGUIAnchor.Center;
		return p;
	}

	/// <summary>A challenge or operation popup: ChallengePopupControl on a container that spans
	/// from the clicked row up 320, an info text and one play button.</summary>
	static GameObject Popup(string name)
	{
		var p = Prefab(name);
		Add<blindGUITexturedContainer>(p).m_anchor = blindGUIAnchor.Bottom;
		var popup = Add<ChallengePopupControl>(p);
		popup.infoDisplay = Add<blindGUIText>(Child(p, name + " Info"));
		popup.infoDisplay.m_anchor = blindGUIAnchor.Center;
		popup.infoDisplay.m_offset = new Vector2(0, -250);
		var play = Add<blindGUIButton>(Child(p, name + " Play Button"));
		play.m_anchor = blindGUIAnchor.Center;
		play.m_offset = new Vector2(0, -60);
		Add<blindGUIText>(Child(play.gameObject, "Play Label")).m_text = "Play";
		return p;
	}

	/// <summary>Placeholder art for a scene whose script draws nothing: a centred caption.</summary>
	static void Caption(string text)
	{
		Text("Caption", Layer("Caption Layer").gameObject, text).m_anchor = blindGUIAnchor.Center;
	}

	static void BuildIntermission()
	{
		Common(V(0, 1, -10));
		Transition();
		Add<IntermissionControl>(Obj("Intermission"));
	}

	// "stats" and "ending" have no script of their own in src: any key goes back to the menu.
	static void BuildStats()
	{
		Common(V(0, 1, -10));
		Transition();
		Add<CongratsControl>(Obj("Stats"));
		Caption("(stats: press any key)");
	}

	static void BuildEnding()
	{
		Common(V(0, 1, -10));
		Transition();
		Add<CongratsControl>(Obj("Ending"));
		Caption("(ending: press any key)");
	}

	static void BuildCongrats()
	{
		Common(V(0, 1, -10));
		Transition();
		Add<CongratsControl>(Obj("Congrats"));
		Caption("(congratulations: press any key)");
	}

	static void BuildLittleBird()
	{
		Common(V(0, 1, -10));
		Transition();
		Add<LittleBirdControl>(Obj("Little Bird"));
		Caption("(a little bird: press any key)");
	}

	/// <summary>yfyiar: a camera panning between trophy plaques (at least three shots).</summary>
	static void BuildTrophies()
	{
		var cam = Common(V(0, 2, -6));
		Transition();
		var trophy = Obj("Trophy");
		var plaques = new Renderer[3];
		for (int i = 0; i < plaques.Length; i++) plaques[i] = Visual(Child(trophy, "Plaque " + (i + 1), i - 1, 1, 0));
		var ts = Add<TrophyControl>(trophy);
		ts.plaques = plaques;
		var tc = Add<TrophyCameraControl>(cam);
		tc.trophyScript = ts;
		tc.startPositions = new[] { V(-3, 2, -6), V(3, 2, -6), V(0, 4, -5), V(0, 1, -3) };
		tc.endPositions = new[] { V(3, 2, -6), V(-3, 2, -6), V(0, 2, -4), V(0, 1, -2) };
		tc.startRotations = new[] { V(10, 20, 0), V(10, -20, 0), V(30, 0, 0), V(0, 0, 0) };
		tc.endRotations = new[] { V(10, -20, 0), V(10, 20, 0), V(15, 0, 0), V(0, 10, 0) };
		Caption("(trophies: press any key)");
	}

	/// <summary>The subtitle authoring tool: a clip, marks on a track (layer-8 colliders, picked by
	/// mouse raycast), a scrubber.</summary>
	static void BuildSubtitleUtility()
	{
		Common(V(0, 0, -10));
		var tool = Obj("Subtitle Utility");
		var su = Add<SubtitleUtility>(tool);
		su.audioSource = Add<AudioSource>(tool);
		su.audioSource.clip = Placeholders.SilentClip("subtitle track", 10f);
		var mark = SolidPrefab("Track Mark", V(0.2f, 1, 0.2f), Vector3.zero, 8);
		su.trackMarkPrefab = mark;
		var scrubber = Obj("Scrubber");
		Visual(scrubber);
		su.scrubber = scrubber.transform;
		su.subtitles = new List<Subtitle> {
			new Subtitle { position = 0, text = "Tim:" },
			new Subtitle { position = 44100, text = "(first line)" },
			new Subtitle { position = 176400, text = "(second line)" },
		};
	}
}
