/*
 * The host's scene list, built in code from the game's own classes as Unity's scene files would hold
 * them: objects, inspector values, piece templates (prefabs) and UI elements, with blank placeholders
 * for art and sound. Objects are made in the order of the scene's script execution: the UI and the
 * player's maze helper act on a fixed step before the swarm members read their leader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes {
	public const float frameTime = 0.02f;
	// The UI buttons by the method their onClick calls.
	public static readonly Dictionary<string, List<Button>> wired = new Dictionary<string, List<Button>>();
	/// <summary>
	/// A path to adConditions.json beside the running program, given to the AdController as its
	/// adConditionsURL.
	/// </summary>
	public static string adConditionsURL = System.IO.Path.Combine(AppContext.BaseDirectory, "adConditions.json");

	/// <summary>
	/// The order of adding is the scene index: 0 maze, 1 swarm, 2 office. Clearing first keeps a
	/// second Register from adding the scenes twice.
	/// </summary>
	public static void Register() {
		Engine.scenes.Clear();
		Engine.scenes.Add(MazeGame);
		Engine.scenes.Add(SwarmGame);
		Engine.scenes.Add(Office);
	}

	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// Program.Shown tests the RectTransform for an off-screen offset; objects from Make have none
	/// and are judged only by whether they are active.
	/// </summary>
	static GameObject UIObject(string name, Transform parent) {
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// The setter runs on the new component before Add returns, so anything it assigns is in place
	/// by the builder's next line.
	/// </summary>
	static T Add<T>(this GameObject go, Action<T> set = null) where T : Component, new() {
		T c = go.AddComponent<T>();
		if (set != null) set(c);
		return c;
	}

	/// <summary>
	/// Each call makes a new material named after the object, so each object painted here starts
	/// with its own.
	/// </summary>
	static Renderer Paint(GameObject go, Color color) {
		return go.Add<Renderer>(r => r.sharedMaterial = new Material(go.name) { color = color });
	}

	static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false) {
		return go.Add<BoxCollider>(b => { b.size = size; b.isTrigger = trigger; });
	}

	static AudioClip[] Clips(params string[] names) {
		return names.Select(n => new AudioClip(n)).ToArray();
	}

	/// <summary>
	/// The handler is added to onClick rather than replacing it, and the button is filed under its
	/// method name. Several buttons can share a name, and Program.Click picks the first one shown.
	/// </summary>
	static Button Wire(Button button, string method, Action onClick) {
		button.onClick += onClick;
		if (!wired.ContainsKey(method)) wired[method] = new List<Button>();
		wired[method].Add(button);
		return button;
	}

	// Scene 0: the maze game.
	static void MazeGame() {
		// Each scene builder starts by clearing wired, so only the loaded scene's buttons can be
		// clicked or listed.
		wired.Clear();
		Make("PlayerPrefsHelper").Add<PlayerPrefsHelper>();
		SoundController sound = Make("SoundController").Add<SoundController>(s => {
			AudioClip[] c = Clips("music", "pickup", "death", "button", "character", "heart fall", "heart beat", "win", "lose");
			s.musicClip = c[0]; s.breadCrumbClip = c[1]; s.deathAudioClip = c[2]; s.buttonClick = c[3]; s.characterClick = c[4];
			s.heartFall = c[5]; s.heartBeat = c[6]; s.winAudioClip = c[7]; s.looseAudioClip = c[8];
		});
		Make("AdController").Add<AdController>(a => {
			a.publisherId = "example";
			// The inspector pacing here is 60 s and 2 skips, while the JSON below gives 45 s and 3
			// skips; show's pacing line tells which values the controller is using.
			a.secondsBetweenWinAds = a.secondsBetweenLoseAds = 60;
			a.skipsBetweenWinAds = a.skipsBetweenLoseAds = 2;
			a.adConditionsURL = adConditionsURL;
			a.adConditionsJSON = "{\"secondsBetweenWinAds\":45,\"skipsBetweenWinAds\":3,\"secondsBetweenLoseAds\":45,\"skipsBetweenLoseAds\":3,"
				+ "\"secondsBetweenIncentivisedAds\":0,\"skipsBetweenIncentivisedAds\":0}";
		});
		UIManager ui = MazeUI(sound);
		VehicleController vehicle = Player<VehicleController>("Vehicle", sound, "Taxi", "Truck", "Racer");
		// This can only be set here, after both exist, because MazeUI runs before the player is
		// made.
		ui.vehicleController = vehicle;
		// The explosion object becomes a prefab through Engine.Prefab, and its ParticleSystem
		// becomes the vehicle's deathExplosion.
		vehicle.deathExplosion = Engine.Prefab(Make("Explosion")).Add<ParticleSystem>();
	}

	// Scene 1: the swarm variant, steered by a leader that its members follow.
	static void SwarmGame() {
		wired.Clear();
		Make("PlayerPrefsHelper").Add<PlayerPrefsHelper>();
		GameObject hud = UIObject("HUD", null);
		Image[] lives = Enumerable.Range(0, 3).Select(i => UIObject("life " + i, hud.transform).Add<Image>()).ToArray();
		hud.Add<UIController>(u => {
			u.messageLabel = UIObject("message", hud.transform).Add<Text>(t => t.text = "Turn to start");
			u.progresIndicator = UIObject("progress", hud.transform).Add<Image>(i => i.fillAmount = 0);
			u.livesUiObjects = lives;
			u.powerupStack = PowerupStack(hud.transform);
		});
		SwarmController leader = Player<SwarmController>("Swarm leader", null, "Leader");
		// The start button calls setToBackground(false) on the leader; Program reaches it as click
		// setToBackground.
		Wire(UIObject("start button", hud.transform).Add<Button>(), "setToBackground", () => leader.setToBackground(false));
		Wire(UIObject("next scene button", hud.transform).Add<Button>(), "switchScene", () => hud.GetComponent<UIController>().switchScene());
		leader.swarmContainer = Make("Swarm").transform;
		for (int i = 0; i < 8; i++) {
			// Eight members stand on a 4 by 2 grid inside the Swarm container: member i sits at (i
			// % 4, i / 4), so member 5 is at (1, 1).
			GameObject member = Make("Member " + i, leader.swarmContainer, i % 4, i / 4);
			member.Add<BoxCollider2D>(b => { b.isTrigger = true; b.size = new Vector2(0.8f, 0.8f); });
			member.Add<SwarmMember>(s => {
				s.memberBody = Make("body", member.transform);
				Paint(s.memberBody, Color.green);
				s.explosionEffect = Make("explosion", member.transform);
			});
		}
	}

	// The player of either maze scene, with its camera, light, trail, characters and maze pieces.
	static T Player<T>(string name, SoundController sound, params string[] characters) where T : BasePlayerController, new() {
		// The camera is made before the player and tagged MainCamera. The player holds its
		// transform as cameraPivot, which show reads for the camera's position and turn.
		GameObject camera = Make("Main Camera", null, 0, 0, -20);
		camera.tag = "MainCamera";
		camera.Add<Camera>();
		GameObject go = Make(name);
		go.tag = "Player";
		go.Add<Rigidbody>();
		Box(go, Vector3.one);
		T player = go.Add<T>(p => {
			p.soundController = sound;
			p.cameraPivot = camera.transform;
			p.directionalLight = Make("Directional Light").Add<Light>();
			p.characterActions = go.Add<yurowm.Actions>();
		});
		go.Add<PlayerStats>();
		// The MazeHelper sits on a child of the player because it finds the player with
		// GetComponentInParent when it hands over the start and exit poses.
		MazePieces(Make("MazeHelper", go.transform).Add<MazeHelper>());
		// Characters become children of the player in the order given, so index i matches
		// characterIndex; only the first starts active.
		player.characterObjects = characters.Select((c, i) => {
			GameObject character = Make(c, go.transform);
			character.Add<CharacterHelper>(h => {
				h.shadow = Make("shadow", character.transform);
				Paint(h.shadow, Color.black);
				h.eyes = Make("eyes", character.transform).Add<Animation>();
			});
			Make("wheel", character.transform).Add<WheelSpinner>(w => {
				w.rotation = new Vector3(30, 0, 0);
				// Only the second character's wheel swings to and fro. A wheel is speed dependent
				// only when the player is a VehicleController, so in the swarm scene
				// vehicleController is null and speedDependent is false.
				w.yoyo = i == 1;
				w.yoYotimeInSeconds = 0.5f;
				w.vehicleController = player as VehicleController;
				w.speedDependent = w.vehicleController != null;
			});
			character.SetActive(i == 0);
			return character;
		}).ToArray();
		GameObject trail = Make("Breadcrumbs");
		// The renderer starts disabled: points are still added while the game runs, but they show
		// only once the renderer is enabled.
		trail.Add<LineRenderer>(l => l.enabled = false);
		trail.Add<LineRendererHelper>(l => l.target = go.transform);
		return player;
	}

	static void MazePieces(MazeHelper maze) {
		// Program's map tells walls and floors apart by names starting with Wall and Floor, so
		// these template names matter.
		GameObject wall = Engine.Prefab(Make("Wall"));
		wall.tag = "wall";
		Box(wall, Vector3.one);
		wall.Add<BoxCollider2D>();
		Paint(wall, Color.white);
		GameObject floor = Engine.Prefab(Make("Floor", null, 0, 0, 0.5f));
		Box(floor, Vector3.one, true);
		Paint(floor, Color.black);
		// Every floor clone carries a TileProgressChecker, which GenerateMaze needs when it sets
		// each tile's mazeHelper.
		floor.Add<TileProgressChecker>(t => { t.mazeTile = floor.transform; t.activeMat = new Material("visited floor") { color = Color.cyan }; });
		GameObject exit = Engine.Prefab(Make("Exit"));
		Box(exit, Vector3.one, true);
		maze.wallPiece = wall;
		maze.floorPiece = floor;
		maze.exitPiece = exit;
		// One template per PickupType, at the index of its kind and named after it. MazeHelper
		// picks among all of them at random, so every kind can appear.
		maze.pickupPieces = Enumerable.Range(0, (int)PickupType.COUNT).Select(i => {
			GameObject piece = Engine.Prefab(Make(((PickupType)i).ToString()));
			Box(piece, Vector3.one * 1.2f);
			piece.Add<BoxCollider2D>(b => { b.isTrigger = true; b.size = Vector2.one * 1.2f; });
			piece.Add<Pickup>(p => p.type = (PickupType)i);
			Paint(piece, Color.yellow);
			return piece;
		}).ToArray();
	}

	/// <summary>
	/// The prototype label is made inactive so it is not shown itself; Program's stack listing also
	/// skips it, since label is not a PickupType name.
	/// </summary>
	static UIPowerupStack PowerupStack(Transform parent) {
		GameObject stack = UIObject("PowerupStack", parent);
		return stack.Add<UIPowerupStack>(s => {
			s.messageLabel = UIObject("message", stack.transform).Add<Text>();
			s.ghostMessageLabel = UIObject("ghost message", stack.transform).Add<Text>();
			s.stackLabelPrototype = UIObject("label", stack.transform).Add<Text>();
			s.stackLabelPrototype.gameObject.SetActive(false);
		});
	}

	// Where a UI element sits when its panel or holder is not the canvas itself.
	static readonly Dictionary<string, string> holders = new Dictionary<string, string> {
		{ "levelNumberText", "levelNumberObject" }, { "prevLevelButton", "levelSelect" }, { "nextLevelButton", "levelSelect" },
		{ "characterUseButton", "characterSelectPanel" }, { "characterPurchaseCurrencyButton", "characterSelectPanel" },
		{ "characterPurchaseIAPButton", "characterSelectPanel" }, { "iapText", "characterSelectPanel" },
		{ "musicOnButton", "settingsPanel" }, { "musicOffButton", "settingsPanel" }, { "soundOnButton", "settingsPanel" },
		{ "soundOffButton", "settingsPanel" }, { "resetUserPrefsButton", "settingsPanel" },
		{ "incentivisedTimeImage", "incentivisedPanel" }, { "incentivisedTimeText", "incentivisedPanel" }, { "incentivisedHeart", "incentivisedPanel" },
	};

	// Which button calls which UIManager method; buttons without a field of their own sit in a panel.
	static readonly string[,] buttons = {
		{ "startPlayButtonPressed", "startPlayButton" }, { "settingsButtonPressed", "settingsButton" },
		{ "GameCenterButtonPressed", "gameCenterButton" }, { "characterPanelButtonPressed", "characterPanelButton" },
		{ "homePlayButtonPressed", "homePlayButton" }, { "prevLevelButtonPressed", "prevLevelButton" },
		{ "nextLevelButtonPressed", "nextLevelButton" }, { "playPauseButtonPressed", "pauseButton" },
		{ "pickupCounterButtonPressed", "pickupCounter" }, { "looseRetryButtonPressed", "looseRetryButton" },
		{ "characterSelectHomeButtonPressed", "characterPanelHomeButton" }, { "characterSelectUseButtonPressed", "characterUseButton" },
		{ "characterPurchaseCurrencyButtonPressed", "characterPurchaseCurrencyButton" },
		{ "characterPurchaseIAPButtonPressed", "characterPurchaseIAPButton" },
		{ "soundOnOffButtonPressed", "soundOnButton" }, { "soundOnOffButtonPressed", "soundOffButton" },
		{ "musicOnOffButtonPressed", "musicOnButton" }, { "musicOnOffButtonPressed", "musicOffButton" },
		{ "resetPlayerPrefsButtonPressed", "resetUserPrefsButton" },
		{ "characterSelectBackButtonPressed", "characterSelectPanel" }, { "characterSelectBackButtonPressed", "settingsPanel" },
		{ "characterRestorePurchasesButtonPressed", "characterSelectPanel" },
		{ "incentivisedYesBtnPressed", "incentivisedPanel" }, { "incentivisedNoBtnPressed", "incentivisedPanel" },
	};

	static UIManager MazeUI(SoundController sound) {
		GameObject canvas = UIObject("Canvas", null);
		UIManager ui = canvas.Add<UIManager>(u => u.soundController = sound);
		Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
		// DeclaredOnly leaves out fields UIManager inherits. Each public field of a UI type gets
		// an object named after the field, and made keeps it by that name for holders and buttons.
		foreach (FieldInfo f in typeof(UIManager).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			Type type = f.FieldType;
			// Fields of any other type, such as characterManager or livesUiObjects, are skipped
			// here and set further down.
			if (type != typeof(Button) && type != typeof(Image) && type != typeof(Text) && type != typeof(CanvasGroup) && type != typeof(GameObject)) continue;
			GameObject go = made[f.Name] = UIObject(f.Name, canvas.transform);
			if (type == typeof(Button)) {
				f.SetValue(ui, go.Add<Button>());
				// Every button gets a Text child; the pickup counter's label is found through it
				// with GetComponentInChildren.
				UIObject("Text", go.transform).Add<Text>();
			} else if (type == typeof(Image)) {
				f.SetValue(ui, go.Add<Image>());
			} else if (type == typeof(Text)) {
				f.SetValue(ui, go.Add<Text>());
			} else if (type == typeof(CanvasGroup)) {
				f.SetValue(ui, go.Add<CanvasGroup>());
			} else {
				f.SetValue(ui, go);
			}
		}
		// Reparenting comes after all objects exist; a holders name with no matching UIManager
		// field would throw KeyNotFoundException.
		foreach (KeyValuePair<string, string> h in holders) made[h.Key].transform.SetParent(made[h.Value].transform, false);
		((RectTransform)ui.livesHolder.transform).anchoredPosition = new Vector2(0, -40);
		ui.livesUiObjects = Enumerable.Range(0, 3).Select(i => UIObject("life " + i, ui.livesHolder.transform).Add<Image>()).ToArray();
		for (int i = 0; i < buttons.GetLength(0); i++) {
			string method = buttons[i, 0];
			// An object that is already a Button, such as pauseButton, is wired itself. A panel or
			// other object, such as incentivisedPanel, gets a new child button named after the
			// method.
			Button button = made[buttons[i, 1]].GetComponent<Button>() ?? UIObject(method, made[buttons[i, 1]].transform).Add<Button>();
			// The call passes no arguments, so every method listed in buttons must be a public
			// UIManager method without parameters.
			MethodInfo m = typeof(UIManager).GetMethod(method);
			Wire(button, method, () => m.Invoke(ui, null));
		}
		ui.pickupCounter.GetComponentInChildren<Text>().text = "0";
		// show prints the x scale of each child of the CharacterManager as its zoom.
		GameObject holder = Make("Character camera", null, 0, -50, 10);
		ui.characterManager = Make("CharacterManager", holder.transform).Add<CharacterManager>();
		// UIManager does not store the canvas's power-up stack; Program finds it by type with
		// FindObjectOfType.
		PowerupStack(canvas.transform);
		return ui;
	}

	// Scene 2: the office, a chain of rooms and the player carrying a paper stack.
	static void Office() {
		wired.Clear();
		RoomManager manager = Make("RoomManager").Add<RoomManager>(m => {
			m.colorPalette = new[] { new Color(0.8f, 0.3f, 0.3f), new Color(0.3f, 0.8f, 0.3f), new Color(0.3f, 0.3f, 0.8f), new Color(0.8f, 0.8f, 0.3f), new Color(0.6f, 0.3f, 0.8f) };
			m.carpetMaterial = new Material("carpet");
			m.firstSpecialRoom = 3;
			m.secondSpecialRoom = 6;
		});
		string[] names = { "Lobby", "Open space", "Meeting room", "Kitchen", "Copy room", "Boss office" };
		for (int r = 0; r < names.Length; r++) {
			// Rooms are laid 10 apart along x, and every room after the lobby starts at z 20.
			GameObject go = Make(names[r], manager.transform, r * 10, 0, r == 0 ? 0 : 20);
			// Only the sixth room, Boss office, is special, and only the Meeting room has
			// chanceMultiplier 3.
			Room room = go.Add<Room>(x => { x.specialRoom = r == 5; x.chanceMultiplier = r == 2 ? 3 : 1; });
			if (r == 0) manager.startingRoom = room;
			// Each room is 3 by 3 tiles, with the entrance at (0, 1) and an exit at (2, 1). Every
			// room but the lobby has a second exit at (1, 2), so rooms after the first offer two
			// exits.
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					GameObject t = Make("tile " + i + "," + j, go.transform, i, 0, j);
					FloorTile tile = t.Add<FloorTile>(f => f.carpet = Paint(t, Color.white));
					tile.isEntrance = i == 0 && j == 1;
					tile.isExit = (i == 2 && j == 1) || (r > 0 && i == 1 && j == 2);
					if (tile.isExit) {
						// Only exit tiles get an indicator one unit up and a step; show reads the
						// chosen exit's indicator.
						tile.exitIndicator = Make("exit indicator", t.transform, 0, 1, 0).transform;
						tile.exitStep = Make("exit step", t.transform).transform;
					}
				}
			}
			// Every room but the first has a desk just inside its entrance.
			if (r > 0) Obstacle("desk", go.transform, 0, 0.5f, 1);
			Obstacle("chair", go.transform, 0, 0.5f, 0);
		}
		GameObject wide = Make("Wide camera", null, 0, 10, -10);
		wide.Add<Camera>(c => c.orthographicSize = 8);
		GameObject zoom = Make("Zoom camera", null, 2, 3, -2);
		zoom.Add<Camera>(c => c.orthographicSize = 3);
		GameObject movie = Make("Movie camera", null, 0, 10, -10);
		movie.tag = "MainCamera";
		movie.Add<Camera>();
		movie.Add<MovieCamera>(m => { m.mainCamera = wide.GetComponent<Camera>(); m.zoomCamera = zoom.GetComponent<Camera>(); });

		// The player stands on the lobby's exit tile.
		GameObject player = Make("Zombie", null, 2, 0.5f, 1);
		player.Add<Rigidbody>(b => b.isKinematic = true);
		Box(player, Vector3.one);
		ZombieController zombie = player.Add<ZombieController>(z => {
			z.roomManager = manager;
			z.musicSource = player.Add<AudioSource>(a => { a.clip = new AudioClip("office music"); a.loop = true; });
			z.knockoutEffect = Make("knockout stars", player.transform, 0, 1, 0).transform;
			z.gruntsPff = Make("grunts", player.transform).Add<ShuffledAudioSource>(s => s.clips = Clips("pff", "uff", "argh"));
			z.noAdsButtons = new[] { Make("no ads button") };
		});
		player.Add<PluginHelper>(p => {
			p.leaderboards = new[] { "rooms" };
			p.leaderboardsAndroid = new[] { "rooms_android" };
			p.adPublisherId = "example";
			// Die adds adGameOverPenalty to the credits before asking ShouldShowAd, so each death
			// here adds one credit toward the one required.
			p.adRequiredCredits = 1;
			p.adGameOverPenalty = 1;
		});
		player.Add<ImpactDetector>(i => i.obstacleTag = "obstacle");
		GameObject stack = Make("Paper stack", player.transform, 0.6f, 0, 0);
		Box(stack, new Vector3(0.6f, 0.8f, 0.8f), true);
		zombie.paperStack = stack.Add<PaperStackDropper>(p => {
			p.stretcher = new Resort { elasticity = 100, friction = 0.05f };
			p.paperSounds = Clips("paper");
			// Three kinematic sheets are stacked at y 0.1, 0.3 and 0.5, each with a shadow child
			// that show looks up by name.
			p.rigidbodies = Enumerable.Range(0, 3).Select(i => {
				GameObject sheet = Make("sheets " + i, stack.transform, 0, 0.1f + 0.2f * i, 0);
				Make("shadow", sheet.transform);
				sheet.Add<ObstacleShadow>();
				return sheet.Add<Rigidbody>(b => b.isKinematic = true);
			}).ToArray();
		});
		// The stars start hidden; StartPlaying hides them again, and Die shows them only on a
		// knock-out.
		zombie.knockoutEffect.gameObject.SetActive(false);

		Make("PlatformSwitcher").Add<PlatformSwitcher>(p => {
			p.androidObjects = new[] { Make("android store badge") };
			p.iosObjects = new[] { Make("ios store badge") };
		});
		GameObject plant = Make("Plant");
		plant.Add<TransformSwitcher>(s => s.transforms = new[] { "fern", "cactus", "palm" }.Select(n => Make(n, plant.transform).transform).ToArray());
		GameObject water = Make("Water cooler");
		Paint(water, Color.cyan).sharedMaterial.SetVector("_WaveAndDistance", new Vector4(0, 0, 1, 0.5f));
		water.Add<WaveOffsetAnimator>();
	}

	/// <summary>
	/// Obstacles are kinematic and tagged obstacle, the tag the ImpactDetector is given, and each
	/// carries a child named shadow.
	/// </summary>
	static void Obstacle(string name, Transform room, float x, float y, float z) {
		GameObject go = Make(name, room, x, y, z);
		go.tag = "obstacle";
		go.Add<Rigidbody>(b => b.isKinematic = true);
		Box(go, Vector3.one);
		Paint(go, Color.white);
		Make("shadow", go.transform);
		go.Add<ObstacleShadow>();
	}
}
