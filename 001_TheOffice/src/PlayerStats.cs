/*
 * Keeps pickup effects as a static dictionary from PickupType to a timer or counter. ChangeStats
 * applies a picked-up item. Update counts timed effects down each frame and folds the active ones
 * into scaleTarget and speedMultiplier, which the player reads. Values are cleared whenever the
 * game is not Running.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerStats : MonoBehaviour {
	public static Dictionary <PickupType, float> values;
	public static PlayerStats instance;
	public static int bestScore;

	public static float scaleTarget = 1.0f;
	public static float speedMultiplier = 1.0f;

	private static bool valuesClean = true;

	public PickupType pickupTest = PickupType.COUNT; 
	public bool accelerateOnBreadbrumbs;
	public float breadcrumbTime = 3;

	BasePlayerController bpc;

	public static void ChangeStats (PickupType pickupType, BasePlayerController consumer) {
		if (pickupType == PickupType.Bomb) {
			// A bomb only uses up an active shield; without a shield the consumer dies.
			if (values [PickupType.Shield] == 1) { // equal to 1, since 1 means active 
				values [PickupType.Shield] = 0;
			} else if (consumer)
				consumer.Die ();
		} else if (pickupType == PickupType.Coin)
			values[PickupType.Coin]++;
		else if (pickupType == PickupType.Shield) {
			values [PickupType.Shield] = 1; // 1 is active
		}else if (pickupType == PickupType.Breadcrumbs) {
			// The breadcrumb timer is set to the full time, not added to.
			values[PickupType.Breadcrumbs] =  instance.breadcrumbTime;
		}else 
			values[pickupType] += 5;
		
		// Marks the values dirty so Update clears them while the game isn't Running.
		valuesClean = false;
	}

	public static int GetScore () {
		float coins = 0;
		values.TryGetValue (PickupType.Coin, out coins);
		// Missing entries read as 0; the cast truncates.
		return (int)coins;
	}



	public static void Print () {
		string message = "STATS:";
		for	(int i = 0; i < (int)PickupType.COUNT; i++) {
			float val = 0;
			values.TryGetValue ((PickupType)i, out val);
			message += "\n\t" + (PickupType)i + "\t-\t" + val;
		}
		print (message);
	}

	public static void ResetValues () {
		for	(int i = 0; i < (int)PickupType.COUNT; i++) {
			values [(PickupType)i] = 0;
		}
	}

	void Awake () {
		if (instance)
			Debug.LogWarning ("Only one instance of this script is allowed");
		else
			instance = this;
		bpc = transform.GetComponentInChildren<BasePlayerController>();
		// Every key is created and zeroed here, before ChangeStats or Update index the dictionary.
		values = new Dictionary<PickupType, float> ();
		ResetValues ();
	}

	void Update () {
		if (BasePlayerController.gameState != BasePlayerController.GameStateType.Running && !valuesClean)
			ResetValues ();

		// Inspector test hook: the chosen pickup is applied once, then cleared back to COUNT.
		if (pickupTest != PickupType.COUNT) {
			ChangeStats (pickupTest, null);
			pickupTest = PickupType.COUNT;
		}

		scaleTarget = 1.0f;
		speedMultiplier = 1.0f;

		// Effects multiply: Enlarge plus Shrink gives scale 1, and SlowDown plus accelerated
		// breadcrumbs gives speed 1.
		for	(int i = 0; i < (int)PickupType.COUNT; i++) {
			PickupType pickup = (PickupType)i;
			// Coins and Shield are counters, not timers, so they don't decay.
			if (pickup != PickupType.Coin && pickup != PickupType.Shield)
				values [pickup] -= Time.deltaTime;
			
			values [pickup] = Mathf.Max (0.0f, values [pickup]);
			
			if (values [pickup] > 0.0f)
				switch (pickup){
				case PickupType.Enlarge:
					scaleTarget *= 2;
					break;
				case PickupType.Shrink:
					scaleTarget *= 0.5f;
					break;
				case PickupType.SlowDown:
					speedMultiplier *= 0.5f;
					break;
				case PickupType.Breadcrumbs:
					if (accelerateOnBreadbrumbs) {
						speedMultiplier *= 2.0f;
					}
					break;
				}
		}
		if (bpc)
			bpc.transform.localScale = Vector3.Lerp (bpc.transform.localScale, Vector3.one * scaleTarget, Time.deltaTime * 5);
		if (LineRendererHelper.instance) {
			LineRendererHelper.SetEnabled (values [PickupType.Breadcrumbs] > 0);
		}
	}
}
