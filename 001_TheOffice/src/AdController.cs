/*
 * Starts Heyzap, fetches ad pacing rules as JSON from a URL, and decides after each round whether
 * to show an interstitial. Interstitial and incentivised ads share the static lastAdSeconds and
 * skippedAdsSoFar fields, so both pace against one clock and one skip counter. The display
 * listeners mute game music while ad audio plays and tell UIManager when an ad closes or a reward
 * completes. Start assigns instance, so it must run before other scripts use it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;
using Heyzap;

public class AdController : MonoBehaviour {

	public static AdController instance;
	public string publisherId;
	public static int lastAdSeconds;
	public static int skippedAdsSoFar;
	public int secondsBetweenWinAds;
	public int skipsBetweenWinAds;
	public int secondsBetweenLoseAds;
	public int skipsBetweenLoseAds;
	public int secondsBetweenIncentivisedAds;
	public int skipsBetweenIncentivisedAds;
	[Space(10)]
	public string adConditionsURL;
	[Multiline]
	public string adConditionsJSON;

	void Start () 
	{
		instance = this;
		// The fetch runs in the background; until it finishes, the pacing fields keep their
		// inspector values.
		StartCoroutine(RetrieveAdConditions());

		HeyzapAds.Start(publisherId, HeyzapAds.FLAG_NO_OPTIONS);

		//show interstitial ad callbacks and set listener
		HZInterstitialAd.AdDisplayListener interstitialListener = delegate(string adState, string adTag) {
			
			if(adState.Equals("show"))
			{
				//aid did show
			}
			
	 		if(adState.Equals("hide"))
			{
				//aid is hidden
				UIManager.instance.finishedShowingBanner();
			}
			
			if(adState.Equals("audio_starting"))
			{
				//ad audio starting (returning to the app)
				SoundController.instance.musicSource.mute = true;
			}
			
			if(adState.Equals("audio_finished"))
			{
				//ad audio finished (returning to the game)
				SoundController.instance.musicSource.mute = false;

			}
		};
		HZInterstitialAd.SetDisplayListener(interstitialListener);

		HZIncentivizedAd.AdDisplayListener incentivisedListener = delegate(string adState, string adTag) 
		{
			print(adState);

			if (adState.Equals("incentivized_result_complete"))
			{
				UIManager.instance.incentivisedBannerFinishedShowing();
				SoundController.instance.musicSource.mute = false;
			}
			
			if (adState.Equals("incentivized_result_incomplete"))
			{
				SoundController.instance.musicSource.mute = false;
			}

			// Fetches again after every incentivised event, so another ad is loading for the next
			// request.
			HZIncentivizedAd.Fetch();
		};
		HZIncentivizedAd.SetDisplayListener(incentivisedListener);

		HZIncentivizedAd.Fetch();
	}

	IEnumerator RetrieveAdConditions ()
	{
		print("Retrieving ad conditions from " + adConditionsURL + "...");

		WWW www = new WWW(adConditionsURL);
		yield return www;

		if (www.isDone && string.IsNullOrEmpty(www.error) && www.text != string.Empty)
		{
			adConditionsJSON = www.text;
		}
		else
		{
			// On failure, adConditionsJSON keeps its inspector text, which is then parsed as the
			// fallback.
			print("Retrieve failed from " + adConditionsURL + ", using default values");
		}

		// MiniJSON returns integers as long, so each value is unboxed as long and then narrowed to
		// int; a missing key throws.
		Dictionary<string,object> dict = Json.Deserialize(adConditionsJSON) as Dictionary<string,object>;
		
		secondsBetweenWinAds = (int)(long)dict["secondsBetweenWinAds"];
		skipsBetweenWinAds = (int)(long)dict["skipsBetweenWinAds"];
		secondsBetweenLoseAds = (int)(long)dict["secondsBetweenLoseAds"];
		skipsBetweenLoseAds = (int)(long)dict["skipsBetweenLoseAds"];
		secondsBetweenIncentivisedAds = (int)(long)dict["secondsBetweenIncentivisedAds"];
		skipsBetweenIncentivisedAds = (int)(long)dict["skipsBetweenIncentivisedAds"];

		yield return null;
	}

	public bool TryToShowAd(bool won)
	{
		bool show = HZInterstitialAd.IsAvailable();
		show &= !PlayerPrefsHelper.didMakeIAP; // user didn't make IAP

		if (won)
		{
			// Win and lose rounds use separate thresholds. Example: lastAdSeconds 100,
			// secondsBetweenWinAds 60, skipsBetweenWinAds 2 means an ad can show only once
			// fixedTime is at least 160 and at least two calls have been skipped.
			show &= Time.fixedTime >= lastAdSeconds + secondsBetweenWinAds; //we got to the point where we can show it
			show &= skippedAdsSoFar >= skipsBetweenWinAds; //we skipped so many
		}
		else
		{
			show &= Time.fixedTime >= lastAdSeconds + secondsBetweenLoseAds; //we got to the point where we can show it
			show &= skippedAdsSoFar >= skipsBetweenLoseAds; //we skipped so many
		}

		if (show)
		{
			print("Showing ad...");
			// Showing an ad restarts both pacing measures.
			lastAdSeconds = (int)Time.fixedTime;
			skippedAdsSoFar = 0;
			HZInterstitialAd.Show();
		}
		else
		{
			print("Skipped ad...");
			// Every refused call counts as a skip, including those for buyers or when no ad is
			// available.
			skippedAdsSoFar ++;
		}

		return show;
	}

	public bool CanShowIncentivised()
	{
		bool show = HZIncentivizedAd.IsAvailable();
		// This only checks; nothing is counted or reset here, so callers follow it with
		// ShowIncentivised.
		show &= Time.fixedTime >= lastAdSeconds + secondsBetweenIncentivisedAds; //we got to the point where we can show it
		show &= skippedAdsSoFar >= skipsBetweenIncentivisedAds; //we skipped so many

		return show;
	}

	public void ShowIncentivised()
	{
		print("Show incentivised ad...");
		// Resets the shared pacing, so the next interstitial also waits the full interval.
		lastAdSeconds = (int)Time.fixedTime;
		skippedAdsSoFar = 0;
		HZIncentivizedAd.Show();
		// Music stays muted until the listener receives a complete or incomplete result.
		SoundController.instance.musicSource.mute = true;
	}
}
