/*
 * Rotates this transform by rotation degrees per second while the game is Running and in the
 * foreground, optionally scaled by the speed multiplier and the vehicle's speed. In yoyo mode the
 * direction flips every yoYotimeInSeconds; otherwise the deadline is infinite, so it never flips.
 */
using UnityEngine;

public class WheelSpinner : MonoBehaviour {

	public Vector3 rotation;
	public Space space = Space.Self;
	public bool yoyo;
	public float yoYotimeInSeconds;

	private float time;
	private int direction = 1;
	public VehicleController vehicleController;

	public bool speedDependent = true;

	void Start () {
		if( yoyo ){
			time = Time.time + yoYotimeInSeconds;
		} else {
			time = float.PositiveInfinity;
		}
	}
	

	void Update () {
		if( BasePlayerController.gameState == BasePlayerController.GameStateType.Running && !BasePlayerController.isInBackground ){
			if( Time.time < time ){
				if( speedDependent ){
					transform.Rotate( rotation * PlayerStats.speedMultiplier * vehicleController.speed * Time.deltaTime * direction, space );
				} else {
					transform.Rotate( rotation * Time.deltaTime * direction, space );
				}
			} else {
				direction = -direction;
				time = Time.time + yoYotimeInSeconds;
			}
		}
	}

}
