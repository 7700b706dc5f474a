/*
 * Creates four AudioSources on its own object: looping music, pickups, effects, and win/lose. Each
 * play method swaps the clip on a shared source, so a new sound cuts off the last one on that
 * source. The sound and music flags persist through PlayerPrefsHelper, and setting the static
 * properties applies them at once through the instance.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {

	public static SoundController instance;
	[HideInInspector]
	public AudioSource musicSource;
	public AudioClip musicClip;
	[Range(0,1f)]
	public float musicVolume = 1f;

	private AudioSource pickupSource;
	[Range(0,1f)]
	public float pickupVolume = 1f;
	public AudioClip breadCrumbClip;

	private AudioSource effectsSource;
	[Range(0,1f)]
	public float effectsVolume = 1f;
	public AudioClip deathAudioClip;
	public AudioClip buttonClick;
	public AudioClip characterClick;
	public AudioClip heartFall;
	public AudioClip heartBeat;

	private AudioSource winLooseAudioSource;
	[Range(0,1f)]
	public float winLooseVolume = 1f;
	public AudioClip winAudioClip;
	public AudioClip looseAudioClip;

	public static bool soundIsOn{
		set{
			PlayerPrefsHelper.soundIsOn = value;
			// The instance must exist and Start must have created the sources before this is set.
			instance.updateSoundStatus();
		}
		get{
			return PlayerPrefsHelper.soundIsOn;
		}
	}

	public static bool musicIsOn{
		set{
			PlayerPrefsHelper.musicIsOn = value;
			instance.updateMusicStatus();
		}
		get{
			return PlayerPrefsHelper.musicIsOn;
		}
	}

	/// <summary>
	/// The first instance is kept; later ones only log a warning.
	/// </summary>
	void Awake () {
		if (instance)
			Debug.LogWarning ("Only one instance of this script is allowed");
		else
			instance = this;
	}

	// Use this for initialization
	void Start () {
		// The sources are created here, so play methods called before Start find no source.
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.clip = musicClip;
		musicSource.loop = true;
		musicSource.volume = musicVolume;

		pickupSource = gameObject.AddComponent<AudioSource>();
		effectsSource = gameObject.AddComponent<AudioSource>();
		winLooseAudioSource = gameObject.AddComponent<AudioSource>();

		updateSoundStatus();
		updateMusicStatus();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void playCharacterSelectSound(){
		effectsSource.clip = characterClick;
		effectsSource.Play();
	}

	public void playHeartFall(){
		effectsSource.clip = heartFall;
		effectsSource.Play();
	}

	public void playHeartBeat(){
		effectsSource.clip = heartBeat;
		effectsSource.Play();
	}

	public void playUIButtonSound(){
		effectsSource.clip = buttonClick;
		effectsSource.Play();
	}

	public void playBreadcrumbSound(){
			pickupSource.clip = breadCrumbClip;
			pickupSource.Play();
	}

	public void playDeathSound(){
			effectsSource.clip = deathAudioClip;
			effectsSource.Play();
	}

	public void playWinSound(){
			winLooseAudioSource.clip = winAudioClip;
			winLooseAudioSource.Play();
	}

	public void playLooseSound(){
			winLooseAudioSource.clip = looseAudioClip;
			winLooseAudioSource.Play();
	}

	void updateMusicStatus(){
		if(!PlayerPrefsHelper.musicIsOn){
			musicSource.Stop();
		}else{
			musicSource.Play();
		}
	}

	void updateSoundStatus(){
		if (!PlayerPrefsHelper.soundIsOn) {
			// Muting sets volume to 0 and leaves the sources running, while music is stopped
			// instead.
			pickupSource.volume = 0f;
			effectsSource.volume = 0f;
			winLooseAudioSource.volume = 0f;
        } else {
			pickupSource.volume = pickupVolume;
			effectsSource.volume = effectsVolume;
			winLooseAudioSource.volume = winLooseVolume;
		}
	}
}
