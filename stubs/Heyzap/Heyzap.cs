/*
 * Plain stand-in for the Heyzap ad network SDK (an ad service, not rebuilt here). Once started it always
 * has an ad; a shown ad reports "show" and "audio_starting", stays on screen for adSeconds of game time,
 * then reports "audio_finished" and "hide", and an incentivised one "incentivized_result_complete".
 */
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap {

	public static class HeyzapAds {
		public const int FLAG_NO_OPTIONS = 0;
		internal static bool started;
		public static float adSeconds = 3;
		// The tags of the ads shown, newest last.
		public static readonly List<string> shown = new List<string>();

		public static void Start(string publisherId, int flags) { started = true; }

		internal static void Show(string tag, System.Action<string> report, bool incentivised) {
			shown.Add(tag);
			report("show");
			report("audio_starting");
			new GameObject("[ad " + tag + "]").AddComponent<AdScreen>().Set(report, incentivised);
		}
	}

	class AdScreen : MonoBehaviour {
		System.Action<string> report;
		bool incentivised;
		float left;

		internal void Set(System.Action<string> report, bool incentivised) {
			this.report = report;
			this.incentivised = incentivised;
			left = HeyzapAds.adSeconds;
		}

		void Update() {
			left -= Time.deltaTime;
			if (left > 0) return;
			Destroy(gameObject);
			report("audio_finished");
			report("hide");
			if (incentivised) report("incentivized_result_complete");
		}
	}

	public class HZShowOptions {
		public string Tag;
	}

	public static class HZInterstitialAd {
		public delegate void AdDisplayListener(string adState, string adTag);
		static AdDisplayListener listener;

		public static void SetDisplayListener(AdDisplayListener l) { listener = l; }
		public static bool IsAvailable() { return HeyzapAds.started; }
		public static void Show() { ShowWithOptions(new HZShowOptions { Tag = "default" }); }

		public static void ShowWithOptions(HZShowOptions options) {
			HeyzapAds.Show(options.Tag, state => { if (listener != null) listener(state, options.Tag); }, false);
		}
	}

	public static class HZIncentivizedAd {
		public delegate void AdDisplayListener(string adState, string adTag);
		static AdDisplayListener listener;
		static bool fetched;

		public static void SetDisplayListener(AdDisplayListener l) { listener = l; }
		public static void Fetch() { fetched = HeyzapAds.started; }
		public static bool IsAvailable() { return fetched; }

		public static void Show() {
			if (!fetched) return;
			fetched = false;
			HeyzapAds.Show("incentivized", state => { if (listener != null) listener(state, "incentivized"); }, true);
		}
	}
}
