/*
 * Keeps the player's currency, highest unlocked level, last used vehicle and purchase flag in
 * static fields, loaded from PlayerPrefs in Awake. Other scripts read and change these fields
 * directly, then call a save method to store them. The sound and music flags are different: every
 * set writes straight through to storage. A vehicle's unlock state is stored per index, under a
 * key formed by appending the index number. Until Awake runs, the static fields hold their
 * declared defaults.
 */
using UnityEngine;

public class PlayerPrefsHelper : MonoBehaviour
{
	public static int totalCurrency;
	public static int lastUnlockedLevel  = 1;
	public static int lastUsedVehicleIndex;
	public static bool didMakeIAP;
	
	private static string TotalCurrencyKey = "TotalCurrency";
	private static string LastUnlockedLevelKey = "LastUnlockedLevel";
	private static string LastUsedVehicleKey = "LastUsedVehicleKey";
	private static string vehicleUnlockedStatusKey = "VehicleLockedStatusKey";
	private static string didMakeIAPKey = "didMakeIAPKey";
	private static string musicIsOnKey = "MusicIsOnKey";
	private static string soundIsOnKey = "SoundIsOnKey";
	private static string isFirstRunKey = "IsFirstRunKey";

	

	private static bool _soundIsOn;
	public static bool soundIsOn
	{
		set
		{
			_soundIsOn = value;
			PlayerPrefs.SetInt(soundIsOnKey, value ? 1 : 0);
			PlayerPrefs.Save();
		}
		get
		{
			return _soundIsOn;
		}
	}
	private static bool _musicIsOn;
	public static bool musicIsOn
	{
		set
		{
			_musicIsOn = value;
			PlayerPrefs.SetInt(musicIsOnKey, value ? 1 : 0);
			PlayerPrefs.Save();
		}
		get
		{
			return _musicIsOn;
		}
	}
	void Awake()
	{
		totalCurrency = PlayerPrefs.GetInt(TotalCurrencyKey);
		// A missing key reads as 0, which is mapped to level 1, so the first level is always
		// unlocked.
		lastUnlockedLevel = PlayerPrefs.GetInt(LastUnlockedLevelKey) == 0 ? 1 : PlayerPrefs.GetInt(LastUnlockedLevelKey);
		lastUsedVehicleIndex = PlayerPrefs.GetInt(LastUsedVehicleKey);
		didMakeIAP = (PlayerPrefs.GetInt(didMakeIAPKey) == 0) ? false : true; 
		//reset default values if it's first run:
		if (PlayerPrefs.GetInt(isFirstRunKey) == 0)
		{
			// The first-run flag is set before the property setters run; each setter saves, so
			// this flag and the defaults are stored together.
			PlayerPrefs.SetInt(isFirstRunKey, 1);
			soundIsOn = true;
			musicIsOn = true;
		}
		else
		{
			// On later runs the backing fields are loaded directly, so startup does not write to
			// storage again.
			_soundIsOn = PlayerPrefs.GetInt(soundIsOnKey) == 1;
			_musicIsOn = PlayerPrefs.GetInt(musicIsOnKey) == 1;
		}
	}

	public static void saveUserDidMakeIAP()
	{
		didMakeIAP = true;
		PlayerPrefs.SetInt(didMakeIAPKey, 1);
		PlayerPrefs.Save();
	}

	public static void saveTotalCurrency()
	{
		PlayerPrefs.SetInt(TotalCurrencyKey, totalCurrency);
		PlayerPrefs.Save();
	}

	public static void saveLastUnlockedLevel()
	{
		PlayerPrefs.SetInt(LastUnlockedLevelKey, lastUnlockedLevel);
		// Saving the level also stores the current currency.
		saveTotalCurrency();
		PlayerPrefs.Save();
	}

	public static bool getVehicleUnlockedStatus (int vehicleIndex)
	{
		// For example, index 3 reads key "VehicleLockedStatusKey3"; a missing key gives 0, so the
		// vehicle counts as locked.
		return PlayerPrefs.GetInt(vehicleUnlockedStatusKey + vehicleIndex.ToString()) == 1;
	}

	public static void unlockVehicle(int vehicleIndex)
	{
		PlayerPrefs.SetInt(vehicleUnlockedStatusKey + vehicleIndex.ToString(), 1);
		PlayerPrefs.Save();
	}

	public static void SaveLastUsedVehicle(int vehicleIndex)
	{
		lastUsedVehicleIndex = vehicleIndex;
		PlayerPrefs.SetInt(LastUsedVehicleKey, vehicleIndex);
		PlayerPrefs.Save();
	}

	public static void resetPlayerPrefs()
	{
		// The static fields keep their in-memory values until the next Awake reloads them.
		PlayerPrefs.DeleteAll();
	}
}
