/*
 * The breadcrumb trail: while the game runs it adds the player's position to the line each time the
 * player has moved minDistance, and the line shows only while it is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineRendererHelper : MonoBehaviour {

	public static LineRendererHelper instance;
	public Transform target;

	const float minDistance = 0.5f;
	LineRenderer line;
	Vector3 lastPoint;

	void Awake() {
		instance = this;
		line = GetComponent<LineRenderer>();
	}

	void Update() {
		if (BasePlayerController.gameState != BasePlayerController.GameStateType.Running) {
			return;
		}
		if (line.positionCount == 0 || Vector3.Distance(lastPoint, target.position) >= minDistance) {
			lastPoint = target.position;
			line.positionCount++;
			line.SetPosition(line.positionCount - 1, lastPoint);
		}
	}

	// Starts the trail again; hide also takes it off the screen.
	public static void ResetLines(bool hide) {
		instance.line.positionCount = 0;
		if (hide) {
			SetEnabled(false);
		}
	}

	public static void SetEnabled(bool enabled) {
		instance.line.enabled = enabled;
	}
}
