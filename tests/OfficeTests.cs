/*
 * Scene 2, the office: the intro camera, rooms, paper stack, shadows, plugin helper, random clips,
 * platform objects, variants and the wave (002_part). The player stands on the first room's exit, so
 * the desk inside the next room's entrance hits it when that room is placed.
 */
using System.Linq;
using Heyzap;
using Prime31;
using UnityEngine;
using Xunit;
using static Game;

public class OfficeTests {

	// Into a round, once the zoom has passed the close-up, so that a knockout does not restart it.
	static ZombieController Start() {
		Load(2);
		Do("key i");
		Until(() => ZombieController.instance.isPlaying);
		Wait(0.15f);
		return ZombieController.instance;
	}

	[Fact]
	public void KeyIZoomsInAndStartsTheRoundAndKeyOZoomsOut() {
		Load(2);
		MovieCamera movie = Find<MovieCamera>();
		Do("key i", "wait 0.5");
		// Half a second after key i, the zoom is in the middle of its close-up band, and the round
		// has not started yet.
		Assert.InRange(movie.closeup, 0.3f, 0.7f);
		Assert.InRange(movie.GetComponent<Camera>().orthographicSize, 3.5f, 7.5f);
		Assert.False(ZombieController.instance.isPlaying);
		Until(() => ZombieController.instance.isPlaying);
		// At the start of a round the next room is the starting room itself.
		Assert.Equal(ZombieController.instance.roomManager.startingRoom, ZombieController.instance.roomManager.nextRoom);
		Do("key o", "wait 1");
		Assert.InRange(movie.closeup, 0.3f, 0.7f);
	}

	[Fact]
	public void EachNextRoomMeetsTheCurrentExitOneStepHigherColouredWhileTheOldOneHides() {
		RoomManager rooms = Start().roomManager;
		Room first = rooms.startingRoom;
		Vector3 swing = first.chosenExit.exitIndicator.localPosition;
		Wait(0.3f);
		// The exit indicator moves over 0.3 s.
		Assert.NotEqual(swing, first.chosenExit.exitIndicator.localPosition);
		for (int i = 1; i <= 6; i++) {
			Room current = rooms.nextRoom;
			int direction = current.chosenExit.GetPortalDirection();
			Do("click RoomManager.PlaceNextRoom", "wait 0.5");
			Room next = rooms.nextRoom;
			Assert.Equal(current, rooms.currentRoom);
			Vector3 step = next.chosenEntrance.transform.position - current.chosenExit.transform.position;
			// Each new entrance sits one direction offset from the current exit and stepHeight
			// higher, so room i stands at i × stepHeight; room 2, for example, stands at 2 ×
			// stepHeight.
			Assert.Equal(TheOffice.Utils.GetDirectionOffset(direction) + new Vector3(0, rooms.stepHeight, 0), step);
			Assert.Equal(i * rooms.stepHeight, next.transform.position.y, 3);
			Assert.Contains(next.floorTiles[0].carpet.sharedMaterial, rooms.materialPalette.Cast<Material>());
		}
		// Six placements later, the first room has been moved to y = 1000 with every renderer
		// switched off.
		Assert.Equal(1000, first.transform.position.y);
		Assert.DoesNotContain(first.GetComponentsInChildren<Renderer>(), r => r.enabled);
	}

	[Fact]
	public void ThePaperStackSpringsAndAnObstacleHittingItOrThePlayerKnocksThePlayerOut() {
		ZombieController player = Start();
		PaperStackDropper stack = player.paperStack;
		Transform sheet = stack.rigidbodies[2].transform;
		float rest = sheet.localPosition.y;
		// A pinch lifts the third sheet 1% to 12.5% above its resting height within 0.02 s; 3 s
		// later it is back at rest, to one decimal place.
		Do("click PaperStackDropper.Pinch 1", "wait 0.02");
		Assert.InRange(sheet.localPosition.y, rest * 1.01f, rest * 1.125f);
		Wait(3);
		Assert.Equal(rest, sheet.localPosition.y, 1);
		// Placing the next room knocks the player out: the stack drops, and the sheet is
		// unparented until key o restarts the round.
		Do("click RoomManager.PlaceNextRoom", "wait 0.1");
		Assert.True(player.isKnockedOut);
		Assert.True(stack.dropped);
		Assert.Null(sheet.parent);
		Do("key o");
		Until(() => player.isPlaying);
		Wait(0.15f);
		Assert.False(stack.dropped);
		Assert.Equal(stack.transform, sheet.parent);
		Transform chair = player.roomManager.startingRoom.transform.FindChild("chair");
		// A chair moved 0.8 units to the player's left knocks the player out again, and the stack
		// records the chair as the object that hit.
		chair.position = player.transform.position + new Vector3(-0.8f, 0, 0);
		Wait(0.1f);
		Assert.True(player.isKnockedOut);
		Assert.Equal(chair.gameObject, stack.lastHitObject);
	}

