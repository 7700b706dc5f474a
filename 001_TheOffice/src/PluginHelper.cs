/*
 * Gathers the game's outside services behind static calls. It covers Play Game Services sign-in,
 * leaderboards and score submission, and interstitial ads through HZInterstitialAd, gated by
 * credits and a no-ads flag kept in PlayerPrefs. It also holds analytics helpers that build
 * key/value maps. Awake must run first, because static members read instance and player, the
 * ZombieController on the same object. The ad listener set up in Start mutes the music during ad
 * audio and clears the player's ad flags when an ad closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Heyzap;
using Prime31;
using TheOffice;

public class PluginHelper : MonoBehaviour {

	public static PluginHelper instance;
	public static ZombieController player;
	private const string noAdsPurchasedKey = "STATUS";

	public string GoogleIABKey;


    public string[] leaderboards;

	public string[] leaderboardsAndroid;

	public string adPublisherId,
		adPublisherIdAndroid;

    public enum ScoreType{
		ShortGame,
		LowScore,
		MediumScore,
		HighScore
	}

	private int lastAdSeconds;
	private int skippedAdsSoFar;

	public int adPreElapsedSeconds;
	public int adSecondsShort, adSkipsShort;
	public int adSecondsHigh, adSkipsHigh;
	public int adSecondsMedium, adSkipsMedium;
	public int adSecondsLow, adSkipsLow;


	public float adCredits;
	public int adRequiredCredits;
	public int adStartingCredits;
	public int adGameOverPenalty;
	private static bool verbose = false;
	/// <summary>
	/// The purchase is stored as an int under noAdsPurchasedKey and counts only when it equals
	/// _NO_ADS_SECRET_CODE, so a missing key (default 0) reads as not purchased. Setting the flag
	/// to true also hides the player's no-ads buttons.
	/// </summary>
	public static bool DidPurchaseNoAds
    {
		
		get{
			if(verbose) printc( "check no ads: " + (PlayerPrefs.GetInt( noAdsPurchasedKey, 0 ) == _NO_ADS_SECRET_CODE) );
			return PlayerPrefs.GetInt( noAdsPurchasedKey, 0 ) == _NO_ADS_SECRET_CODE;
		}
		set{
			
			if(verbose) printc( "set no ads: " + value );
			PlayerPrefs.SetInt( noAdsPurchasedKey, value ? _NO_ADS_SECRET_CODE : 0 );
			if( value ) player.HideNoAdsButtons();
		}
		
    }
    /// <summary>
    /// All four conditions must hold, and credits must strictly exceed the requirement: with
    /// adRequiredCredits at 3, adCredits of 3 shows nothing while 3.5 can. MediumScore results
    /// never get an ad.
    /// </summary>
    public bool ShouldShowAd(ScoreType type)
    {
		return
			adCredits > adRequiredCredits && 
			type != ScoreType.MediumScore &&  
			!DidPurchaseNoAds &&
			HZInterstitialAd.IsAvailable();

    }

    public void ShowAd(ScoreType type)
    {
        if( verbose ) printc("Showing ad...\t" + type.ToString());
		// Showing an ad resets the credit count and the skip counter and stamps the current play
		// time, so credits restart from zero.
		instance.adCredits = 0;
		instance.lastAdSeconds = (int)player.totalPlayTime;
		instance.skippedAdsSoFar = 0;

		HZShowOptions showOptions =  new HZShowOptions(){
			Tag = type.ToString()
		};

		HZInterstitialAd.ShowWithOptions( showOptions );

    }



	void InitAdMediationEngine(){
		HeyzapAds.Start(adPublisherId, HeyzapAds.FLAG_NO_OPTIONS);
		// The state strings come from the ad library. "hide" plays a grunt and clears
		// goingToShowAd and showingAd, while the audio events mute and unmute the music source
		// around the ad's sound.
		HZInterstitialAd.AdDisplayListener listener = delegate(string adState, string adTag) {
			if (adState.Equals("show")) {
			}
			if (adState.Equals("hide")) {
				player.PlayRandomClip (player.gruntsPff, true);
				ZombieController.instance.goingToShowAd = false;
				ZombieController.instance.showingAd = false;
			}
			if (adState.Equals("audio_starting")) {
				player.musicSource.mute = true;
			}
			if (adState.Equals("audio_finished")) {
				player.musicSource.mute = false;
			}

		};
		HZInterstitialAd.SetDisplayListener(listener);
	}

	/// <summary>
	/// Sets the statics before Start runs, because Start, DidPurchaseNoAds and the ad listener all
	/// use player.
	/// </summary>
	private void Awake(){
		instance = this;
		player = GetComponent<ZombieController>();
	}

	void Start(){
		print( "INIT PGS" );
		PlayGameServices.authenticate();
		GPGPlayerInfo info = PlayGameServices.getLocalPlayerInfo();
		printc( "player: " + info.title + " " + info.name + " [" + info.playerId + "]" );


		// Debug builds open the analytics session with the development key; other builds use the
		// Android release key.
		if (Debug.isDebugBuild) {
			StartAnalyticsSession (FlurryDevKey, true);	
		} else {
            StartAnalyticsSession( FlurryAndroidReleaseKey, true );
		}

		InitAdMediationEngine();
	}

    public string noAdsProductName = "NOADS";
	public string noAdsProductNameAndroid = "noads";

    private const int _NO_ADS_SECRET_CODE = 1111;

    public static void PurchaseNoAds(){ //This is hooked onto the button itself

        // Only logs, and only when verbose is on.
        if(verbose) printc( "purchase " + instance.noAdsProductNameAndroid );
    }

    public static void RestorePurchases(){
		string[] productIdentifiers = {instance.noAdsProductNameAndroid};
    }

	[Space(10)]
	public string FlurryDevKey;
	public string FlurryIOSReleaseKey;
	public string FlurryAndroidReleaseKey;
    public static string noAdsPriceString;



	public static void ShowLeaderboards(){
		if(verbose) printc( "show leaderboard(s)" );
		// Opens only the first Android leaderboard, while ReportScore sends to every one of them.
		PlayGameServices.showLeaderboard(instance.leaderboardsAndroid[0]);
	}


	public static void ReportScore(int score){
		if(verbose) printc( "Should report a score of " + score + " points to the leaderboards" );
		for (int i = 0; i < instance.leaderboardsAndroid.Length; i++) {
            // Scores are widened to long and sent with an empty tag.
            PlayGameServices.submitScore(instance.leaderboardsAndroid[i], (long)score, string.Empty);
		}
	}




	void OnEnable(){

	}

	void OnDisable(){

	}

	/// <summary>
	/// On resume (pauseStatus false), sign-in is retried silently.
	/// </summary>
	void OnApplicationPause(bool pauseStatus){
		if (!pauseStatus) {
			PlayGameServices.attemptSilentAuthentication();
		}
	}


	/// <summary>
	/// The analytics helpers only print the event name, and the parameters, when verbose is true.
	/// </summary>
	private static void LogAnalyticsEvent(string eventName, Dictionary<string,string> parameters, bool timed){
		if(verbose) print( "flurry log: " + eventName  );
		if(verbose) parameters.Print();
	}

	private static void LogAnalyticsEvent(string eventName, bool timed){
		if(verbose) print( "flurry log: " + eventName  );
	}

	private static void EndAnalyticsEvent(string eventName, Dictionary<string,string> parameters){
		if(verbose) print( "flurry event end: " + eventName  );
		if(verbose) parameters.Print();
	}

	private static void EndAnalyticsEvent(string eventName){
		if(verbose) print( "flurry event end: " + eventName  );
	}

    private static void StartAnalyticsSession(string apiKey, bool enableCrashReporting = false) {
		if(verbose) print( "flurry init" );
	}

	/// <summary>
	/// Opens the timed "Play" event that LogPlayGameOver closes under the same name.
	/// </summary>
	public static void LogPlayGameStart( int highScore, int sessionGamesPlayed, int totalGamesPlayed, string carriableName ){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add( "session_games_played", sessionGamesPlayed.ToString() );
		data.Add( "total_games_played", totalGamesPlayed.ToString()  );
		data.Add( "high_score", highScore.ToString() );
		data.Add( "carriable_name", carriableName );
		LogAnalyticsEvent( "Play", data, true);
	}

	public static void LogPlayGameOver( string roomName, int finalScore, int crashScore, string orientation, string adStatus ){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add( "crash_score", crashScore.ToString() );
		data.Add( "final_score", finalScore.ToString()  );
		data.Add( "room_name", roomName  );
		data.Add( "orientation", orientation );
		data.Add( "ad_status", adStatus );
		EndAnalyticsEvent( "Play", data);
	}

	/// <summary>
	/// Enter and exit share the "Pause" name, so the exit ends the timed event the entry started;
	/// each side tags its own camera angle key.
	/// </summary>
	public static void LogPauseMode( bool enter, int cameraAngle ){
		Dictionary<string, string> data = new Dictionary<string, string>();
		if( enter ){ //This is the enter pause menu event
			data.Add( "camera_angle_enter", cameraAngle.ToString() );
			LogAnalyticsEvent( "Pause", data, true);
		} else { //This is the exit pause menu event
			data.Add( "camera_angle_exit", cameraAngle.ToString() );
			EndAnalyticsEvent( "Pause", data);
		}
	}

	public static void LogMenuMode( bool enter ){
		if( enter ){
			LogAnalyticsEvent( "Menu", true);
		} else {
			EndAnalyticsEvent( "Menu" );
		}
	}

	public static void LogAudioButton( int switchState ){
		Dictionary<string, string> data = GetButtonParameters();
		data.Add( "switch_state", switchState.ToString() );
		LogAnalyticsEvent( "AudioButtonPress", data, false);
	}
	public static void LogNoAdsButton(){
		LogAnalyticsEvent( "NoAdsButtonPress", GetButtonParameters(), false);
	}

	public static void LogIAPObtain( string product, string result ){
		Dictionary<string, string> data = GetButtonParameters();
		data.Add( "product", product  );
		data.Add( "result", result );
		LogAnalyticsEvent( "IAPObtain", data, false);
	}

	public static void LogGameCenterButton(){
		LogAnalyticsEvent( "GameCenterButtonPress", GetButtonParameters() , false);
	}

	/// <summary>
	/// Records whether a button press came from the pause menu or, if the player isn't paused, from
	/// the game over menu.
	/// </summary>
	private static Dictionary<string, string> GetButtonParameters(){
		Dictionary<string, string> mp = new Dictionary<string, string> ();
		mp.Add ("from", TheOffice.Utils.player.isPaused ? "pause menu" : "game over menu");
		return mp;
	}

	public static void printc(string s){
		print( s );
	}
}
