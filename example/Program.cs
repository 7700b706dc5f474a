/*
 * The example host: it does Unity's part for the game's scripts and no more. It loads the scenes of
 * Scenes.cs, runs their frames on the engine stand-in and reads typed commands, one a line:
 *   wait S | key NAME | tap X Y | drag X1 X2 | click [OBJECT.]METHOD [ARGS] | set OBJECT.FIELD VALUE | scene N | show | quit
 * --debug starts it as a development build. What show prints is read off the game's own objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Heyzap;
using Prime31;

public static class Host {

	/// <summary>
	/// Reads commands until end of input or a line that is quit once trimmed. Any exception from a
	/// command is printed and the loop goes on. The inner exception is used when there is one,
	/// because a method called through reflection arrives wrapped in a TargetInvocationException.
	/// </summary>
	public static void Main(string[] args) {
		// With the invariant culture numbers parse and print with a dot, so wait 1.5 means one and
		// a half seconds and show prints 0.50.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		// This is set before the first scene loads, so scripts that check Debug.isDebugBuild when
		// they start already see it.
		Debug.isDebugBuild = args.Contains("--debug");
		Debug.output = line => Console.WriteLine("  | " + line);
		Start();
		Console.WriteLine("Scene 0 loaded. Commands: wait S, key NAME, tap X Y, drag X1 X2, click [OBJECT.]METHOD [ARGS], set OBJECT.FIELD VALUE, scene N, show, quit");
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
			try {
				Execute(line);
			} catch (Exception e) {
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
		// Unity writes the preferences out when the player quits.
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Register has to come first, as LoadScene looks scenes up by index. The one frame after
	/// loading steps the new scene once before the first command is read.
	/// </summary>
	public static void Start() {
		Scenes.Register();
		Engine.LoadScene(0);
		Engine.Frame(Scenes.frameTime);
	}

	/// <summary>
	/// Words are split on spaces with empty ones dropped, so extra blanks do no harm. A missing
	/// argument throws IndexOutOfRangeException and a bad number throws FormatException; Main
	/// prints either.
	/// </summary>
	public static void Execute(string line) {
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		switch (w[0]) {
		case "wait":
			Engine.Run(float.Parse(w[1]), Scenes.frameTime);
			break;
		case "key":
			// The key is added before the frame runs, so scripts see it down during that frame.
			Input.keysDown.Add(w[1]);
			Engine.Frame(Scenes.frameTime);
			break;
		case "tap":
			// A tap takes two frames: pressed at the point in the first, released in the second,
			// so scripts that wait for a release see both.
			Input.mousePosition = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0);
			Input.mouseHeld = true;
			Engine.Frame(Scenes.frameTime);
			Input.mouseHeld = false;
			Engine.Frame(Scenes.frameTime);
			break;
		case "drag":
			float from = float.Parse(w[1]), to = float.Parse(w[2]);
			Input.mouseHeld = true;
			// Eleven frames, with i from 0 to 10, move the held pointer in even tenths along the
			// screen's middle row. drag 100 300 passes x 100, 120 and so on to 300, and a twelfth
			// frame releases it.
			for (int i = 0; i <= 10; i++) {
				Input.mousePosition = new Vector3(from + (to - from) * i / 10, Screen.height / 2, 0);
				Engine.Frame(Scenes.frameTime);
			}
			Input.mouseHeld = false;
			Engine.Frame(Scenes.frameTime);
			break;
		case "click":
			// Everything after the target goes in as strings for Click to convert; the frame
			// afterwards steps the effect of the click.
			Click(w[1], w.Skip(2).ToArray());
			Engine.Frame(Scenes.frameTime);
			break;
		case "set":
			// No frame is run here, so the new value first acts when the next command steps the
			// engine.
			Set(w[1], w[2]);
			break;
		case "scene":
			// Indexes follow the order of Scenes.Register: 0 maze, 1 swarm, 2 office.
			Engine.LoadScene(int.Parse(w[1]));
			Engine.Frame(Scenes.frameTime);
			break;
		case "show":
			Console.Write(Show());
			break;
		default:
			Console.WriteLine("unknown command: " + w[0]);
			break;
		}
	}

	// On screen: active, and neither it nor a holder animated away from where the scene put it.
	static bool Shown(Transform t) {
		// Walks from the object up to the root. Any inactive object hides it, and so does any
		// RectTransform at 50 or more from its anchor. So the lives holder at (0, -40) counts as
		// shown, while a panel slid to (0, 300) does not.
		for (; t != null; t = t.parent) {
			RectTransform r = t as RectTransform;
			if (!t.gameObject.activeSelf || (r != null && ((Vector3)r.anchoredPosition).magnitude >= 50)) return false;
		}
		return true;
	}

	// A wired button is clicked only while it is shown and interactable; other methods are called as
	// the scene's events call them, on the first active object that has them.
	public static void Click(string target, params string[] args) {
		List<Button> buttons;
		// Wired method names are checked first, so a name that is both wired and a UIManager
		// method is always clicked as a button and never called directly.
		if (Scenes.wired.TryGetValue(target, out buttons)) {
			// When several buttons share a method, such as soundOnOffButtonPressed on the on and
			// off buttons, the first one in wiring order that is shown and interactable gets the
			// click.
			Button button = buttons.FirstOrDefault(b => Shown(b.transform) && b.interactable);
			if (button == null) Console.WriteLine("no " + target + " button can be clicked now");
			else button.onClick();
			return;
		}
		int dot = target.IndexOf('.');
		// Without a dot the whole target is a UIManager method. With a dot, the text before the
		// first dot is a type name and the rest is the method, so ZombieController.Die true calls
		// Die(true).
		string typeName = dot < 0 ? "UIManager" : target.Substring(0, dot), methodName = target.Substring(dot + 1);
		Component c = Active(typeName);
		if (c == null) return;
		// Takes the first public method of that name that has room for all the arguments and whose
		// required parameters are all given. Among overloads that both fit, GetMethods order
		// decides.
		MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
			.FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length >= args.Length && x.GetParameters().Count(p => !p.IsOptional) <= args.Length);
		if (m == null) {
			Console.WriteLine(typeName + " has no " + methodName + " taking " + args.Length + " arguments");
			return;
		}
		// Trailing parameters with no argument get Type.Missing, so Invoke uses their defaults.
		// Enum values are parsed by member name; everything else goes through Convert.ChangeType,
		// so true becomes a bool and 3 an int.
		object[] values = m.GetParameters().Select((p, i) => i >= args.Length ? Type.Missing
			: p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType)).ToArray();
		m.Invoke(m.IsStatic ? null : c, values);
	}

	/// <summary>
	/// Returns the first component, over active objects in Engine.objects order, whose type name
	/// matches exactly. A base class name such as BasePlayerController does not match a
	/// VehicleController.
	/// </summary>
	static Component Active(string typeName) {
		Component c = Engine.objects.Where(o => o.activeInHierarchy).SelectMany(Engine.Components).FirstOrDefault(x => x.GetType().Name == typeName);
		if (c == null) Console.WriteLine("no active " + typeName);
		return c;
	}

	// As Unity's inspector sets a public field while the game plays.
	static void Set(string target, string value) {
		int dot = target.IndexOf('.');
		Component c = Active(target.Substring(0, dot));
		if (c == null) return;
		// Only public instance fields are found, so static values such as MazeHelper.currentLevel,
		// and properties, cannot be set this way.
		FieldInfo f = c.GetType().GetField(target.Substring(dot + 1), BindingFlags.Public | BindingFlags.Instance);
		if (f == null) Console.WriteLine(c.GetType().Name + " has no public field " + target.Substring(dot + 1));
		else f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value) : Convert.ChangeType(value, f.FieldType));
	}

	static T Find<T>() where T : UnityEngine.Object {
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	static string OnOff(bool on) { return on ? "on" : "off"; }

	public static string Show() {
		StringBuilder s = new StringBuilder();
		s.AppendLine("scene " + Application.loadedLevel + ", time " + Time.time.ToString("0.00"));
		// Scene 2 is the office; every other index, the swarm scene included, is reported as a
		// maze scene.
		if (Application.loadedLevel == 2) ShowOffice(s);
		else ShowMaze(s);
		// Only the last six sounds played are listed: with ten played, Skip passes over four.
		s.AppendLine("sounds: " + string.Join(", ", AudioSource.played.Skip(Math.Max(0, AudioSource.played.Count - 6))));
		if (Engine.errors.Count > 0) s.AppendLine("script errors: " + Engine.errors.Count + ", last: " + Engine.errors.Last().Message);
		return s.ToString();
	}

	static void ShowMaze(StringBuilder s) {
		BasePlayerController player = Find<BasePlayerController>();
		UIManager ui = Find<UIManager>();
		// Only the maze scene's canvas has a UIManager; for the swarm scene the else branch reads
		// its UIController HUD instead.
		if (ui != null) {
			// A wired method is listed when any of its buttons is shown. It is marked disabled
			// when none of its shown buttons is interactable.
			s.AppendLine("ui " + ui.currentState + ", buttons: " + string.Join(", ", Scenes.wired.Where(p => p.Value.Any(b => Shown(b.transform)))
				.Select(p => p.Key + (p.Value.Any(b => Shown(b.transform) && b.interactable) ? "" : " (disabled)"))));
			s.AppendLine("level shown " + ui.levelNumberText.text + (ui.levelNumberText.IsActive() ? "" : " (hidden)") + ", currency shown "
				+ ui.pickupCounter.GetComponentInChildren<Text>().text + ", progress bar " + ui.progresIndicator.fillAmount.ToString("0.00")
				+ ", hearts " + ui.livesUiObjects.Count(i => i.enabled) + ", countdown " + ui.incentivisedTimeText.text + (ui.incentivisedPanel.activeSelf ? "" : " (hidden)")
				+ ", ad banner " + OnOff(ui.bannerScreen.gameObject.activeSelf) + ", iap text " + OnOff(ui.iapText.gameObject.activeSelf));
			CharacterManager panel = ui.characterManager;
			if (panel.gameObject.activeInHierarchy) {
				int i = panel.selectedCharacterIndex;
				s.AppendLine("character panel: selected " + i + " " + panel.characters[i].name + (panel.vehicleUnlockedStatus[i] ? " unlocked" : " locked, price " + panel.vehicleCurrencyPrice[i])
					+ ", zoom " + string.Join(" ", panel.transform.Cast<Transform>().Select(t => t.localScale.x.ToString("0.00"))));
			}
			s.AppendLine("settings: sound " + OnOff(SoundController.soundIsOn) + ", music " + OnOff(SoundController.musicIsOn) + " (music source "
				+ (SoundController.instance.musicSource.isPlaying ? "playing" : "stopped") + (SoundController.instance.musicSource.mute ? ", muted" : "") + ")");
			AdController ads = AdController.instance;
			s.AppendLine("ads shown " + HeyzapAds.shown.Count + ", pacing: win " + ads.secondsBetweenWinAds + "s/" + ads.skipsBetweenWinAds + " skips, lose "
				+ ads.secondsBetweenLoseAds + "s/" + ads.skipsBetweenLoseAds + " skips, skipped so far " + AdController.skippedAdsSoFar + ", iap made " + PlayerPrefsHelper.didMakeIAP);
		} else {
			UIController hud = Find<UIController>();
			s.AppendLine("hud: message \"" + hud.messageLabel.text + "\", progress bar " + hud.progresIndicator.fillAmount.ToString("0.00") + ", life icons " + hud.livesUiObjects.Count(i => i.enabled));
		}
		s.AppendLine("game " + BasePlayerController.gameState + (BasePlayerController.isInBackground ? " (in background)" : "") + ", level " + MazeHelper.currentLevel
			+ " (unlocked " + PlayerPrefsHelper.lastUnlockedLevel + ", built " + MazeHelper.currentGeneratedLevel + "), lives " + BasePlayerController.livesLeft + "/" + BasePlayerController.livesTotal
			+ ", currency " + PlayerPrefsHelper.totalCurrency + ", progress " + MazeHelper.mazeProgress.ToString("0.00"));
		Transform spinning = player.characterObjects[player.characterIndex].transform.FindChild("wheel");
		s.AppendLine("player at " + (Vector2)player.transform.position + " heading " + player.transform.eulerAngles.z.ToString("0") + ", character " + player.characterObjects[player.characterIndex].name
			+ " (" + player.characterActions.action + ", wheel " + spinning.localEulerAngles.x.ToString("0") + "), camera at " + (Vector2)player.cameraPivot.position + " turned "
			+ player.cameraPivot.eulerAngles.z.ToString("0") + ", light " + player.directionalLight.color);
		// Power-ups are listed when their value is above zero. Stack labels are the children named
		// after a PickupType at or above y 0, top first; this leaves out the message texts and the
		// hidden prototype named label.
		s.AppendLine("power-ups: " + string.Join(", ", PlayerStats.values.Where(p => p.Value > 0).Select(p => p.Key + " " + p.Value.ToString("0.0")))
			+ "; scale " + player.transform.localScale.x.ToString("0.00") + " (target " + PlayerStats.scaleTarget + "), speed x" + PlayerStats.speedMultiplier + "; stack: " + string.Join(", ", Find<UIPowerupStack>().transform.Cast<Transform>()
			.Where(t => Enum.IsDefined(typeof(PickupType), t.name) && t.GetComponent<Text>().rectTransform.anchoredPosition.y >= 0).OrderByDescending(t => t.GetComponent<Text>().rectTransform.anchoredPosition.y).Select(t => t.name)));
		LineRenderer trail = LineRendererHelper.instance.GetComponent<LineRenderer>();
		s.AppendLine("breadcrumbs " + OnOff(trail.enabled) + ", " + trail.positionCount + " points");
		SwarmController swarm = player as SwarmController;
		if (swarm != null) {
			SwarmMember[] members = swarm.swarmContainer.Cast<Transform>().Select(t => t.GetComponent<SwarmMember>()).ToArray();
			// A member named Member 3 prints as #3.
			s.AppendLine("swarm: " + members.Count(m => !m.isDead) + "/" + members.Length + " alive; " + string.Join("; ", members.Select(m => m.name.Replace("Member ", "#")
				+ (m.isDead ? " dead" : " " + (Vector2)m.transform.position + (m.inWall ? " in wall" : "") + " " + m.memberBody.GetComponent<Renderer>().material.color))));
		}
		MapMaze(s, player);
	}

	// The maze from above, upper row first: @ the player, E the exit, digits the pickups by PickupType.
	static void MapMaze(StringBuilder s, BasePlayerController player) {
		GameObject maze = Engine.objects.FirstOrDefault(o => o.name == "Maze");
		if (maze == null) return;
		float cell = player.GetComponentInChildren<MazeHelper>().cellSize;
		Dictionary<string, string> at = new Dictionary<string, string>();
		Func<Vector3, string> key = p => Mathf.RoundToInt(2 * p.x / cell) + "," + Mathf.RoundToInt(2 * p.y / cell);
		int size = 0;
		foreach (Transform t in maze.transform) {
			Pickup pickup = t.GetComponent<Pickup>();
			// Each cell has one floor tile, so the side is the square root of the floor count: 36
			// floors give a 6 by 6 map.
			if (t.name.StartsWith("Floor")) size++;
			else if (t.name.StartsWith("Wall")) at[key(t.position)] = "wall";
			else if (t.name == "FinishLevelCollider") at[key(t.position)] = " E ";
			else if (pickup != null && t.gameObject.activeSelf) at[key(t.position)] = " " + (int)pickup.type + " ";
		}
		// The player is rounded to the nearest cell before doubling, so its mark always lands on
		// an even key and replaces any pickup in that cell.
		at[Mathf.RoundToInt(player.transform.position.x / cell) * 2 + "," + Mathf.RoundToInt(player.transform.position.y / cell) * 2] = " @ ";
		size = (int)Math.Round(Math.Sqrt(size));
		// The legend covers PickupType 0 to 7, the eight kinds before COUNT.
		s.AppendLine("maze (pickups: " + string.Join(" ", Enumerable.Range(0, 8).Select(i => i + " " + (PickupType)i)) + "):");
		// Rows go from 2*size-1 down to -1. Odd rows are wall lines drawn with + and ---; even
		// rows are cells, with a | where the key to their left holds a wall. Row -1 is the bottom
		// border, and the top row carries E.
		for (int y = 2 * size - 1; y >= -1; y--) {
			for (int x = 0; x < size; x++) {
				string here;
				at.TryGetValue((2 * x) + "," + y, out here);
				// In a wall row, any entry other than a wall (here the exit) prints its own text
				// in the gap.
				if (y % 2 != 0) s.Append("+" + (here == "wall" ? "---" : here ?? "   "));
				else s.Append((at.ContainsKey((2 * x - 1) + "," + y) ? "|" : " ") + (here ?? "   "));
			}
			// Wall rows close with +; cell rows close with the right border wall at key 2*size-1.
			s.AppendLine(y % 2 != 0 ? "+" : at.ContainsKey((2 * size - 1) + "," + y) ? "|" : " ");
		}
	}

	static void ShowOffice(StringBuilder s) {
		ZombieController z = ZombieController.instance;
		RoomManager rooms = z.roomManager;
		s.AppendLine("player: playing " + z.isPlaying + ", knocked out " + z.isKnockedOut + ", falling " + z.isFalling + ", dead " + z.isDead + ", score " + z.GetScore()
			+ ", play time " + z.totalPlayTime.ToString("0.0") + ", audio " + (z.muteAudio ? "muted" : "on") + ", knockout stars " + OnOff(z.knockoutEffect.gameObject.activeSelf));
		s.AppendLine("rooms: count " + rooms.roomCount + ", floor height " + rooms.floorHeight.ToString("0.00") + ", previous " + (rooms.previousRoom ? rooms.previousRoom.name : "-")
			+ ", current " + (rooms.currentRoom ? rooms.currentRoom.name : "-") + ", next " + (rooms.nextRoom ? rooms.nextRoom.name : "-"));
		foreach (Room r in rooms.GetComponentsInChildren<Room>().Where(r => r.isActive)) {
			s.AppendLine("  " + r.name + (r.specialRoom ? " (special)" : "") + " at " + r.transform.position + " turned " + r.transform.eulerAngles.y.ToString("0")
				+ ", entrance " + r.chosenEntrance.transform.position + ", exit " + r.chosenExit.transform.position + " (indicator " + (r.chosenExit.exitIndicator.gameObject.activeSelf
				? "x " + r.chosenExit.exitIndicator.localPosition.x.ToString("0.00") : "off") + "), colour " + r.floorTiles[0].carpet.sharedMaterial.color + ", fade " + r.state.ToString("0.00"));
		}
		PaperStackDropper stack = z.paperStack;
		s.AppendLine("paper stack: " + (stack.dropped ? "dropped, hit by " + (stack.lastHitObject ? stack.lastHitObject.name : "-") : "in hand") + ", stretch " + stack.stretcher.position.y.ToString("0.00")
			+ ", sheets " + string.Join(" ", stack.rigidbodies.Select(b => (Vector3)b.transform.position + (b.transform.FindChild("shadow").gameObject.activeSelf ? " shadow" : " no shadow"))));
		MovieCamera movie = Find<MovieCamera>();
		s.AppendLine("movie camera: closeup " + movie.closeup.ToString("0.00") + ", size " + movie.GetComponent<Camera>().orthographicSize.ToString("0.00") + " at " + movie.transform.position);
		PlatformSwitcher platform = Find<PlatformSwitcher>();
		s.AppendLine("platform objects: " + string.Join(", ", platform.androidObjects.Concat(platform.iosObjects).Select(o => o.name + " " + OnOff(o.activeSelf)))
			+ "; plant: " + string.Join(", ", Find<TransformSwitcher>().transforms.Where(t => t.gameObject.activeSelf).Select(t => t.name))
			+ "; water _WaveAndDistance " + Find<WaveOffsetAnimator>().GetComponent<Renderer>().material.GetVector("_WaveAndDistance"));
		s.AppendLine("leaderboards: " + string.Join("; ", PlayGameServices.scores.Select(p => p.Key + " " + string.Join(" ", p.Value)))
			+ "; ad credits " + PluginHelper.instance.adCredits + ", ads shown " + HeyzapAds.shown.Count + ", no-ads bought " + PluginHelper.DidPurchaseNoAds);
	}
}
