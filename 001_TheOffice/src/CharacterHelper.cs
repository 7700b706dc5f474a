/*
 * Sits on each playable character: its shadow, and the eyes' blink.
 */
using UnityEngine;

public class CharacterHelper : MonoBehaviour {

	public GameObject shadow;
	public Animation eyes;

	public void doEyesAnimation() {
		if (eyes) {
			eyes.Play("Blink");
		}
	}
}
