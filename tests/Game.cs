/*
 * Test helpers: each test loads a scene of the example's scene list on a fresh preferences file and
 * drives it with the example's own commands, as a player would.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game {
	public static void Load(int scene, string prefs = "", bool debugBuild = false) {
		Debug.output = null;
		Debug.isDebugBuild = debugBuild;
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests.prefs");
		File.WriteAllText(PlayerPrefs.path, prefs.Replace(' ', '\t').Replace(';', '\n'));
		PlayerPrefs.Reload();
		Engine.errors.Clear();
		AudioSource.played.Clear();
		BasePlayerController.gameState = BasePlayerController.GameStateType.None;
		BasePlayerController.isInBackground = true;
		AdController.lastAdSeconds = (int)Time.fixedTime;
		AdController.skippedAdsSoFar = 0;
		Scenes.Register();
		Engine.LoadScene(scene);
		Wait(0.5f);
	}

	public static void Wait(float seconds) { Engine.Run(seconds, Scenes.frameTime); }

	// Runs frames until the condition holds, for at most a minute of game time.
	public static void Until(System.Func<bool> condition) {
		for (int i = 0; i < 3000 && !condition(); i++) Engine.Frame(Scenes.frameTime);
		Assert.True(condition());
	}

	public static void Do(params string[] commands) {
		foreach (string c in commands) Host.Execute(c);
	}

	public static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	public static UIManager UI { get { return UIManager.instance; } }
	public static VehicleController Vehicle { get { return Find<VehicleController>(); } }

	// From the start screen into a running round, once the maze's start animation is over.
	public static void Play() {
		Do("click startPlayButtonPressed", "wait 0.5", "click homePlayButtonPressed");
		Until(() => BasePlayerController.gameState == BasePlayerController.GameStateType.Running);
	}

	public static int Saved(string key) {
		PlayerPrefs.Reload();
		return PlayerPrefs.GetInt(key);
	}
}
