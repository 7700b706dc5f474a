/*
 * The office's player: it carries the paper stack through the chain of rooms. StartPlaying begins a
 * round with the stack back in hand and the first room placed; Die ends it, knocked out by an obstacle
 * or falling, drops the stack, reports the score (rooms passed) and shows an ad when the plugin
 * helper's credits allow one.
 */
using UnityEngine;
using TheOffice;

public class ZombieController : MonoBehaviour {

	public static ZombieController instance;

	public bool isPlaying, isDead, isKnockedOut, isFalling, isPaused;
	public bool muteAudio;
	public bool goingToShowAd, showingAd;
	public float totalPlayTime;

	public Transform knockoutEffect;
	public PaperStackDropper paperStack;
	public RoomManager roomManager;
	public AudioSource musicSource;
	public ShuffledAudioSource gruntsPff;
	public GameObject[] noAdsButtons;

	void Awake() {
		instance = this;
		Utils.player = this;
	}

	void Start() {
		PluginHelper.instance.adCredits = PluginHelper.instance.adStartingCredits;
	}

	void Update() {
		if (isPlaying) {
			totalPlayTime += Time.deltaTime;
		}
	}

	public void StartPlaying() {
		isPlaying = true;
		isDead = isKnockedOut = isFalling = false;
		knockoutEffect.gameObject.SetActive(false);
		paperStack.Redo();
		roomManager.roomCount = 0;
		roomManager.PlaceFirstRoom();
	}

	public void Die(bool falling) {
		if (isDead) {
			return;
		}
		isPlaying = false;
		isDead = true;
		isFalling = falling;
		isKnockedOut = !falling;
		knockoutEffect.gameObject.SetActive(isKnockedOut);
		paperStack.Drop();
		PluginHelper.ReportScore(GetScore());

		PluginHelper plugins = PluginHelper.instance;
		plugins.adCredits += plugins.adGameOverPenalty;
		PluginHelper.ScoreType type = GetScore() > 0 ? PluginHelper.ScoreType.LowScore : PluginHelper.ScoreType.ShortGame;
		if (plugins.ShouldShowAd(type)) {
			goingToShowAd = showingAd = true;
			plugins.ShowAd(type);
		}
	}

	public int GetScore() {
		return roomManager.roomCount;
	}

	public void HideNoAdsButtons() {
		foreach (GameObject button in noAdsButtons) {
			button.SetActive(false);
		}
	}

	public void PlayRandomClip(ShuffledAudioSource clips, bool interrupt) {
		clips.PlayRandomClip(interrupt);
	}

	// The audio button: mutes or unmutes the music and the random clips.
	public void AudioButtonPressed() {
		muteAudio = !muteAudio;
		musicSource.mute = muteAudio;
		PluginHelper.LogAudioButton(muteAudio ? 0 : 1);
	}
}
