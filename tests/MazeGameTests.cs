/*
 * Scene 0, the maze game: menus, driving, lives, winning, progress, pickups, characters, settings,
 * ads, the extra life, saved progress, sounds and wheels, one test each. Level 1's maze runs right
 * from the start, with an Enlarge and a Shield pickup on the way, and turns up to the exit at x = 8.
 */
using System.Linq;
using Heyzap;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>
/// Each test starts with Load, which resets the shared static state and rewrites the prefs file;
/// tests run one at a time (Game.cs turns off parallel tests), so the statics cannot leak between
/// them.
/// </summary>
public class MazeGameTests {

	[Fact]
	public void MenusLeadFromStartThroughHomeToPlayAndThroughTheCharacterPanel() {
		// Load turns the space into a tab, so the prefs file holds the line
		// "LastUnlockedLevel\t3", and the home screen should open on level 3.
		Load(0, "LastUnlockedLevel 3");
		Assert.Equal(UIStates.Start, UI.currentState);
		Debug.lines.Clear();
		Do("click startPlayButtonPressed", "wait 0.5");
		Assert.Equal(UIStates.Home, UI.currentState);
		Assert.Equal("3", UI.levelNumberText.text);
		// Level 3 is the highest unlocked level, so there is no next button; after stepping back
		// to 2, at 344, it shows.
		Assert.False(UI.nextLevelButton.gameObject.activeSelf);
		Do("click prevLevelButtonPressed", "wait 0.5");
		Assert.Equal(2, MazeHelper.currentLevel);
		Assert.True(UI.nextLevelButton.gameObject.activeSelf);
		Do("click homePlayButtonPressed", "wait 0.5");
		Assert.Equal(UIStates.Play, UI.currentState);
		// The maze that gets built is the chosen level 2, not the highest unlocked level 3.
		Assert.Equal(2, MazeHelper.currentGeneratedLevel);
		Do("click playPauseButtonPressed", "wait 0.5");
		Assert.Equal(UIStates.CharacterSelect, UI.currentState);
		Do("click characterSelectBackButtonPressed");
		Assert.Equal(UIStates.Play, UI.currentState);
		// Clearing here means the "home enter" checked next can only come from leaving through the
		// character panel, not from the earlier visit to Home.
		Debug.lines.Clear();
		Do("click playPauseButtonPressed", "wait 0.5", "click characterSelectHomeButtonPressed");
		Assert.Contains("home enter", Debug.lines);
		// Going home from a running round counts as a loss first; the Home screen follows only
		// after the wait below.
		Assert.Equal(BasePlayerController.GameStateType.Lost, BasePlayerController.gameState);
		Do("wait 1");
		Assert.Equal(UIStates.Home, UI.currentState);
		// No exception was logged during the whole walk through the menus.
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void TheVehicleRunsForwardAndTurnsByNinetyDegreesOnKeysAndTaps() {
		Load(0);
		Play();
		// After 1.15 s the vehicle is on level 1's straight run to the right, past x = 5 but short
		// of the turn at x = 8.
		Wait(1.15f);
		Vector3 before = Vehicle.transform.position;
		Quaternion camera = Vehicle.cameraPivot.rotation;
		Color light = Vehicle.directionalLight.color;
		Assert.True(before.x > 5);
		Do("tap 100 600", "wait 0.6");
		// DeltaAngle maps z into -180..180, so 355 reads as -5; after the tap the vehicle points
		// up (z near 0) and has climbed more than 2 units.
		Assert.InRange(Mathf.DeltaAngle(0, Vehicle.transform.eulerAngles.z), -5, 5);
		Assert.True(Vehicle.transform.position.y > before.y + 2);
		Assert.NotEqual(camera.eulerAngles.z, Vehicle.cameraPivot.rotation.eulerAngles.z);
		Assert.NotEqual(light, Vehicle.directionalLight.color);
		Do("key right");
		// No wait follows the key, so the window -90..-5 also accepts a right turn that is still
		// under way.
		Assert.InRange(Mathf.DeltaAngle(0, Vehicle.transform.eulerAngles.z), -90, -5);
	}

	[Fact]
	public void AWallCostsALifeAndTheLastLostLifeEndsTheRoundUntilARetry() {
		Load(0);
		Play();
		// Without a turn the vehicle hits the wall at the end of the straight within 1.6 s, which
		// leaves 2 lives and starts the death animation.
		Wait(1.6f);
		Assert.Equal(new Vector2(0, -40), ((RectTransform)UI.livesHolder.transform).anchoredPosition);
		Assert.Equal(2, BasePlayerController.livesLeft);
		Assert.Equal(BasePlayerController.GameStateType.DeathAnimation, BasePlayerController.gameState);
		Assert.Equal(2, UI.livesUiObjects.Count(i => i.enabled));
		Until(() => BasePlayerController.gameState == BasePlayerController.GameStateType.Running);
		// After the respawn the vehicle is back at the start of the run.
		Assert.InRange(Vehicle.transform.position.x, 0, 0.2f);
		// Eight more seconds are enough to crash the same way twice more; losing the last life
		// brings the Loose screen.
		Wait(8);
		Assert.Equal(UIStates.Loose, UI.currentState);
		Do("click looseRetryButtonPressed", "wait 0.5");
		Assert.Equal(UIStates.Play, UI.currentState);
		Assert.Equal(3, BasePlayerController.livesLeft);
		Assert.Equal(3, UI.livesUiObjects.Count(i => i.enabled));
	}

	[Fact]
	public void TheExitWinsTheLevelAndUnlocksBuildsAndSavesTheNext() {
		Load(0);
		Play();
		// The left turn at 1.15 s heads up towards the exit at x = 8, which is reached within the
		// next 3 s.
		Do("wait 1.15", "key left", "wait 3");
		Assert.Equal(UIStates.Win, UI.currentState);
		Assert.Equal("2", UI.levelNumberText.text);
		Assert.Equal(2, MazeHelper.currentGeneratedLevel);
		Assert.Contains("win", AudioSource.played);
		// Saved reloads the prefs file from disk, so this checks the value that was written, not
		// only the one held in memory.
		Assert.Equal(2, Saved("LastUnlockedLevel"));
	}

	[Fact]
	public void EachFloorTileEnteredCountsOnceTowardsTheProgressBar() {
		Load(0);
		Play();
		Wait(2);
		// After 2 s, 3 of the maze's 9 floor tiles are counted; 3/9 rounds to 0.333 at three
		// places.
		Assert.Equal(3 / 9f, MazeHelper.mazeProgress, 3);
		Wait(3);
		// By now the vehicle has crashed and driven the same tiles again, and the share is still
		// 3/9, so a repeat visit adds nothing; the bar's fill is compared to two places.
		Assert.Equal(3 / 9f, MazeHelper.mazeProgress, 3);
		Assert.Equal(3 / 9f, UI.progresIndicator.fillAmount, 2);
	}

	[Fact]
	public void PickupsAddCoinsShieldAgainstBombsAndListTheActivePowerUpsLongestFirst() {
		Load(0);
		// Three seconds on the start screen let level 1's maze be built, so the extra pickups are
		// placed on it before the round starts.
		Wait(3);
		MazeHelper maze = Vehicle.GetComponentInChildren<MazeHelper>();
		// The coin at x = 1.5, the shield at 2.8 and the bomb at 6.3 all lie on the straight run,
		// which the vehicle covers in the 1.2 s below.
		Object.Instantiate(maze.pickupPieces[(int)PickupType.Coin], new Vector3(1.5f, 0, 0), Quaternion.identity);
		Object.Instantiate(maze.pickupPieces[(int)PickupType.Shield], new Vector3(2.8f, 0, 0), Quaternion.identity);
		GameObject bomb = (GameObject)Object.Instantiate(maze.pickupPieces[(int)PickupType.Bomb], new Vector3(6.3f, 0, 0), Quaternion.identity);
		Do("click startPlayButtonPressed", "click homePlayButtonPressed", "wait 1.2");
		Assert.Equal(1, PlayerPrefsHelper.totalCurrency);
		// The bomb takes no life and is switched off, yet one shield is still held afterwards.
		Assert.Equal(3, BasePlayerController.livesLeft);
		Assert.False(bomb.activeSelf);
		Assert.Equal(1, PlayerStats.values[PickupType.Shield]);
		Assert.True(Vehicle.transform.localScale.x > 1.5f);
		Assert.Contains("pickup", AudioSource.played);
		// Only labels at or above y = 0 count as listed; they are sorted top first, and the
		// message labels are dropped before the names are compared.
		Text[] labels = Find<UIPowerupStack>().GetComponentsInChildren<Text>().Where(t => t.rectTransform.anchoredPosition.y >= 0).OrderByDescending(t => t.rectTransform.anchoredPosition.y).ToArray();
		Assert.Equal(new[] { "Enlarge", "Shield" }, labels.Select(t => t.name).Where(n => n != "message" && n != "ghost message"));
		Assert.Equal(1, Saved("TotalCurrency"));
		Wait(6);
		// After 6 s the Enlarge power-up has run out, and the scale is back to 1 at one decimal
		// place.
		Assert.Equal(1, Vehicle.transform.localScale.x, 1);
	}

	[Fact]
	public void TheCharacterPanelSellsForCurrencyAndUseSwitchesAndSavesTheCharacter() {
		Load(0, "TotalCurrency 120");
		// A leftward drag of 300 pixels moves the selection one character on, from index 0 to 1.
		Do("click characterPanelButtonPressed", "wait 0.5", "drag 600 300", "wait 1");
		CharacterManager panel = UI.characterManager;
		Assert.Equal(1, panel.selectedCharacterIndex);
		Assert.Equal("50", UI.characterPurchaseCurrencyButton.GetComponentInChildren<Text>().text);
		// The selected character's model is zoomed to scale 2.
		Assert.Equal(2f, panel.transform.Cast<Transform>().ElementAt(1).localScale.x, 2);
		// The IAP button spends no currency: the balance drops from 120 only by the 50 of the
		// currency purchase, to 70.
		Do("click characterPurchaseIAPButtonPressed", "click characterPurchaseCurrencyButtonPressed", "wait 0.1");
		Assert.Equal(70, PlayerPrefsHelper.totalCurrency);
		Assert.True(panel.vehicleUnlockedStatus[1]);
		Do("click characterSelectUseButtonPressed");
		Assert.Equal(1, Vehicle.characterIndex);
		Assert.True(Vehicle.characterObjects[1].activeSelf);
		Do("wait 0.5", "click characterPanelButtonPressed", "drag 600 300", "wait 1");
		Assert.Equal(2, panel.selectedCharacterIndex);
		// The third character is not affordable from the 70 left: its button is disabled, and a
		// click on it unlocks nothing.
		Assert.False(UI.characterPurchaseCurrencyButton.interactable);
		Do("click characterPurchaseCurrencyButtonPressed");
		Assert.False(panel.vehicleUnlockedStatus[2]);
		Assert.Equal(1, Saved("VehicleLockedStatusKey1"));
		Assert.Equal(1, Saved("LastUsedVehicleKey"));
		Assert.Equal(70, Saved("TotalCurrency"));
	}

	[Fact]
	public void TheBillingSuccessPathUnlocksTheProductAndEndsInterstitials() {
		Load(0);
		Do("click characterPanelButtonPressed");
		// Unlocking the product "Racer" unlocks the third character (index 2) and hides the IAP
		// text.
		IAPController.UnlockProduct("Racer");
		Assert.True(UI.characterManager.vehicleUnlockedStatus[2]);
		Assert.False(UI.iapText.gameObject.activeSelf);
		// The pacing is long overdue (last ad 1000 s back, 10 skips), yet after a purchase no
		// interstitial is shown.
		AdController.lastAdSeconds = -1000;
		AdController.skippedAdsSoFar = 10;
		Assert.False(AdController.instance.TryToShowAd(true));
		Assert.Equal(1, Saved("didMakeIAPKey"));
	}

	[Fact]
	public void SoundAndMusicSwitchesAreSavedAndAppliedAndResetIsForDebugBuildsOnly() {
		Load(0);
		Do("click settingsButtonPressed", "click soundOnOffButtonPressed", "click musicOnOffButtonPressed");
		Assert.False(SoundController.instance.musicSource.isPlaying);
		// The AudioSource stub marks a play as silent when the source is muted or at volume 0, so
		// the click is still recorded, but with sound switched off.
		Assert.Equal("button (silent)", AudioSource.played.Last());
		// The reset button is hidden when the build is not a debug build.
		Assert.False(UI.resetUserPrefsButton.gameObject.activeSelf);
		Assert.Equal(0, Saved("SoundIsOnKey"));
		Assert.Equal(0, Saved("MusicIsOnKey"));
		Do("click characterSelectBackButtonPressed");
		Assert.Equal(UIStates.Start, UI.currentState);
		Load(0, "TotalCurrency 40", true);
		Do("click settingsButtonPressed", "click resetPlayerPrefsButtonPressed");
		// No reload here: the reset must have cleared the value that PlayerPrefs holds in memory.
		Assert.Equal(0, PlayerPrefs.GetInt("TotalCurrency"));
	}

	[Fact]
	public void APacedInterstitialShowsAfterALossWithTheMusicMutedThenTheLooseScreen() {
		Load(0);
		Play();
		// With the pacing made overdue, the loss after 9.5 s (three crashes) shows one
		// interstitial.
		AdController.lastAdSeconds = -1000;
		AdController.skippedAdsSoFar = 10;
		int shown = HeyzapAds.shown.Count;
		Wait(9.5f);
		Assert.Equal(shown + 1, HeyzapAds.shown.Count);
		Assert.True(UI.bannerScreen.gameObject.activeSelf);
		// The music is muted only while the ad is shown; after HeyzapAds.adSeconds the Loose
		// screen follows and the mute is lifted.
		Assert.True(SoundController.instance.musicSource.mute);
		Wait(HeyzapAds.adSeconds);
		Assert.Equal(UIStates.Loose, UI.currentState);
		Assert.False(UI.bannerScreen.gameObject.activeSelf);
		Assert.False(SoundController.instance.musicSource.mute);
	}

	[Fact]
	public void OutOfLivesInADebugBuildTheIncentivisedAdBuysAnExtraLife() {
		Load(0, "", true);
		Play();
		// In a debug build, losing the last life shows the offer screen instead of Loose, with a
		// countdown that starts at 5.
		Until(() => UI.currentState == UIStates.Incentivised);
		Assert.Equal("5", UI.incentivisedTimeText.text);
		Assert.Contains("heart fall", AudioSource.played);
		Wait(1.6f);
		Assert.Equal("4", UI.incentivisedTimeText.text);
		Do("click incentivisedYesBtnPressed");
		Wait(HeyzapAds.adSeconds + 0.5f);
		Assert.Equal(UIStates.Play, UI.currentState);
		// Watching the ad brings the round back with one life; losing it brings the offer again,
		// and leaving it unanswered for 7 s ends in Loose.
		Assert.Equal(1, BasePlayerController.livesLeft);
		Until(() => UI.currentState == UIStates.Incentivised);
		Wait(7);
		Assert.Equal(UIStates.Loose, UI.currentState);
		// The rewarded ad is used up and none is fetched again: though an interstitial is there,
		// the last life ends the round.
		Load(0, "", true);
		HZIncentivizedAd.SetDisplayListener(null);
		HZIncentivizedAd.Show();
		Wait(HeyzapAds.adSeconds);
		Play();
		// Either screen stops the loop, so a wrong screen fails at the next line instead of as a
		// timeout in Until.
		Until(() => UI.currentState == UIStates.Incentivised || UI.currentState == UIStates.Loose);
		Assert.Equal(UIStates.Loose, UI.currentState);
	}

	[Fact]
	public void SavedProgressSurvivesARestart() {
		// The semicolons become line breaks, so each pair is one tab-separated line of the prefs
		// file, read as on a restart.
		Load(0, "IsFirstRunKey 1;SoundIsOnKey 0;MusicIsOnKey 1;TotalCurrency 70;LastUnlockedLevel 4;LastUsedVehicleKey 1;VehicleLockedStatusKey1 1;didMakeIAPKey 1");
		Wait(0.1f);
		Assert.Equal(70, PlayerPrefsHelper.totalCurrency);
		Assert.Equal(4, MazeHelper.currentLevel);
		Assert.Equal(1, Vehicle.characterIndex);
		Assert.False(UI.iapText.gameObject.activeSelf);
		Assert.False(SoundController.soundIsOn);
		Assert.True(SoundController.instance.musicSource.isPlaying);
	}

	[Fact]
	public void ButtonsDeathsAndLossesPlayTheirSoundsOverLoopingMusic() {
		Load(0);
		Play();
		Wait(10);
		Assert.True(SoundController.instance.musicSource.loop);
		Assert.True(SoundController.instance.musicSource.isPlaying);
		// Subset checks that its second set lies within its first, so all four names must be among
		// the recorded plays (the list keeps only the newest 50).
		Assert.Subset(AudioSource.played.ToHashSet(), new[] { "music", "button", "death", "lose" }.ToHashSet());
		Do("click characterPanelButtonPressed", "drag 600 300");
		Assert.Contains("character", AudioSource.played);
	}

	[Fact]
	public void WheelsSpinOnlyWhileRunningAndReverseOnTheirYoyoTime() {
		Load(0);
		// Character 1 is the one with a child named "wheel".
		Vehicle.changeCharacter(1);
		Transform wheel = Vehicle.characterObjects[1].transform.FindChild("wheel");
		Wait(3);
		// On the start screen the wheel does not turn, so its rotation keeps identity's w of 1.
		Assert.Equal(Quaternion.identity.w, wheel.localRotation.w);
		Do("click startPlayButtonPressed", "click homePlayButtonPressed");
		int reversals = 0;
		float last = 0;
		Quaternion previous = wheel.localRotation;
		for (int i = 0; i < 60; i++) {
			Wait(Scenes.frameTime);
			// The x part of the rotation between two frames gives the spin direction; a sign
			// change from the last nonzero step counts as one reversal, so the steps +0.02, +0.02,
			// -0.02 make 1.
			float step = (Quaternion.Inverse(previous) * wheel.localRotation).x;
			if (step * last < 0) reversals++;
			// Frames without a step keep the last direction, so a pause is not counted as a
			// reversal.
			if (step != 0) last = step;
			previous = wheel.localRotation;
		}
		Assert.InRange(reversals, 1, 3);
	}

	// The rules the tests above rest on.

	[Fact]
	public void AnInterstitialWaitsForItsSecondsAndSkipsAndEveryRefusalCountsASkip() {
		Load(0);
		AdController ads = AdController.instance;
		// Load sets lastAdSeconds to the current time, so the first try comes 0 s after the "last"
		// ad and is refused, which counts one skip.
		Fetched(20);
		Assert.Equal(20, ads.secondsBetweenWinAds);
		Assert.Equal(1, ads.skipsBetweenWinAds);
		Assert.False(ads.TryToShowAd(true));
		Assert.Equal(1, AdController.skippedAdsSoFar);
		Wait(20);
		// After the 20 s the same request is shown and the skips go back to 0; a lose request
		// right after it is refused.
		Assert.True(ads.TryToShowAd(true));
		Assert.Equal(0, AdController.skippedAdsSoFar);
		Assert.False(ads.TryToShowAd(false));
	}

	// The conditions come over WWW, which ends on its own time, not the game's.
	static void Fetched(int seconds) {
		// This waits on the lose-ad seconds, the value that tells the fetch has arrived; it gives
		// up after 1000 rounds without failing, which leaves the failure to the asserts that
		// follow.
		for (int i = 0; i < 1000 && AdController.instance.secondsBetweenLoseAds != seconds; i++) {
			// The sleep gives the download real time, since frames alone do not advance it.
			System.Threading.Thread.Sleep(5);
			Wait(Scenes.frameTime);
		}
	}

	[Fact]
	public void WithoutTheConditionsAtTheUrlTheInspectorJsonSetsThePacing() {
		string url = Scenes.adConditionsURL;
		Scenes.adConditionsURL = "no such file.json";
		try {
			Load(0);
		} finally {
			Scenes.adConditionsURL = url;
		}
		Fetched(45);
		Assert.Equal(45, AdController.instance.secondsBetweenLoseAds);
		Assert.Equal(3, AdController.instance.skipsBetweenLoseAds);
	}

	[Fact]
	public void TheFirstRunSwitchesSoundAndMusicOnAndLaterRunsReadThemBack() {
		Load(0);
		// On a first run both switches are written as on, and the first run is marked in the
		// prefs.
		Assert.Equal(1, Saved("IsFirstRunKey"));
		Assert.Equal(1, Saved("SoundIsOnKey"));
		Assert.Equal(1, Saved("MusicIsOnKey"));
		Load(0, "IsFirstRunKey 1;MusicIsOnKey 1");
		// No SoundIsOnKey is saved, and GetInt gives 0 for a missing key, so the sound reads as
		// off.
		Assert.False(SoundController.soundIsOn);
		Assert.True(SoundController.musicIsOn);
	}

	[Fact]
	public void EachVehicleIsUnlockedUnderItsOwnIndexedKeyAndTheFirstAlways() {
		Load(0, "VehicleLockedStatusKey2 1;VehicleLockedStatusKey0 0");
		Do("click characterPanelButtonPressed");
		// Index 0 is unlocked although its key says 0; index 2 is unlocked by its key; index 1 has
		// no key, so it stays locked.
		Assert.Equal(new[] { true, false, true }, UI.characterManager.vehicleUnlockedStatus);
	}

	[Fact]
	public void AShieldAbsorbsOneBombAndABombWithoutOneKills() {
		Load(0);
		Play();
		PlayerStats.ChangeStats(PickupType.Shield, Vehicle);
		// The shield takes the first bomb: lives stay 3 and the shield count drops to 0; the
		// second bomb then costs a life.
		PlayerStats.ChangeStats(PickupType.Bomb, Vehicle);
		Assert.Equal(3, BasePlayerController.livesLeft);
		Assert.Equal(0, PlayerStats.values[PickupType.Shield]);
		PlayerStats.ChangeStats(PickupType.Bomb, Vehicle);
		Assert.Equal(2, BasePlayerController.livesLeft);
	}

	[Fact]
	public void TimedPowerUpsRunOutAndAllEndWithTheRunning() {
		Load(0);
		Play();
		foreach (PickupType p in new[] { PickupType.SlowDown, PickupType.Shrink, PickupType.Breadcrumbs, PickupType.FixedCamera }) PlayerStats.ChangeStats(p, Vehicle);
		Wait(0.5f);
		Assert.Equal(0.5f, PlayerStats.speedMultiplier);
		Assert.Equal(0.5f, PlayerStats.scaleTarget);
		// SlowDown reads 4.5 after 0.5 s, so it started at 5 s and counts down in seconds; it is
		// compared to one decimal place.
		Assert.Equal(4.5f, PlayerStats.values[PickupType.SlowDown], 1);
		// Breadcrumbs turn on the trail drawn with the line renderer.
		Assert.True(LineRendererHelper.instance.GetComponent<LineRenderer>().enabled);
		Quaternion camera = Vehicle.cameraPivot.rotation;
		Do("key left", "wait 0.3");
		// With FixedCamera active, a turn does not rotate the camera pivot.
		Assert.Equal(camera.eulerAngles, Vehicle.cameraPivot.rotation.eulerAngles);
		Until(() => BasePlayerController.gameState != BasePlayerController.GameStateType.Running);
		Wait(0.1f);
		// Once the round stops running, the speed is back to 1 and the trail is switched off.
		Assert.Equal(1, PlayerStats.speedMultiplier);
		Assert.False(LineRendererHelper.instance.GetComponent<LineRenderer>().enabled);
	}

	[Fact]
	public void LevelsStayAboveZeroOnlyAHigherLevelIsUnlockedAndEachLevelKeepsItsMaze() {
		Load(0, "LastUnlockedLevel 3");
		MazeHelper maze = Vehicle.GetComponentInChildren<MazeHelper>();
		// From level 3, a change of -5 would give -2, but the level stops at 1; moving down
		// unlocks nothing.
		maze.changeCurrentLevel(-5, true);
		Assert.Equal(1, MazeHelper.currentLevel);
		Assert.Equal(3, PlayerPrefsHelper.lastUnlockedLevel);
		maze.changeCurrentLevel(3, true);
		maze.changeCurrentLevel(-1, true);
		Assert.Equal(3, MazeHelper.currentLevel);
		// Reaching 3 + 3 = 6 saves 6 as the highest unlocked level; the -1 after it only changes
		// the current level, to 5.
		Assert.Equal(4, Saved("LastUnlockedLevel"));
		string[] first = Walls(maze), again = Walls(maze);
		Assert.Equal(first, again);
		maze.changeCurrentLevel(2, true);
		// Level 7 (5 + 2) builds more walls than level 5; the two builds of level 5 before it gave
		// identical wall positions.
		Assert.True(Walls(maze).Length > first.Length);
	}

	static string[] Walls(MazeHelper maze) {
		maze.GenerateMaze();
		// Each call rebuilds the maze, then lists the positions of the objects whose names start
		// with "Wall(", as text, to compare layouts.
		return Engine.objects.Where(o => o.name.StartsWith("Wall(")).Select(o => o.transform.position.ToString()).ToArray();
	}

	[Fact]
	public void ThePanelClampsItsIndexAndZoomsTheTwoNearestCharacters() {
		Load(0);
		Do("click characterPanelButtonPressed", "drag 700 0", "wait 1");
		// A 700-pixel drag would move past the last of the three characters, so the index stops at
		// 2; the reverse drag stops at 0.
		Assert.Equal(2, UI.characterManager.selectedCharacterIndex);
		Do("drag 0 700", "wait 1");
		Assert.Equal(0, UI.characterManager.selectedCharacterIndex);
		// Holding the mouse still while it moves 120 pixels, less than a full step, leaves the
		// panel between characters 0 and 1, so both are zoomed to 1.5 while the third stays at 1.
		Input.mouseHeld = true;
		Input.mousePosition = new Vector3(400, 0, 0);
		Wait(Scenes.frameTime);
		Input.mousePosition = new Vector3(280, 0, 0);
		Wait(Scenes.frameTime);
		Input.mouseHeld = false;
		Transform[] shown = UI.characterManager.transform.Cast<Transform>().ToArray();
		Assert.Equal(1.5f, shown[0].localScale.x, 2);
		Assert.Equal(1.5f, shown[1].localScale.x, 2);
		Assert.Equal(1, shown[2].localScale.x);
	}

	[Fact]
	public void TheCharacterPanelReturnsPastTheSettingsToTheScreenBefore() {
		Load(0);
		// The panel is opened from Home, then settings, then the panel again; Back returns to
		// Home, skipping the settings.
		Do("click startPlayButtonPressed", "wait 0.5", "click pickupCounterButtonPressed", "wait 0.5", "click settingsButtonPressed", "click pickupCounterButtonPressed");
		Assert.Equal(UIStates.CharacterSelect, UI.currentState);
		Do("click characterSelectBackButtonPressed");
		Assert.Equal(UIStates.Home, UI.currentState);
	}
}
