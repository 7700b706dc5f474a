/*
 * A collision-driven player: touching a Pickup animates the eyes and consumes the pickup, anything
 * else kills it, and entering FinishLevelCollider wins.
 */
using UnityEngine;

public class VehicleController : BasePlayerController {

	void OnCollisionEnter (Collision coll) {
		print (coll.gameObject.name);

		Pickup p = coll.gameObject.GetComponent<Pickup> ();
		if (p) {
			CharacterHelper ch = characterObjects[characterIndex].GetComponent<CharacterHelper>();
			if (ch != null) {
				ch.doEyesAnimation();
			}
			p.soundController = soundController;
			p.Consume(this);
		} else {
			Die ();
		}
	}

	void OnTriggerEnter (Collider coll) {
		if (coll.gameObject.name == "FinishLevelCollider") {
			Win(coll.transform);
		}
	}
		
}
