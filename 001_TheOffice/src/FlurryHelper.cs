/*
 * Analytics events of the maze game: each is always printed, with its parameters.
 */
using UnityEngine;
using System.Collections.Generic;
using TheOffice;

/// <summary>
/// A class of static log methods; nothing in it keeps state between calls.
/// </summary>
public class FlurryHelper {

	/// <summary>
	/// Each log method puts its one value in a new dictionary under a fixed key and passes it to
	/// logEvent; levels go in as text, so level 3 is logged as "3".
	/// </summary>
	public static void logUnlockCharacter(string characterName) {
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("character_name", characterName);
		logEvent("UnlockCharacter", data);
	}

	public static void logLoose(int level) {
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("level", level.ToString());
		logEvent("Loose", data);
	}

	public static void logFinishLevel(int level) {
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("level", level.ToString());
		logEvent("FinishLevel", data);
	}

	/// <summary>
	/// Only prints: the event name after a fixed prefix, then the parameters through the
	/// dictionary's Print extension.
	/// </summary>
	static void logEvent(string eventName, Dictionary<string, string> parameters) {
		MonoBehaviour.print("flurry log: " + eventName);
		parameters.Print();
	}
}
