using UnityEngine;

public class MovieCamera : MonoBehaviour {

	private Camera movieCamera;
	public Camera mainCamera;
	public Camera zoomCamera;

	[Range(0,1)]
	public float closeup;
	[Range(0,10)]
	public float zoomInDuration=1, zoomOutDuration=2;
	private float signedLoopDuration;

	[Space(10)]
	public bool zoomIn,zoomOut;

	void Start(){
		movieCamera = GetComponent<Camera>();
	}

	void LateUpdate(){
		
		if( Input.GetKeyDown(KeyCode.I) ) zoomIn = true;
		if( zoomIn ){
			zoomIn = false;
			closeup = 0;
			// A negative duration makes the subtraction below raise closeup: with zoomInDuration 1
			// at 0.02 s per frame, closeup gains 0.02 per frame and reaches 1 after one second.
			signedLoopDuration = -zoomInDuration;
		}

		if( Input.GetKeyDown(KeyCode.O)) zoomOut = true;
		if( zoomOut ){
			zoomOut = false;
			closeup = 1;
			signedLoopDuration = zoomOutDuration;
		}
		
		if( signedLoopDuration != 0 ){
			closeup -= Time.deltaTime / signedLoopDuration;
			closeup = Mathf.Clamp01(closeup);
		}

		// close to the end, play game
		if( closeup > .95f && !ZombieController.instance.isPlaying ){
			ZombieController.instance.StartPlaying();
		}

		// A finished zoom-in snaps back to the main view and stops the timer.
		if( closeup == 1 ){
			closeup = 0;
			signedLoopDuration = 0;
		}

		movieCamera.orthographicSize = Mathf.Lerp( mainCamera.orthographicSize, zoomCamera.orthographicSize, closeup);
		movieCamera.transform.position = Vector3.Lerp( mainCamera.transform.position, zoomCamera.transform.position, closeup);
		movieCamera.transform.rotation = Quaternion.Lerp( mainCamera.transform.rotation, zoomCamera.transform.rotation, closeup);
	}

	void OnGUI(){
		int d = 2;
		int width = Screen.width, height = Screen.height;
		GUI.TextArea( new Rect(d , d ,
			width - 2 * d, (height - width)/2 - 2 * d), string.Empty);
		GUI.TextArea( new Rect(d , d + (height + width)/2 ,
			width - 2 * d, (height - width)/2 - 2 * d), string.Empty);
	}
}
