// The "game" scene: the God object (GodControl, StoryWindowControl) with its prefabs, the camera,
// the HUD, the tutorial tooltips, the transition, and the objects loaded through Resources.
// JOBS-GAME.md section 2 lists what the code expects on each; SCENES.md what the new classes need.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// Layers the code uses: 8 furniture and walls (eaten, solid), 9 exterior, 14 blocks guard sight,
	// 15 ground for the hero art, 16 the hero (15-16 and 16-17 do not collide).
	const int Solid = 8, Exterior = 9, SightBlock = 14, Ground = 15, HeroLayer = 16, EnemyLayer = 17;

	static void BuildGame()
	{
		EnsurePersistent();
		RegisterResources();

		var cam = MainCamera(V(8, 14, -6));
		cam.transform.eulerAngles = V(55, 0, 0);
		Add<SSAOEffectDepthCutoff>(cam);
		var camScript = Add<CameraControl>(cam);
		camScript.cam = cam.GetComponent<Camera>();
		camScript.bossCam = Add<Camera>(Child(cam, "Boss Camera"));
		camScript.fpsCam = Add<Camera>(Child(cam, "FPS Camera"));
		var listener = Obj("Audio Listener");
		Add<AudioListener>(listener);
		Add<AudioListenerControl>(listener).myAudioListener = listener.GetComponent<AudioListener>();

		var sun = Obj("Directional Light", null, "ShadowLight");
		Add<Light>(sun);
		sun.transform.eulerAngles = V(50, 30, 0);

		// Awake order (the engine calls Awake in the order the builder added components):
		// JSONPlayerPrefs (above), then the options, tutorial and transition, then GodControl.
		Add<VideoOptionsControl>(Obj("Video Options"));
		var options = Obj("Options");
		Add<AudioOptionsControl>(options);
		Add<ControllerControl>(options);
		Tutorial();
		Transition();
		Add<TeleportFlashControl>(Obj("Teleport Flash")).fadeSpeed = 2;

		// MenuControllerControl: the Konami code and the pause check read it in the game too.
		Add<MenuControllerControl>(Obj("Menu Controller"));
		var hud = Layer("HUD", null, "HUD");
		Add<InterfaceControl>(hud.gameObject);

		var level = Add<LevelControl>(Obj("Level Control"));
		var wallpaper = Wallpaper();

		var pathObj = Obj("Pathfinding");
		var path = Add<Pathfinding>(pathObj);
		var orb = Prefab("Path Orb");
		Add<PathOrbControl>(orb);
		path.orbPrefab = orb;

		var godObj = Obj("God", null, "God");
		Add<StoryWindowControl>(godObj);
		var god = Add<GodControl>(godObj);
		path.godScript = god;
		god.levelScript = level;
		god.cameraScript = camScript;
		god.cam = camScript.cam;
		WireGod(god, wallpaper);
	}

	static void Tutorial()
	{
		var tut = Add<TutorialControl>(Obj("Tutorial"));
		tut.tutorialLayer = Layer("Tutorial Layer");
		// Tooltip: a root holding a background (textured container) and a text; Tooltip.cs puts the
		// root under the tutorial layer and places both from the screen centre.
		var tip = Prefab("Tooltip");
		Add<blindGUITexturedContainer>(Child(tip, "Tooltip Background")).m_anchor = blindGUIAnchor.Center;
		Add<blindGUIText>(Child(tip, "Tooltip Text")).m_anchor = blindGUIAnchor.Center;
		tut.tooltipPrefab = tip;
		tut.tutorialBackgrounds = new Texture[] { Placeholders.BlankTexture(), Placeholders.BlankTexture() };
	}

	static WallpaperControl Wallpaper()
	{
		var w = Add<WallpaperControl>(Obj("Wallpaper"));
		w.renderTexture = Placeholders.BlankTexture(256, 256);
		w.permawallOriginalTexture = Placeholders.BlankTexture(64, 64);
		w.permawallTintedTexture = Placeholders.BlankTexture(64, 64);
		w.permawallTintedTexture2 = Placeholders.BlankTexture(64, 64);
		w.permawallTintedTexture3 = Placeholders.BlankTexture(64, 64);
		w.permawallMaterial = Placeholders.BlankMaterial();
		w.trimMinColor = new Color(0.3f, 0.3f, 0.3f);
		w.trimMaxColor = new Color(0.7f, 0.7f, 0.7f);
		return w;
	}

	static void WireGod(GodControl god, WallpaperControl wallpaper)
	{
		god.unlockedItems = new[] { "invisible+", "sprint+", "blocks+", "teleport+", "dig+", "hologram", "stun", "freebie+", "quickcharge+", "armor" };
		god.wallDoodadSpawnChance = 0.3f;
		god.bgDoodadSpawnChance = 0.3f;
		god.doodadSpawnChance = 0.5f;
		god.buildingSpread = 110;
		god.buildingWallHeight = 3.5f;
		god.trapMinRadius = 1.5f;
		god.trapMaxRadius = 3f;
		god.maxWallIterations = 100;
		god.healthPackValue = 0.5f;
		god.iconSize = 32;
		god.clusterVertTarget = 1000;

		// Textures TintPalette and PickFloorMaterial index: a square palette (swatches are read up to
		// x = 1000/1024 of its height) and 18 floors, as the three furniture sets pick 0-17.
		god.originalPalette = Placeholders.BlankTexture(64, 64);
		god.paletteTexture = Placeholders.BlankTexture(64, 64);
		god.floorTextures = new Texture2D[18];
		god.originalFloors = new Texture2D[18];
		god.floorNormals = new Texture2D[18];
		for (int i = 0; i < 18; i++)
		{
			god.floorTextures[i] = Placeholders.BlankTexture(8, 8);
			god.originalFloors[i] = Placeholders.BlankTexture(8, 8);
			god.floorNormals[i] = Placeholders.BlankTexture(8, 8);
		}

		// Ground around the building: tiles with "BG Doodad" marker children.
		god.groundTiles = new GameObject[3];
		for (int i = 0; i < god.groundTiles.Length; i++)
		{
			var tile = Prefab("Ground Tile " + i, null, Exterior);
			Visual(tile);
			Child(tile, "BG Doodad", 10, 0, 10, "BG Doodad");
			Child(tile, "BG Doodad", -10, 0, 5, "BG Doodad");
			god.groundTiles[i] = tile;
		}
		god.bgDoodads = new[] { VisualPrefab("Street Lamp"), VisualPrefab("Tree") };
		god.distantBuildingPrefabs = new[] { VisualPrefab("Distant Building", Exterior), VisualPrefab("Distant Tower", Exterior) };
		god.wallDoodads = new[] { VisualPrefab("Wall Clock"), VisualPrefab("Wall Painting") };
		god.doodads = new[] { Doodad("Vase", 0.3f), Doodad("Lamp", 0.25f) };
		god.smallDoodads = new[] { Doodad("Cup", 0.12f), Doodad("Book", 0.15f) };
		god.doodads2 = new[] { Doodad("Plant", 0.3f), Doodad("Radio", 0.25f) };
		god.smallDoodads2 = new[] { Doodad("Can", 0.12f), Doodad("Phone", 0.15f) };

		// Furniture: three sets of Obstacles (tile offsets, height 1 low / 2 high, value).
		god.allObstacles = Furniture(1);
		god.allObstacles2 = Furniture(2);
		god.allObstacles3 = Furniture(3);
		god.storyPedestal = Piece("Story Laptop", 1, 1, false, 0, new[] { new Vector2(0, 0) });

		// Permanent walls, five shapes for each of the three sets.
		god.permawallPrefab = Permawall("Permawall"); god.permawallLinePrefab = Permawall("Permawall Line");
		god.permawallCornerPrefab = Permawall("Permawall Corner"); god.permawallTPrefab = Permawall("Permawall T");
		god.permawallCrossPrefab = Permawall("Permawall Cross");
		god.permawallPrefab2 = Permawall("Permawall 2"); god.permawallLinePrefab2 = Permawall("Permawall Line 2");
		god.permawallCornerPrefab2 = Permawall("Permawall Corner 2"); god.permawallTPrefab2 = Permawall("Permawall T 2");
		god.permawallCrossPrefab2 = Permawall("Permawall Cross 2");
		god.permawallPrefab3 = Permawall("Permawall 3"); god.permawallLinePrefab3 = Permawall("Permawall Line 3");
		god.permawallCornerPrefab3 = Permawall("Permawall Corner 3"); god.permawallTPrefab3 = Permawall("Permawall T 3");
		god.permawallCrossPrefab3 = Permawall("Permawall Cross 3");

		// Floor and building shell.
		var floor = Prefab("Floor Tile");
		Visual(floor);
		Box(floor, V(1, 0.1f, 1), V(0, -0.05f, 0));
		floor.layer = Ground;
		god.floorPrefab = floor;
		god.ceilingPrefab = VisualPrefab("Ceiling Tile");
		var split = Prefab("Split Floor");
		var splitScript = Add<SplitFloorControl>(split);
		splitScript.floorPanels = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			var panel = Child(split, "Floor Panel " + i, (i % 2) * 0.5f - 0.25f, 0, (i / 2) * 0.5f - 0.25f, null, Ground);
			Visual(panel);
			Box(panel, V(0.5f, 0.1f, 0.5f), V(0, -0.05f, 0));
			splitScript.floorPanels[i] = panel.transform;
		}
		god.splitFloorPrefab = split;
		god.wallWindowPrefab = ExteriorWall("Wall Window");
		god.wallWindowlessPrefab = ExteriorWall("Wall Windowless");
		god.buildingEdgeCapPrefab = VisualPrefab("Building Edge Cap", Exterior);
		god.buildingPillarPrefab = VisualPrefab("Building Pillar", Exterior);
		god.buildingLowerPillarPrefab = VisualPrefab("Building Lower Pillar", Exterior);
		god.buildingWallPrefab = VisualPrefab("Building Wall", Exterior);
		god.buildingAOPrefab = VisualPrefab("Building AO", Exterior);

		// The hero and the enemies.
		god.heroPrefab = Hero();
		god.guardPrefab = Guard();
		god.thiefPrefab = Thief();
		god.laserPrefab = Laser();
		// Made on the hero's own spot: layer 17 (see Guard), so it does not shove the hero away.
		var hologram = SolidPrefab("Hologram", V(0.6f, 1.5f, 0.6f), V(0, 0.75f, 0), EnemyLayer, "Hologram");
		god.hologramPrefab = hologram;
		var tileTrap = Prefab("Tile Trap");
		Visual(tileTrap);
		god.tileTrapPrefab = tileTrap;
		// Layer 14: it blocks the hero and the guards' sight, but not the tagger's line (layer 8).
		god.slidingWallPrefab = SolidPrefab("Sliding Wall", V(1, 2, 1), V(0, 0, 0), SightBlock, "Permawall");
		var spot = Prefab("Spotlight");
		Add<SpotlightControl>(spot);
		Add<Light>(Child(spot, "Spot Light", 0, 3, 0));
		god.spotlightPrefab = spot;
		var boss = SolidPrefab("Boss", V(2, 2, 2), V(0, 1, 0), 0);
		Add<BossControl>(boss).mowerSmashFurnitureSounds = new[] { Add<AudioSource>(boss), Add<AudioSource>(boss), Add<AudioSource>(boss), Add<AudioSource>(boss) };
		god.bossPrefab = boss;

		// The elevator (start and exit), the ending gate, pads, key, blocks.
		var start = Prefab("Elevator");
		Visual(start);
		Visual(Child(start, "Platform"));
		Add<ElevatorControl>(start).platform = start.transform.Find("Platform");
		god.startPrefab = start;
		var gate = Prefab("Ending Gate");
		Visual(gate);
		Add<EndingGateControl>(gate).flashLight = Add<Light>(Child(gate, "Gate Light", 0, 0, 2));
		god.endingGatePrefab = gate;
		var pad = Prefab("Sequence Pad");
		var padScript = Add<SequencePadControl>(pad);
		padScript.mode = "green";
		padScript.redLight = new Color(1, 0.1f, 0.1f);
		padScript.greenLight = new Color(0.1f, 1, 0.2f);
		padScript.lightRenderer = Visual(Child(pad, "Pad Beam", 0, 0.5f, 0));
		padScript.myLight = Add<Light>(Child(pad, "Pad Light", 0, 1, 0));
		god.sequencePadPrefab = pad;
		god.keyPrefab = VisualPrefab("Key");
		var block = Prefab("Block", "PlacedBlock", Solid);
		Box(block, V(0.9f, 1, 0.9f), V(0, 0.5f, 0));
		var blockScript = Add<BlockControl>(block);
		blockScript.placementSmooth = 10;
		blockScript.myGraphic = Child(block, "Block Graphic").transform;
		Visual(blockScript.myGraphic.gameObject);
		blockScript.fallSound = Add<AudioSource>(block);
		blockScript.myLight = Add<Light>(Child(block, "Block Light", 0, 1, 0));
		god.blockPrefab = block;
		var teleportBlock = Prefab("Teleport Block");
		Add<TeleportBlockControl>(teleportBlock).timerSpeed = 2;
		teleportBlock.GetComponent<TeleportBlockControl>().jitter = 0.5f;
		Visual(Child(teleportBlock, "Teleport Block Mesh"));
		god.teleportBlockPrefab = teleportBlock;

		// Boxes: gadgets, health, upgrades (map values inventory / scanner / multiplier).
		god.gadgetBoxPrefab = BoxPrefab("Gadget Box", true, false);
		god.healthPackPrefab = BoxPrefab("Health Pack", false, false);
		god.upgrades = new[] {
			new UpgradeBox { type = "inventory", myPrefab = BoxPrefab("Inventory Upgrade", true, true) },
			new UpgradeBox { type = "scanner", myPrefab = BoxPrefab("Scanner Upgrade", true, true) },
			new UpgradeBox { type = "multiplier", myPrefab = BoxPrefab("Multiplier Upgrade", true, true) },
		};

		god.gadgetSpawnEffect = EffectPrefab("Gadget Spawn Effect");
		god.teleportFromEffect = EffectPrefab("Teleport From Effect").GetComponent<ParticleSystem>();
		god.teleportToEffect = EffectPrefab("Teleport To Effect").GetComponent<ParticleSystem>();
		god.obstacleStealParticleEffect = EffectPrefab("Obstacle Steal Particles").GetComponent<ParticleSystem>();
		god.obstacleSmashParticleEffect = EffectPrefab("Obstacle Smash Particles").GetComponent<ParticleSystem>();
		god.bonusPrefab = Prefab("Bonus");
	}

	static GameObject VisualPrefab(string name, int layer = 0)
	{
		var p = Prefab(name, null, layer);
		Visual(p);
		return p;
	}

	/// <summary>A doodad: placed on furniture spots, checked by its collider's bounds.</summary>
	static GameObject Doodad(string name, float size)
	{
		return SolidPrefab(name, V(size, size, size), V(0, 0, 0), 0);
	}

	static GameObject Permawall(string name)
	{
		// Centred at y 1 by GodControl: the box spans the floor to 2 units up.
		var p = SolidPrefab(name, V(1, 2, 1), V(0, 0, 0), Solid, "Permawall");
		Child(p, "Wall Doodad", 0.5f, 0.5f, 0);
		return p;
	}

	/// <summary>An outer wall piece, placed on the edge between an inside and an outside tile
	/// (along its local x): solid, so the hero stays in the building.</summary>
	static GameObject ExteriorWall(string name)
	{
		var p = VisualPrefab(name, Exterior);
		Box(p, V(1, 3.5f, 0.1f), V(0, 1.75f, 0));
		var ext = Add<ExteriorWallControl>(p);
		ext.windows = new[] { Child(p, "Window 1", -0.25f, 1, 0).transform, Child(p, "Window 2", 0.25f, 1, 0).transform };
		return p;
	}

	/// <summary>One set of furniture: single and double tile pieces, low and high. GodControl
	/// stacks only non-floored pieces and keeps a stacked piece on one tile (a two-tile one would
	/// overhang, and its replay runs off the level), so the two-tile pieces are floored.</summary>
	static Obstacle[] Furniture(int set)
	{
		string s = " " + set;
		var one = new[] { new Vector2(0, 0) };
		var two = new[] { new Vector2(0, 0), new Vector2(1, 0) };
		var table = Piece("Table" + s, 1, 2, true, 0, two);
		// A doodad spot on the table top (a layer-0 collider, turned off after use).
		var spot = Child(table.graphic, "Doodad Spot", 0, 0.55f, -0.5f);
		Box(spot, V(0.8f, 0.05f, 1.6f), Vector3.zero);
		Add<DoodadControl>(spot).checkTile = true;
		return new[] {
			Piece("Chair" + s, 1, 1, false, 0, one),
			table,
			Piece("Cabinet" + s, 2, 2, false, 2, one),
			Piece("Sofa" + s, 1, 2, true, 0, two),
			Piece("Bookshelf" + s, 2, 3, true, 2, two),
			Piece("Plant Pot" + s, 1, 1, false, 3, one),
		};
	}

	/// <summary>An Obstacle whose graphic carries a layer-8 box over its tiles. GodControl turns the
	/// graphic by -angle-90 degrees, which maps tile offset (x, y) to local (y, -x).</summary>
	static Obstacle Piece(string name, int height, float value, bool floored, int maxInstances, Vector2[] tiles)
	{
		float minX = 0, maxX = 0, minZ = 0, maxZ = 0;
		foreach (var t in tiles)
		{
			minX = Mathf.Min(minX, t.y); maxX = Mathf.Max(maxX, t.y);
			minZ = Mathf.Min(minZ, -t.x); maxZ = Mathf.Max(maxZ, -t.x);
		}
		// Placed 0.5 up (1.5 when stacked): the box reaches from the floor to its height.
		var g = SolidPrefab(name, V(maxX - minX + 0.9f, height, maxZ - minZ + 0.9f), V((minX + maxX) / 2, height / 2f - 0.5f, (minZ + maxZ) / 2), Solid);
		var stack = new bool[tiles.Length];
		for (int i = 0; i < stack.Length; i++) stack[i] = height == 1;
		return new Obstacle { tiles = tiles, stackableTiles = stack, value = value, height = height, floored = floored, graphic = g, maxInstances = maxInstances };
	}

	/// <summary>A box on layer 8 with GadgetBoxControl (graphic and light children); with scanner for
	/// gadget and upgrade boxes, UpgradeBoxControl on upgrades.</summary>
	static GameObject BoxPrefab(string name, bool scanner, bool upgrade)
	{
		var p = Prefab(name, null, Solid);
		Box(p, V(0.8f, 1, 0.8f), V(0, 0, 0));
		var graphic = Child(p, name + " Graphic");
		var mr = Visual(graphic);
		var light = Add<Light>(Child(p, name + " Light", 0, 0.5f, 0));
		Add<AudioSource>(p);
		var box = Add<GadgetBoxControl>(p);
		box.myGraphic = graphic.transform;
		box.myLight = light;
		box.normalLightColor = new Color(0.3f, 0.5f, 1f);
		box.plusLightColor = new Color(0.8f, 0.3f, 1f);
		box.goldLightColor = new Color(1f, 0.8f, 0.2f);
		if (scanner)
		{
			var sc = Add<GadgetScannerControl>(p);
			sc.mainColor = Color.white;
			sc.shadowColor = Color.black;
		}
		if (upgrade)
		{
			var up = Add<UpgradeBoxControl>(p);
			up.myRenderer = mr;
			up.myLight = light;
			up.lockedLightColor = new Color(1, 0.2f, 0.2f);
			up.normalLightColor = new Color(0.2f, 1, 0.3f);
		}
		return p;
	}

	static GameObject Hero()
	{
		// Scale 0.5: the capsule centre the code sets (2 standing, 0 crouching, 8 lifted before
		// spawning) is 1, 0 and 4 units up.
		var hero = Prefab("Hero", "Player", HeroLayer);
		hero.transform.localScale = V(0.5f, 0.5f, 0.5f);
		var body = Add<Rigidbody>(hero);
		body.useGravity = false;
		var capsule = Add<CapsuleCollider>(hero);
		capsule.radius = 0.7f;
		capsule.height = 3f;
		capsule.center = V(0, 2, 0);
		var pc = Add<PlayerControl>(hero);
		pc.myCollider = capsule;
		Child(hero, "Player Head", 0, 2.5f, 0, "PlayerHead");
		var graphic = Child(hero, "Hero Graphic");
		Add<Animation>(graphic);
		pc.heroGraphic = graphic.transform;
		pc.armature = Child(graphic, "Armature").transform;
		pc.rollyBall = Child(graphic, "Rolly Ball", 0, 1, 0).transform;
		pc.renderers = new Renderer[] { Visual(Child(pc.armature.gameObject, "Hero Body", 0, 1, 0)) };
		pc.lights = new Renderer[] { Visual(Child(pc.armature.gameObject, "Hero Lights", 0, 1.5f, 0)) };
		pc.teleportX = Child(hero, "Teleport X");
		Visual(pc.teleportX);

		pc.startingHealth = 1; pc.hardStartingHealth = 0.5f;
		pc.maxHealth = 1; pc.hardMaxHealth = 0.5f;
		// Velocity gains accel each fixed step and is damped by d: top speed accel*d/(1-d) units/s.
		pc.accel = 0.75f; pc.sprintAccel = 1.4f; pc.spawnAccel = 1f;
		pc.crouchSpeedMultiplier = 0.5f; pc.damping = 0.8f;
		pc.crouchSmooth = 10; pc.tiltSmooth = 5; pc.rollMult = 1; pc.tiltMult = 10;
		pc.globalChargeSpeed = 1; pc.stealChargeTime = 0.5f;
		pc.invisibleTime = 10; pc.sprintTime = 10; pc.dropGadgetTime = 1;
		pc.teleportDistance = 4; pc.bleedOutTime = 5;
		pc.brownianForce = 0.05f; pc.brownianDamp = 0.9f; pc.brownianCenterForce = 0.1f; pc.brownianTilt = 1;
		pc.inventorySlotSize = 64; pc.chargeColorSmooth = 3; pc.elevatorSmooth = 3;
		pc.highlightColor = new Color(0.4f, 0.6f, 0.4f);
		pc.mashySmashyHighlightColor = new Color(0.8f, 0.4f, 0.2f);
		pc.normalChargeColor = Color.white; pc.chargingChargeColor = Color.green;
		pc.lightsOffColor = Color.black; pc.lightsDoneColor = Color.green; pc.lightsStealingColor = Color.yellow;
		pc.lightsErrorColor = Color.red; pc.lightsItemColor = new Color(0, 1, 1);
		pc.doneLightCurve = AnimationCurve.Linear(0, 0, 1, 2);
		pc.eatSounds = new[] { Add<AudioSource>(hero), Add<AudioSource>(hero) };

		// Layer 17: it is dropped at the hero, who does not collide with 17; shots still hit it. It
		// hangs at height 1 and reaches from 0.4 to 1.6, across both heights a guard fires at (its
		// turrets at 0.5 and 1.5, for a crouching or a standing hero), so a shot can hit it.
		var trap = SolidPrefab("Stun Trap", V(0.5f, 1.2f, 0.5f), V(0, 0, 0), EnemyLayer, "PlayerTrap");
		Add<TrapControl>(trap).trapGraphic = Child(trap, "Trap Graphic").transform;
		pc.trapPrefab = trap;
		var bomb = Prefab("Bomb");
		Visual(bomb);
		Add<BombControl>(bomb).explodeEffect = EffectPrefab("Bomb Explosion");
		pc.bombPrefab = bomb;
		pc.teleportPrefab = VisualPrefab("Teleport Marker");
		pc.teleportFromEffect = EffectPrefab("Hero Teleport From").GetComponent<ParticleSystem>();
		pc.teleportToEffect = EffectPrefab("Hero Teleport To").GetComponent<ParticleSystem>();
		return hero;
	}

	// Guards and thieves walk by their transforms onto the hero's tile (a thief catches within
	// touchDist, closer than two solid boxes allow): layer 17, which PlayerControl keeps from
	// colliding with the hero, while shots and laser beams still hit them.
	static GameObject Guard()
	{
		var p = Prefab("Guard", "Guard", EnemyLayer);
		Box(p, V(0.6f, 1.6f, 0.6f), V(0, 0, 0));
		var body = Child(p, "Guard Body");
		Add<Animation>(body);
		Visual(body);
		var g = Add<GuardControl>(p);
		g.bodyGraphic = body.transform;
		g.upperTurret = Child(p, "Upper Turret", 0, 0.6f, 0.3f).transform;
		g.lowerTurret = Child(p, "Lower Turret", 0, -0.4f, 0.3f).transform;
		g.lineOfSightPlanes = new[] { Child(p, "Sight Plane", 0, 0, 1).transform };
		g.lineOfSightPlanes2 = new Renderer[] { Visual(Child(p, "Sight Plane 2", 0, 0, 1)) };
		g.barRenderer = Visual(Child(p, "Bar", 0, 1, 0));
		g.brownianForce = 0.05f; g.brownianElasticDivisor = 10; g.brownianDamping = 0.9f; g.brownianLookSmooth = 5;
		g.movementAccel = 8; g.aggroMovementAccel = 14; g.movementDamping = 0.9f;
		g.rotationSmooth = 5; g.spinDivisor = 4; g.spinAggroDivisor = 2; g.spinDamp = 0.8f; g.turretSmooth = 5;
		g.bombChance = 0.1f; g.lineOfSightAngle = 45; g.farLOSAngle = 30; g.shootGunChance = 1;
		g.gunFireRate = 0.3f; g.accuracyMult = 1; g.maxAccuracyDist = 10; g.gunDamage = 0.08f;
		g.hologramSoundDistance = 4; g.hologramSoundChance = 0.05f; g.touchDist = 1;
		g.lineOfSightDist = 10; g.lineOfSightTheftMult = 1.5f; g.LOSSmooth = 2;
		g.spottedCounterDamping = 0.95f; g.spottedThreshold = 15; g.overdriveTime = 5; g.colorSmooth = 5;
		g.iconSize = 32; g.questionMarkTime = 2; g.losLines = 8;
		g.losNormalColor = Color.green; g.losInRangeColor = Color.yellow; g.losAlertColor = Color.red;
		g.barNormalColor = Color.white; g.barOverdriveColor = Color.red;
		g.bombPrefab = EffectPrefab("Guard Bomb");
		return p;
	}

	static GameObject Thief()
	{
		var p = Prefab("Thief", "Thief", EnemyLayer);
		Box(p, V(0.6f, 1.2f, 0.6f), V(0, 0, 0));
		var body = Child(p, "Thief Body");
		Visual(body);
		var t = Add<ThiefControl>(p);
		t.bodyGraphic = body.transform;
		t.barRenderer = Visual(Child(p, "Bar", 0, 1, 0));
		t.brownianForce = 0.05f; t.brownianElasticDivisor = 10; t.brownianDamping = 0.9f; t.brownianLookSmooth = 5;
		t.movementAccel = 8; t.aggroMovementAccel = 14; t.superMovementAccel = 20; t.movementDamping = 0.9f;
		t.rotationSmooth = 5; t.touchDist = 0.6f; t.colorSmooth = 5; t.questionMarkTime = 2;
		t.barNormalColor = Color.white; t.barOverdriveColor = Color.red; t.barSuperColor = new Color(1, 0, 1);
		t.despawnEffect = EffectPrefab("Thief Despawn");
		t.tagLinePrefab = Resources.Load("Line Connector") as GameObject;
		return p;
	}

	static GameObject Laser()
	{
		var p = Prefab("Laser", "Laser");
		Box(p, V(0.4f, 2, 0.4f), V(0, 1, 0));
		Visual(p);
		var l = Add<LaserControl>(p);
		l.spinAccel = 2; l.hardSpinAccel = 3; l.superSpinAccel = 5; l.changeDirChance = 0.01f;
		l.spinDamp = 0.98f; l.maxDist = 10; l.damagePerSecond = 0.5f;
		l.greenLightColor = Color.green; l.blueLightColor = Color.blue; l.redLightColor = Color.red;
		l.sparks = new ParticleSystem[2];
		l.flares = new LensFlare[2];
		l.deferredLights = new Light[2];
		for (int i = 0; i < 2; i++)
		{
			var sparks = Child(p, "Sparks " + i);
			l.sparks[i] = Add<ParticleSystem>(sparks);
			Visual(sparks);
			l.flares[i] = Add<LensFlare>(Child(p, "Flare " + i));
			l.deferredLights[i] = Add<Light>(Child(p, "Laser Light " + i));
		}
		l.damageSounds = new[] { Add<AudioSource>(p), Add<AudioSource>(p) };
		// LaserControl moves each hum to the point of its beam nearest the hero: each on its own child.
		l.humSounds = new[] { Add<AudioSource>(Child(p, "Hum 0")), Add<AudioSource>(Child(p, "Hum 1")) };
		return p;
	}

	/// <summary>The objects the code loads by name through Resources.Load.</summary>
	static void RegisterResources()
	{
		foreach (var name in new[] { "Teleport Blocked", "Invisible Poof", "Hero Death", "MuzzleFlashEffect",
			"Bullet Hit Effect", "Bullet Hit Player Effect", "Enemy Crushed", "Super Sphere", "Thief Attack",
			"Thief Attack (Elevator)", "Enemy Explode", "Player Damage Sparks", "Sequence Particles", "Trap Explode" })
			Resources.Register(name, EffectPrefab(name));
		var line = Prefab("Line Connector");
		var lc = Add<LineConnectorControl>(line);
		lc.myRenderer = Add<LineRenderer>(line);
		lc.numberOfPoints = 8; lc.startingEnergy = 1; lc.jitter = 0.1f;
		Resources.Register("Line Connector", line);
		var los = Prefab("Line of Sight Indicator");
		Visual(los);
		Add<LoSIndicatorControl>(los).scrollSpeed = 1;
		Resources.Register("Line of Sight Indicator", los);
		var beam = Prefab("Laser Beam");
		Visual(Child(beam, "Laser Beam Mesh", 0.5f, 0, 0));
		Resources.Register("Laser Beam", beam);
		Resources.Register("Furniture Highlighter", Placeholders.BlankMaterial());
	}
}
