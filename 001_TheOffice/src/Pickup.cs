/*
 * A pickup lying in the maze. Consume applies it to the player's stats, adds a coin to the saved
 * currency, plays the pickup sound and takes the pickup out of play.
 */
using UnityEngine;

public class Pickup : MonoBehaviour {

	public PickupType type;
	[HideInInspector]
	public SoundController soundController;

	public void Consume(BasePlayerController consumer) {
		PlayerStats.ChangeStats(type, consumer);
		if (type == PickupType.Coin) {
			PlayerPrefsHelper.totalCurrency++;
			PlayerPrefsHelper.saveTotalCurrency();
		}
		if (soundController) {
			soundController.playBreadcrumbSound();
		}
		gameObject.SetActive(false);
	}

	// Coins and bombs act at once; the other pickups stay active for a while and are listed.
	public static bool ShouldLogPickup(PickupType type) {
		return type != PickupType.Coin && type != PickupType.Bomb;
	}
}
