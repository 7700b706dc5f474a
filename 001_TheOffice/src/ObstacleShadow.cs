/*
 * Hides an obstacle's "shadow" child once its body is tipped away from its starting orientation.
 * The check runs only for rooms the manager holds as previous, current or next (or always, if
 * there is no room), once every frameWait frames, at a random offset per object.
 */
using UnityEngine;

public class ObstacleShadow : MonoBehaviour {

	Room room;
	Rigidbody body;
	Transform shadow;
	Quaternion initialRotation;
	Vector3 initialEulerAngles;
	float angleDifference;
	const int frameWait = 10;
	int frameStep;

	public float threshold = 0.4f;

	void Awake(){
		room = GetComponentInParent<Room>();
		body = GetComponent<Rigidbody>();
		shadow = transform.FindChild( "shadow" );
		initialRotation = transform.localRotation;
		initialEulerAngles = transform.localEulerAngles;
		frameStep = Random.Range( 0, frameWait );
	}

	void Update(){

		bool autoTest = true;
		if (room != null) {
			autoTest = room == room.manager.previousRoom ||
				room == room.manager.currentRoom ||
				room == room.manager.nextRoom;
		}
		if( autoTest &&
		   body && 
			shadow && 
			Time.frameCount%frameWait == frameStep
		   ){
			angleDifference = 0;
			angleDifference += Mathf.Abs( Mathf.DeltaAngle( transform.localEulerAngles.x, initialEulerAngles.x ) );
			angleDifference += Mathf.Abs( Mathf.DeltaAngle( transform.localEulerAngles.y, initialEulerAngles.y ) );
			angleDifference += Mathf.Abs( Mathf.DeltaAngle( transform.localEulerAngles.z, initialEulerAngles.z ) );
			// Wraps the summed deviation into [-45, 45) so that quarter turns count as upright: a
			// sum of 90.2 gives 0.2, which is under the default 0.4 threshold.
			angleDifference = Mathf.Repeat( angleDifference + 45, 90 ) - 45;
			shadow.gameObject.SetActive( Mathf.Abs( angleDifference ) < threshold );
		}
	}
}
