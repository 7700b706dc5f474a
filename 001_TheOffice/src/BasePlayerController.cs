/*
 * Runs a maze player that moves forward, turns 90 degrees on left or right input, and has a
 * following camera, while static gameState drives the game's state machine. Start saves the pose,
 * works out the camera offset and builds the maze. Update reads input, moves the player while
 * Running, and starts play again from Dead or Idle. Die, Loose, Win and the show/stop animation
 * pairs move the state through the death, extra-life, lost, win and start phases. Camera tweens on
 * cameraPivot end those phases through OnComplete callbacks. PlayerStats reads the static
 * gameState each frame.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class BasePlayerController : MonoBehaviour
{
	[HideInInspector]public enum GameStateType
	{
		None,
		Idle,
		Running,
		Dead,
		Won,
		Lost,
		WaitingForExtraLife,
		StartAnimation,
		DeathAnimation,
		WinAnimation
	}

	/// <summary>
	/// Static, so every controller and PlayerStats read and write one shared state.
	/// </summary>
	public static GameStateType gameState;

	[Range(0f, 360.0f)]
	public float maxRotationSpeed = 60f;
	public GameObject[] characterObjects;
	[Range(0f, 360.0f)]
	public float minRotationSpeed;

	/// <summary>
	/// While true, Update only keeps the camera on an Idle player and then returns, so there is no
	/// input and no movement; Loose and stopWinAnimation set it back to true.
	/// </summary>
	[HideInInspector]public static bool isInBackground = true;

	public static int livesTotal = 3; 
	public static int livesLeft;
	public SoundController soundController;

	public Transform cameraPivot;
	public bool alwaysRotateCamera;

	float cameraRotationSpeed;

	/// <summary>
	/// Z distance from camera to player captured at start; cameraOffset is scaled from it.
	/// </summary>
	protected float cameraInitialOffset;
	protected Vector3 cameraOffset;
	/// <summary>
	/// Half the screen width in pixels; a click left of it counts as a left turn.
	/// </summary>
	protected int screenMiddle;
	public Vector3 initialPosition;
	protected Quaternion initialRotation;
	protected Vector3 currentMazeExitPosition;
	protected Quaternion currentMazeExitRotation;
	/// <summary>
	/// Target z angle in degrees; each turn adds plus or minus 90 and Update eases the rotation
	/// toward it.
	/// </summary>
	protected float direction;

	Tweener rotationTweener;

	/// <summary>
	/// Range of random camera swings; grows 10 per turn up to 180, and ResetGame sets it back to 0.
	/// </summary>
	float maxRandomCameraAngle = 20f;

	[Space(10)]
	public float speed = 6f;
	public float rotationSpeed = 5f;
	public float colorIntensity = 1f;

	public yurowm.Actions characterActions;

	public Transform pointLight;
	public Transform rigPistolRight;

	public Light directionalLight;

	public ParticleSystem deathExplosion;

	protected virtual void Start ()
	{
		// Must run before the offset is computed, which needs cameraInitialOffset; the forced flag
		// computes the offset even if orientation is unchanged.
		SaveInititalPosition ();
		checkAndHandleDeviceRotation (true);
		ResetVehiclePosition ();
		// mh must be found before resetLabyrinth, which only regenerates the maze when it is set.
		mh = GetComponentInChildren<MazeHelper>();
		resetLabyrinth();

		if (characterActions && rigPistolRight!=null && pointLight!=null){
			// The light now follows the pistol bone of the rig.
			pointLight.transform.parent = rigPistolRight;
		}
		changeCharacter(characterIndex);
	}

	public void setToBackground(bool background){
		isInBackground = background;
	}

	protected virtual void Update ()
	{
		checkAndHandleDeviceRotation (false);

		// Runs even in background so the camera stays on the idle player.
		if (gameState == GameStateType.Idle) {
			cameraPivot.position = transform.position + cameraOffset;
		}

		if(isInBackground)
			return;

		// No tap is needed: any unpaused frame in Dead or Idle starts running at once.
		if (gameState == GameStateType.Dead || gameState == GameStateType.Idle) {
			StartPlaying ();
		}

		// Clicks over UI elements are ignored; the click's screen half picks the direction.
		bool inputLeft = Input.GetKeyDown("left") || (Input.GetMouseButtonDown(0) && Input.mousePosition.x < screenMiddle && !EventSystem.current.IsPointerOverGameObject());
		bool inputRight =Input.GetKeyDown("right") || (Input.GetMouseButtonDown(0) && Input.mousePosition.x >= screenMiddle && !EventSystem.current.IsPointerOverGameObject());
		if ( inputLeft || inputRight ) {
			if (gameState == GameStateType.Running) {
					ChangeDirection (inputLeft ? 1 : -1);
					ChangeLightColor ();
					if (!alwaysRotateCamera) {
						StepRotateCamera ();
					} else {
						ChangeCameraRotationSpeed ();
					}
			} else {
				// A tap during the death or start animation skips to its end.
				if (gameState == GameStateType.DeathAnimation ) {
					stopDeathAnimation ();
				}
				if (gameState == GameStateType.StartAnimation ) {
					stopStartAnimation();
        }
      }
		}

		if (gameState == GameStateType.Running) {
			// Moves along local up; for example speed 6 with a SlowDown multiplier of 0.5 gives 3
			// units per second.
			transform.Translate (Vector3.up * Time.deltaTime * speed * PlayerStats.speedMultiplier);
			cameraPivot.position = transform.position + cameraOffset;
			// Slerp factor deltaTime*rotationSpeed: at 60 fps and 5 it covers about 8% of the
			// remaining angle per frame, so turns ease in.
			Quaternion newRot = Quaternion.Slerp (transform.rotation, Quaternion.AngleAxis (direction, Vector3.forward), Time.deltaTime * rotationSpeed);
			transform.rotation = newRot;
		}

		if (alwaysRotateCamera) {
			ContinuousRotateCamera ();
		}
	}

	public void changeCurrentLevel(){
		gameState = GameStateType.StartAnimation;
		resetLabyrinth ();
	}

	#region GENERIC

  float lastDirection;

  MazeHelper mh;

  protected virtual void ResetGame ()
	{
		if(characterActions){
			characterActions.Stay();
		}
		if (rotationTweener!=null){
			// Stops a running camera swing so it doesn't keep adding rotation after the pivot is
			// reset.
			rotationTweener.Kill(false);
		}
		ResetVehiclePosition();
		cameraPivot.rotation = initialRotation;
		cameraPivot.position = transform.position + cameraOffset;
		direction = initialRotation.eulerAngles.z;
		maxRandomCameraAngle = 0f;
		// From None (a new maze) the start fly-in plays; otherwise the player waits Idle and
		// breadcrumb lines are cleared.
		if (gameState == GameStateType.None) {
			//show animation
			showStartAnimation();
		} else {
			gameState = GameStateType.Idle;
			if (LineRendererHelper.instance) {
				LineRendererHelper.ResetLines (false);
			}
		}
	}

	public void resetLabyrinth(){
		if (mh != null) {
			// Lives refill only when a maze helper exists; the vehicle is hidden until ResetGame
			// puts it back.
			livesLeft = livesTotal;
			mh.GenerateMaze ();
			HideVehicle ();
		}
		if (LineRendererHelper.instance) {
			LineRendererHelper.ResetLines (true);
		}
	}

	protected virtual void SaveInititalPosition ()
	{
		initialPosition = transform.position;
		if(!cameraPivot){
			cameraPivot = Camera.main.transform;
		}
		Vector3 cameraPos = cameraPivot.position;
		Vector3 playerPos = transform.position;
		// Local variable; only its z is kept, and the field cameraOffset is set in
		// checkAndHandleDeviceRotation.
		Vector3 cameraOffset = cameraPos-playerPos;
		cameraInitialOffset = cameraOffset.z;
	}

	protected virtual void ResetVehiclePosition ()
	{
		transform.position = initialPosition;
		transform.rotation = initialRotation;
	}

	protected virtual void HideVehicle ()
	{
		// Moves the player to z -100, out of the maze plane.
		transform.position = new Vector3 (0, 0, -100);
	}

	public void SetStartPose (Vector3 position, Quaternion rotation)
	{
		initialPosition = position;
		initialRotation = rotation;
	}

	public void SetExitPose (Vector3 position, Quaternion rotation)
	{
		currentMazeExitPosition = position;
		currentMazeExitRotation = rotation;
		// Setting None makes ResetGame play the start animation instead of going straight to Idle.
		gameState = GameStateType.None;
		ResetGame ();
	}
	#endregion

	#region GAME
	public void Die ()
	{
		// Ignores repeat calls while a death is already being handled.
		if (gameState == GameStateType.Dead || gameState == GameStateType.DeathAnimation || gameState == GameStateType.Lost)
			return;
     
    PlayerPrefsHelper.saveTotalCurrency();
    //handle special effects for death
    if (deathExplosion) {
			// The explosion spawns 2 units toward negative z from the player.
			ParticleSystem myExplosion = (ParticleSystem)Instantiate (deathExplosion, transform.position - new Vector3 (0f, 0f, 2f), Quaternion.identity);
			myExplosion.Play ();
		}
			
		LineRendererHelper.SetEnabled (false);

		if(soundController){
			soundController.playDeathSound();
		}

		// Decremented before the check: with 3 lives, the first two deaths while Running replay;
		// the third goes to the extra-life or lose branch. A death outside Running always goes
		// there too.
		livesLeft--;
    	if (gameState == GameStateType.Running && livesLeft> 0) {
			showDeathAnimation();
		}else {
			// An extra life is offered in debug builds, or past level 10 with more than half the
			// maze done, and only if an incentivised ad can be shown.
			if (Debug.isDebugBuild || (MazeHelper.mazeProgress > 0.5f && MazeHelper.currentLevel > 10)) {
				if (AdController.instance.CanShowIncentivised ()) {
					HideVehicle ();
					gameState = GameStateType.WaitingForExtraLife;
				} else {
					Loose ();
				}
			} else {
				Loose ();
			}
		}
	}

	public void Loose ()
	{
		if (gameState == GameStateType.Lost)
			return;
		gameState = GameStateType.Lost;
		
		if(soundController){
			soundController.playLooseSound();
		}
		// Invoke finds the method by its name string, so renaming resetLabyrinth breaks this
		// delayed reset.
		Invoke ("resetLabyrinth", 0.02f);

		FlurryHelper.logLoose (MazeHelper.currentLevel);
		isInBackground = true;
	}

	public void Win (Transform exitTransform)
	{
		if (gameState == GameStateType.WinAnimation)
			return;
		gameState = GameStateType.WinAnimation;
        
        FlurryHelper.logFinishLevel (MazeHelper.currentLevel);
		if (mh != null) {
			// The level is advanced before the exit animation starts.
			mh.changeCurrentLevel (1, true);
		}
		if (soundController){
			soundController.playWinSound();
		}
		showWinAnimation (exitTransform);
	}

	public void PlayExtraLife ()
	{
		livesLeft++;
		ResetVehiclePosition ();
		// Reuses the death fly-back, which ends in ResetGame and Idle.
		showDeathAnimation ();
	}

	void StartPlaying ()
	{
		gameState = GameStateType.Running;
		if (characterActions) {
			characterActions.Run();
		}
	}

	void ChangeDirection (int dir)
	{
		// Input +1 (left) adds 90 degrees, -1 (right) subtracts 90.
		direction += dir * 90;

		UIController.SetMessageText (string.Empty);
	}

	void ChangeLightColor ()
	{
		if (directionalLight) {
			directionalLight.DOColor (GenerateRandomColor (), colorIntensity);
		}
	}

	void StepRotateCamera ()
	{
		// While a FixedCamera pickup is active the camera doesn't swing.
		if (PlayerStats.values[PickupType.FixedCamera] > 0f) {
			return;
		}
		if(maxRandomCameraAngle<180f){
			maxRandomCameraAngle += 10f;
		}
		int sign = Random.value < 0.5f ? 1 : -1;
		// Adds a random angle in [-max, max] over 1 s; after three turns from a reset, max is 30.
		rotationTweener = cameraPivot.DORotate (new Vector3 (0, 0, sign * Random.value * maxRandomCameraAngle), 1f, RotateMode.LocalAxisAdd);
	}

	void ContinuousRotateCamera ()
	{
		cameraPivot.Rotate (Vector3.forward, cameraRotationSpeed * Time.deltaTime);
	}

	void ChangeCameraRotationSpeed ()
	{
		// Random magnitude between the two limits, with a random sign.
		cameraRotationSpeed =  Random.Range(minRotationSpeed,maxRotationSpeed) * (Random.value > 0.5f? 1:-1); 
	}

	Color GenerateRandomColor ()
	{
		Color result = new Color();
		bool case1 = Random.value > 0.5f;
		float randomVal = Random.value;
		// One channel is random, one is 1, one is 0; for example component 1 with case1 true gives
		// R 0, G random, B 1.
		int randomComponent = Random.Range(0, 3);
		result[randomComponent] = randomVal; 
		result[(randomComponent + (case1 ? 1 : 2)) % 3] = 1;
		result[(randomComponent + (case1 ? 2 : 1)) % 3] = 0;	
		return result;
	}

#endregion

	DeviceOrientation orientation;

	void checkAndHandleDeviceRotation (bool forceHandling = false)
	{
		if (Input.deviceOrientation == orientation && !forceHandling)
			return;

		orientation = Input.deviceOrientation;
		screenMiddle = Screen.width / 2;
		// Scales the offset by aspect: at 1.78 (16:9) it equals the initial offset; at 4:3 (1.33)
		// it is about 1.22 times, so the camera sits farther away.
		cameraOffset = new Vector3 (0, 0, cameraInitialOffset + cameraInitialOffset * (1.78f - (float)Screen.width / Screen.height) * 0.5f);
	}

	void OnApplicationPause (bool pauseStatus)
	{
		// On resume, re-reads orientation in case it changed while paused.
		if (!pauseStatus)
			checkAndHandleDeviceRotation ();
	}

  public void showDeathAnimation(){
		gameState = GameStateType.DeathAnimation;
		if (rotationTweener != null)
			rotationTweener.Kill (false); 
		// Duration is distance/10 clamped to 1 to 5 s; a player 30 units from the start gives 3 s.
		float animationTime = Vector3.Distance (transform.position, initialPosition)/10f;
		animationTime = Mathf.Clamp(animationTime,1f,5f);
		cameraRotateTwnr = cameraPivot.DORotate (initialRotation.eulerAngles, animationTime, RotateMode.FastBeyond360);
		// OnComplete calls stopDeathAnimation, which leads through ResetGame to Idle.
		cameraMoveTwnr = cameraPivot.DOMove (initialPosition + cameraOffset, animationTime).OnComplete (stopDeathAnimation).SetEase(Ease.InOutSine);
		HideVehicle ();
	}

	Tweener cameraMoveTwnr;
	Tweener cameraRotateTwnr;

	public void stopDeathAnimation (){
		// The guard stops a tap and the tween's OnComplete from both resetting; Kill(false) skips
		// completion callbacks.
		if (gameState != GameStateType.DeathAnimation)
			return;
		if (cameraMoveTwnr!=null)
			cameraMoveTwnr.Kill(false); 
		if (cameraRotateTwnr!=null)
			cameraRotateTwnr.Kill(false); 
		gameState = GameStateType.Dead;
		ResetGame ();
	}
	public void showWinAnimation(Transform exitTransform){
		
		// The parent of the exit may carry an Animation with an "Open" clip.
		Animation exitAnimation = exitTransform.parent.gameObject.GetComponent<Animation> ();
		if (exitAnimation != null) {
			exitAnimation.Play ("Open");
		}
		// Keeps the player's own z so it slides in the maze plane.
		Vector3 endPosition = new Vector3 (exitTransform.position.x, exitTransform.position.y, transform.position.z);

		transform.DOMove(endPosition,0.5f).OnComplete(stopWinAnimation);

		Vector3 local = transform.position - endPosition;
		// Only when aligned in x does the player turn so its up axis points at the exit.
		if (Mathf.Approximately (local.x, 0f)) {
			Quaternion newRot = Quaternion.FromToRotation (Vector3.down, local);
			transform.DORotate (newRot.eulerAngles, 0.5f);
		}
	}

	public void stopWinAnimation (){
		// After 0.3 s the maze is rebuilt (hiding the player) and the state becomes Won.
		DOVirtual.DelayedCall (0.3f, resetLabyrinth);
		DOVirtual.DelayedCall (0.3f, () => {
			gameState = GameStateType.Won;
		});
		isInBackground = true;
	}

	public void showStartAnimation (){
		gameState = GameStateType.StartAnimation;
		if (rotationTweener != null)
			rotationTweener.Kill (false); 
		// The camera starts over the maze exit and, after 0.5 s, flies back to the start pose.
		cameraPivot.position = currentMazeExitPosition+cameraOffset;
		cameraRotateTwnr = cameraPivot.DORotate (initialRotation.eulerAngles, MazeHelper.animateMazeInTime, RotateMode.FastBeyond360).SetDelay(0.5f);
		// Move time is clamped to 1 to 100 s.
		cameraMoveTwnr = cameraPivot.DOMove (initialPosition + cameraOffset, Mathf.Clamp(MazeHelper.animateMazeInTime,1f,100f)).OnComplete (stopStartAnimation).SetDelay(0.5f).SetEase (Ease.InOutCubic);
	}

	public void stopStartAnimation (){
		if (gameState != GameStateType.StartAnimation)
			return;
		if (cameraMoveTwnr!=null)
			cameraMoveTwnr.Kill(false); 
		if (cameraRotateTwnr!=null)
			cameraRotateTwnr.Kill(false); 
		// The next unpaused Update turns Idle into Running.
		gameState = GameStateType.Idle;
	}

	#region CHARACTER
	[HideInInspector]public int characterIndex;
	public void changeCharacter(int newCharacterIndex){
		// The old object is hidden before the new one is shown; both indices must be within
		// characterObjects.
		characterObjects[characterIndex].SetActive(false);
		characterObjects[newCharacterIndex].SetActive(true);
		characterIndex = newCharacterIndex;
	}

	#endregion
}
