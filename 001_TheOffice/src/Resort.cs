/*
 * Moves a point towards or away from a destination like a spring with a slack band: no force acts
 * while the distance lies between minLength and maxLength, and the caller must call Update once
 * per frame to advance it.
 */
using UnityEngine;

/// <summary>
/// Dynamic, velocity driven spring. Call Update every frame to drive the movement.
/// </summary>
[System.Serializable]
public class Resort {

	public float 	elasticity = 100f;
	public float 	friction   = 0.01f;	// Fraction of the velocity lost per update.
	public Vector3 	destination, position;
	private Vector3 velocity;
	public float 	minLength, maxLength;
	public float 	maxAmplitude;

	public void Update( float deltaTime = -1 ) {
		if ( deltaTime < 0 )
			deltaTime = Time.deltaTime;

		var distance  = Vector3.Distance ( position, destination );
		var direction = Vector3.Normalize( destination - position );

		var difference = 0f;
		// Negative when too close, which pushes away; positive when too far. For example, distance
		// 3 with maxLength 2 gives 1, adding elasticity times deltaTime of velocity towards the
		// destination.
		if      ( distance < minLength ) difference = distance - minLength;
		else if ( distance > maxLength ) difference = distance - maxLength;

		velocity += elasticity * direction * difference * deltaTime;
		velocity *= 1f - friction;
		position += velocity * deltaTime;
		if ( maxAmplitude > 0 )
			position = Vector3.ClampMagnitude( position, maxAmplitude );
	}

	public void Stop() {
		destination = position;
		velocity    = Vector3.zero;
	}
}