	[Fact]
	public void AnObstacleLosesItsShadowWhenItTipsPastTheThreshold() {
		Transform chair = Start().roomManager.startingRoom.transform.FindChild("chair");
		Transform shadow = chair.FindChild("shadow");
		Wait(0.3f);
		Assert.True(shadow.gameObject.activeSelf);
		// Tipping the chair 30° about x hides its shadow; standing it upright shows the shadow
		// again.
		chair.localRotation = Quaternion.Euler(30, 0, 0);
		Wait(0.3f);
		Assert.False(shadow.gameObject.activeSelf);
		chair.localRotation = Quaternion.identity;
		Wait(0.3f);
		Assert.True(shadow.gameObject.activeSelf);
	}

	[Fact]
	public void ThePluginHelperReportsScoresAndShowsAdsByCreditsWhileNoAdsStaysUnbought() {
		ZombieController player = Start();
		PluginHelper plugins = PluginHelper.instance;
		int ads = HeyzapAds.shown.Count;
		Do("click RoomManager.PlaceNextRoom", "wait 0.1", "click PluginHelper.ShowLeaderboards");
		// The first knockout reports a score of 0 to the rooms_android leaderboard and earns one
		// ad credit without showing an ad.
		Assert.Equal(0, PlayGameServices.scores["rooms_android"].Last());
		Assert.Contains(Debug.lines, l => l.StartsWith("Leaderboard rooms_android"));
		Assert.Equal(1, plugins.adCredits);
		Assert.Equal(ads, HeyzapAds.shown.Count);
		Do("wait 0.5", "key o");
		Until(() => player.isPlaying);
		Do("wait 0.15", "click RoomManager.PlaceNextRoom", "wait 0.1");
		// The second knockout shows an ad, which spends the credit; after it a grunt is played.
		Assert.Equal(ads + 1, HeyzapAds.shown.Count);
		Assert.True(player.showingAd);
		Assert.Equal(0, plugins.adCredits);
		Wait(HeyzapAds.adSeconds);
		Assert.False(player.goingToShowAd);
		Assert.Contains(AudioSource.played.Last(), new[] { "pff", "uff", "argh" });
		Do("click PluginHelper.PurchaseNoAds", "click PluginHelper.RestorePurchases", "click PluginHelper.LogNoAdsButton", "click PluginHelper.LogMenuMode true");
		// None of the no-ads commands leaves the no-ads purchase bought.
		Assert.False(PluginHelper.DidPurchaseNoAds);
		plugins.adCredits = 100;
		// Even with 100 credits, a medium score shows no ad, while a high score does.
		Assert.False(plugins.ShouldShowAd(PluginHelper.ScoreType.MediumScore));
		Assert.True(plugins.ShouldShowAd(PluginHelper.ScoreType.HighScore));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void RandomClipsNeverRepeatTheLastAndStaySilentWhileTheAudioIsMuted() {
		ZombieController player = Start();
		AudioSource.played.Clear();
		for (int i = 0; i < 30; i++) player.gruntsPff.PlayRandomClip();
		// Thirty plays stay under the stub's cap of 50, so every play is kept and neighbours can
		// be compared.
		Assert.Equal(30, AudioSource.played.Count);
		for (int i = 1; i < 30; i++) Assert.NotEqual(AudioSource.played[i - 1], AudioSource.played[i]);
		Do("click ZombieController.AudioButtonPressed");
		player.gruntsPff.PlayRandomClip();
		// The stub records muted plays too, so a count still at 30 means the clip was not played
		// at all.
		Assert.Equal(30, AudioSource.played.Count);
		Assert.True(player.musicSource.mute);
	}

	[Fact]
	public void OnlyTheAndroidObjectsAreActive() {
		Load(2);
		PlatformSwitcher platform = Find<PlatformSwitcher>();
		Assert.All(platform.androidObjects, o => Assert.True(o.activeSelf));
		Assert.All(platform.iosObjects, o => Assert.False(o.activeSelf));
	}

	[Fact]
	public void SwitchTransformActivatesExactlyOneVariant() {
		Load(2);
		TransformSwitcher plant = Find<TransformSwitcher>();
		for (int i = 0; i < 10; i++) {
			Do("click TransformSwitcher.switchTransform");
			Assert.Single(plant.transforms, t => t.gameObject.activeSelf);
		}
	}

	[Fact]
	public void TheWaveDriftsEveryFrame() {
		Load(2);
		// Reading material gives the renderer its own copy, which the animator's changes are read
		// from.
		Material water = Find<WaveOffsetAnimator>().GetComponent<Renderer>().material;
		Vector4 before = water.GetVector("_WaveAndDistance");
		Wait(1);
		Vector4 after = water.GetVector("_WaveAndDistance");
		// Over 1 s the wave's x grows and its y shrinks, while w stays the same.
		Assert.True(after.x > before.x && after.y < before.y);
		Assert.Equal(before.w, after.w);
	}

	// The rules the tests above rest on.

	[Fact]
	public void SpecialRoomsComeAtTheirIntervalAndRoomsOnlyWithinTheirBounds() {
		RoomManager rooms = Start().roomManager;
		for (int count = 0; count <= 9; count++) {
			rooms.roomCount = count;
			rooms.PlaceNextRoom();
			// Counting rooms from 0 to 9, the special room comes at counts 3, 6 and 9.
			Assert.Equal(count == 3 || count == 6 || count == 9, rooms.nextRoom.specialRoom);
		}
		Room kitchen = rooms.GetComponentsInChildren<Room>().First(r => r.name == "Kitchen");
		// With untilScore 4 and 5 rooms counted, the kitchen is never chosen in 20 placements.
		kitchen.untilScore = 4;
		rooms.roomCount = 5;
		for (int i = 0; i < 20; i++) {
			rooms.PlaceNextRoom();
			Assert.NotEqual(kitchen, rooms.nextRoom);
		}
		// Special rooms due at every count from 3: with the only one already next, an ordinary room follows.
		rooms.secondSpecialRoom = 4;
		for (int count = 3; count <= 4; count++) {
			rooms.roomCount = count;
			rooms.PlaceNextRoom();
		}
		Assert.False(rooms.nextRoom.specialRoom);
	}

	[Fact]
	public void TileIndicesFollowTheWorldAndEachEdgeGivesItsPortalDirection() {
		Room lobby = Start().roomManager.startingRoom;
		FloorTile entrance = lobby.entrances[0], exit = lobby.exits[0];
		Assert.Equal(90, entrance.GetPortalDirection(true));
		Assert.Equal(90, exit.GetPortalDirection());
		lobby.transform.Rotate(Vector3.up, 90);
		lobby.CalculateRoomIndices();
		// Turning the lobby 90° about up and recomputing the indices puts the entrance at (1, 2)
		// and turns both portals from 90 to 180, with the size still 3 by 3.
		Assert.Equal(new[] { 1, 2 }, new[] { entrance.iPos, entrance.jPos });
		Assert.Equal(180, entrance.GetPortalDirection(true));
		Assert.Equal(180, exit.GetPortalDirection());
		Assert.Equal(new Vector2(3, 3), lobby.size);
		Assert.Equal(Vector3.back, TheOffice.Utils.GetDirectionOffset(180));
		// The offset for 180 is back; for 45, which is none of the four axes, it is Vector3.one.
		Assert.Equal(Vector3.one, TheOffice.Utils.GetDirectionOffset(45));
	}

	[Fact]
	public void TheSpringRestsInsideItsSlackBandAndActsBeyondIt() {
		Resort spring = new Resort { minLength = 1, maxLength = 2, position = new Vector3(1.5f, 0, 0) };
		// At 1.5, inside the band from 1 to 2, an update leaves the position as it is.
		spring.Update(0.1f);
		Assert.Equal(1.5f, spring.position.x);
		spring.position = new Vector3(3, 0, 0);
		// At 3, past maxLength, the update pulls the spring back.
		spring.Update(0.1f);
		Assert.True(spring.position.x < 3);
		spring.Stop();
		// After Stop, an offset of 0.5 from the destination grows on the next update instead of
		// being pulled back.
		spring.position = spring.destination + new Vector3(0.5f, 0, 0);
		spring.Update(0.1f);
		Assert.True(spring.position.x > spring.destination.x + 0.5f);
		spring.maxAmplitude = 1;
		spring.Update(0.1f);
		// With maxAmplitude 1, the next update leaves the position at length 1, to three places.
		Assert.Equal(1, spring.position.magnitude, 3);
	}
}
