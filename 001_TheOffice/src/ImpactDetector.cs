/*
 * Kills the shared ZombieController when this body hits an obstacleTag object during live play,
 * after placing its knockout effect one unit camera-ward of the first contact point.
 */
using UnityEngine;

public class ImpactDetector : MonoBehaviour {

	private ZombieController player;
	public string obstacleTag;
	
	private void Start () {
		player = ZombieController.instance;
	}

	private void OnCollisionEnter( Collision coll ){
		if( coll.gameObject.tag == obstacleTag && player.isPlaying && !player.isDead && !player.isKnockedOut ){
			player.knockoutEffect.position = coll.contacts[0].point - Camera.main.transform.forward * 1;
            player.paperStack.lastHitObject = coll.gameObject;
			player.Die( false );
		}
	}

}
