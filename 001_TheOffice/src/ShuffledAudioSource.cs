/*
 * Plays a random clip from its list through an AudioSource it adds to its own object at wake-up.
 * When there are at least two clips it never repeats the last one, and it skips playback while
 * audio is muted or the object is inactive.
 */
using UnityEngine;
using TheOffice;

// This script plays a random audio clip from an array. 
// It will not play the same clip twice in a row.

public class ShuffledAudioSource : MonoBehaviour {

	AudioSource source;
	public AudioClip[] clips;
	float originalPitch;
	[Range(0,1)]   public float volume = 1f;
	[Range(0.5f,2)] public float pitch = 1f;
	int previousClipIndex = -1;

	void Awake() {
		source   = gameObject.AddComponent <AudioSource>();
		// Pitch variations are offset from this captured value, so they do not build up over
		// calls.
		originalPitch = pitch;
	}

	void Update() {
		// Allow us to change these values at runtime.
		source.volume = volume;
		source.pitch  = pitch;
	}

	public void PlayRandomClip(bool interrupt, float pitchVariation) {
		pitch = originalPitch + Random.Range(-pitchVariation, pitchVariation);
		PlayRandomClip(interrupt);
	}

	public void PlayRandomClip(float pitchVariation) {
		pitch = originalPitch + Random.Range(-pitchVariation, pitchVariation);
		PlayRandomClip(true);
	}

	public void PlayRandomClip(bool interrupt = true) {
		if (Utils.player.muteAudio) return;
		if (!gameObject.activeInHierarchy) return;

		// Without interrupt, a clip that is still playing is left alone and nothing new starts.
		if (interrupt || !source.isPlaying) {
			if (clips.Length > 0) {
				int clipIndex = 0;
				if (clips.Length > 1)
					do {
						clipIndex = Random.Range(0, clips.Length);
					} while(clipIndex == previousClipIndex);

				previousClipIndex = clipIndex;
				source.clip       = clips[clipIndex];
				source.Play();
			}
		}
	}

	public void Stop() {
		source.Stop();
	}
}
