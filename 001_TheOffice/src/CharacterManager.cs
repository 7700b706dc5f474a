/*
 * Builds a horizontal row of character copies under this object, lets the player drag to scroll
 * through them, and scales the two entries nearest the scroll position so the centred one looks
 * largest. Start records the parent's depth and restores the last used index. InitMenu must then
 * run before show, because it creates the copies that Update reads every frame. Each frame, Update
 * first adjusts the parent's depth for screen shape, then applies drag, snapping and zoom. Unlock
 * calls write through PlayerPrefsHelper and the static instance.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CharacterManager : MonoBehaviour {

	public static CharacterManager instance;
	public Material characterMenuShadowMat;
	[HideInInspector]
	public GameObject[] characters;
	GameObject[] menuCharacters;
	[HideInInspector]
	public Text IAPPriceLabel;
	[HideInInspector]
	public int selectedCharacterIndex;
	int previousSelectedCharacterIndex;
	/// <summary>
	/// This is the continuous scroll position in item units; selectedCharacterIndex is this value
	/// rounded and clamped.
	/// </summary>
	float selectedCharacterIndexFloat;
	public float minCharacterZoom=1,maxCharacterZoom=2,characterSwipeIntensity=3;
	
	float previousTouchXPosition;

	[HideInInspector]
	public bool[] vehicleUnlockedStatus;

	[HideInInspector]
	public int[] vehicleCurrencyPrice;

	void Start () {
		instance = this;
		initInitialOffset();

		selectedCharacterIndex = PlayerPrefsHelper.lastUsedVehicleIndex;
		selectedCharacterIndexFloat = selectedCharacterIndex;
	}
	
	public void InitMenu()
	{
		gameObject.SetActive(false);

		menuCharacters = new GameObject[characters.Length];
		vehicleCurrencyPrice = new int[11]{0,50,100,200,400,900,1200,1500,1900,2400,3000};

		vehicleUnlockedStatus = new bool[characters.Length];
		// Index 0 is always unlocked without reading saved state, which is why the loop below
		// starts at 1.
		vehicleUnlockedStatus[0]=true;
		for(int i = 1;i<characters.Length;i++)
		{
			vehicleUnlockedStatus[i]=PlayerPrefsHelper.getVehicleUnlockedStatus(i);
		}
		if (characters.Length > 0) {
			for (int i = 0; i < characters.Length; i++) {
				GameObject newVehicle = Instantiate(characters[i]);
				newVehicle.transform.parent = transform;
				newVehicle.transform.localRotation = Quaternion.Euler(new Vector3(0,0,180));
				// The 3-unit spacing matches the factor of 3 in UpdateCharacterChange, so entry i
				// is centred when this object sits at x = -3i.
				newVehicle.transform.localPosition = Vector3.zero + new Vector3(i*3,0);
				setLayerRecursively(newVehicle,LayerMask.NameToLayer("UI"));
				newVehicle.SetActive(true);
				CharacterHelper b = newVehicle.GetComponent<CharacterHelper>();
				if(b != null)
				{
					b.shadow.GetComponent<Renderer>().material = characterMenuShadowMat;
				}
				menuCharacters[i] = newVehicle;
			}
		}
		menuCharacters[selectedCharacterIndex].transform.localScale = new Vector3(3,3,3);
		transform.localPosition += new Vector3(selectedCharacterIndex*3,0);
	}

	public void show()
	{
		gameObject.SetActive(true);
	}
	public void hide()
	{
		gameObject.SetActive(false);
	}

	//adjust menu characters zoom and position
	void UpdateCharacterChange(float deltaTime) {
		//slide menu
		if (Input.GetMouseButtonDown(0)) {
			previousTouchXPosition = Input.mousePosition.x;
		}
		if (Input.GetMouseButton(0)) {
			// Dragging 100 px right on a 1000 px wide screen with intensity 3 lowers the position
			// by 0.3 items.
			selectedCharacterIndexFloat -= (Input.mousePosition.x - previousTouchXPosition)/Screen.width * characterSwipeIntensity;
		} else {
			// After release, the position eases toward the rounded index each frame.
			selectedCharacterIndexFloat = Mathf.Lerp(selectedCharacterIndexFloat, selectedCharacterIndex, deltaTime * 6);
		}

		// This is stored every frame, so the next frame's drag counts only that frame's movement.
		previousTouchXPosition = Input.mousePosition.x;

		previousSelectedCharacterIndex = selectedCharacterIndex;
		// The float may go one item past either end to overscroll, but the integer index stays a
		// valid array position.
		selectedCharacterIndexFloat = Mathf.Clamp(selectedCharacterIndexFloat, -1, menuCharacters.Length);
		selectedCharacterIndex = Mathf.Clamp(Mathf.RoundToInt(selectedCharacterIndexFloat),0,menuCharacters.Length-1);
		
		if (selectedCharacterIndex != previousSelectedCharacterIndex) {
			OnSelectNewCharacter();
		}

		transform.localPosition = Vector3.left * selectedCharacterIndexFloat * 3;

		int indexLeft = Mathf.FloorToInt(selectedCharacterIndexFloat);
		int indexRight = Mathf.CeilToInt(selectedCharacterIndexFloat);
		// At 2.3, entry 2 gets lerp(min, max, 0.7) and entry 3 gets lerp(min, max, 0.3); with the
		// defaults of 1 and 2, that is 1.7 and 1.3.
		float zoom = selectedCharacterIndexFloat - indexLeft;

		if (indexLeft >= 0 && indexLeft < menuCharacters.Length) {
			menuCharacters[indexLeft].transform.localScale = Vector3.one * Mathf.Lerp(minCharacterZoom, maxCharacterZoom, 1 - zoom);
		}
		// On a whole number, left equals right, so only one entry gets the maximum zoom.
		if (indexRight >= 0 && indexRight < menuCharacters.Length && indexLeft != indexRight) {
			menuCharacters[indexRight].transform.localScale = Vector3.one * Mathf.Lerp(minCharacterZoom, maxCharacterZoom, zoom);
		}
		for (int i=0;i<menuCharacters.Length;i++)
		{
			if(i != indexLeft && i != indexRight)
			{
				menuCharacters[i].transform.localScale = Vector3.one;
			}
		}
	}

	void OnSelectNewCharacter() {
		// The true argument makes the 0.4 s delay ignore timeScale. blinkSelected reads the index
		// when it fires, so it blinks whichever entry is selected at that moment.
		DOVirtual.DelayedCall(0.4f, blinkSelected, true);
		print("new index: "+selectedCharacterIndex);
		print("Selected character #" + selectedCharacterIndex + ": " + characters[selectedCharacterIndex].name +" / "+IAPController.GetFormattedPrice(characters[selectedCharacterIndex].name));
	}

	/// <summary>
	/// Only the first prefab whose name matches is unlocked; if no name matches, nothing happens.
	/// </summary>
	public static void UnlockCharacter(string name)
	{
		for(int i=0;i<instance.characters.Length;i++)
		{
			if(instance.characters[i].name == name)
			{
				UnlockCharacter(i);
				break;
			}
		}
	}

	public static void UnlockCharacter(int index)
	{
		PlayerPrefsHelper.unlockVehicle(index);
		instance.vehicleUnlockedStatus[index]=true;
	}
	void blinkSelected()
	{
		menuCharacters[selectedCharacterIndex].GetComponent<CharacterHelper>().doEyesAnimation();
	}

	void Update (){
		checkAndHandleDeviceRotation();
		UpdateCharacterChange(Time.deltaTime);
	}
	
	void setLayerRecursively(GameObject obj,int newLayer)
	{
		obj.layer= LayerMask.NameToLayer("UI");
		foreach(Transform child in obj.transform)
		{
			setLayerRecursively(child.gameObject,newLayer);
		}
	}
	float initialOffset;
	DeviceOrientation orientation;

	void initInitialOffset(){
		// The original depth is kept so each aspect adjustment starts from it instead of adding to
		// the previous one.
		initialOffset = transform.parent.localPosition.z;
		checkAndHandleDeviceRotation(true);
	}

	//calculates offset based on screen aspect ratio
	void checkAndHandleDeviceRotation (bool forceHandling = false){
		if (Input.deviceOrientation != orientation || forceHandling) {
			orientation = Input.deviceOrientation;
			// With a depth of 10, a 16:9 screen keeps 10, while 4:3 gives 10 + 10 × 0.447 × 0.5 ≈
			// 12.23.
			transform.parent.localPosition = new Vector3(0f, 0f, initialOffset + initialOffset * (1.78f - (float)Screen.width/Screen.height)*0.5f);
		}
	}
}
