/*
 * Plain stand-in for Prime31's Play Game Services plugin (a sign-in and leaderboard service, not
 * rebuilt here): the local player is always signed in, and each leaderboard keeps the scores sent to it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31 {

	public class GPGPlayerInfo {
		public string title, name, playerId;
	}

	public static class PlayGameServices {
		public static readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();
		static bool signedIn;

		public static void authenticate() { signedIn = true; }
		public static void attemptSilentAuthentication() { signedIn = true; }

		public static GPGPlayerInfo getLocalPlayerInfo() {
			return new GPGPlayerInfo { title = signedIn ? "Player" : "", name = System.Environment.UserName, playerId = "local" };
		}

		public static void submitScore(string leaderboardId, long score, string tag) {
			if (!scores.ContainsKey(leaderboardId)) scores[leaderboardId] = new List<long>();
			scores[leaderboardId].Add(score);
		}

		public static void showLeaderboard(string leaderboardId) {
			List<long> board;
			scores.TryGetValue(leaderboardId, out board);
			Debug.Log("Leaderboard " + leaderboardId + ": " + (board == null ? "no scores" : string.Join(", ", board.OrderByDescending(s => s))));
		}
	}
}
