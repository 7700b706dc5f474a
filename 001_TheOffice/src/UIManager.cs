/*
 * Drives the game's menus and HUD as a state machine over UIStates. StateKitLite calls the methods
 * named after each state with _Enter, _Tick and _Exit suffixes, and the button handlers move
 * between screens by assigning currentState. FixedUpdate watches BasePlayerController.gameState
 * and reacts once per change: a win or loss goes through an ad banner, and waiting for an extra
 * life opens the incentivised countdown. Start must run first, because it records each animated
 * element's resting anchored position before any slide uses it. Each animated element owns one
 * tweener, and the old tween is killed before a new one starts.
 */
using UnityEngine;
using Prime31.StateKitLite;
using UnityEngine.UI;
using DG.Tweening;

public class UIManager : StateKitLite<UIStates>
{
	/// <summary>
	/// Set in Start, and used by the button handlers as UIManager.instance. Any handler that runs
	/// before Start would find it null.
	/// </summary>
	public static UIManager instance;

	public VehicleController vehicleController;
	public SoundController soundController;

	/// <summary>
	/// Duration in seconds of the slide-in tweens, and of the slide-outs that pass it on.
	/// Incentivised_Tick also uses it as the size and length of the timer punch.
	/// </summary>
	private const float buttonTweenTime = 0.2f;
	/// <summary>
	/// Delay in seconds before most slide-out tweens begin, so elements leave just after a screen
	/// change rather than on the same frame.
	/// </summary>
	private const float buttonDelayTime = 0.1f;
	private const Ease buttonEase = Ease.OutQuad;

	/// <summary>
	/// The order matters here. Resting positions are read before any init method, because those
	/// methods call animate*Out(0), which places elements relative to the stored positions. Setting
	/// initialState last makes StateKitLite enter Start once every panel is already hidden.
	/// </summary>
	void Start()
	{
		instance = this;

		initAnimationInitialPositions();

		bannersInit();
		incentivisedInit();

		startInit();
		homeInit();
		playInit();
		winInit();
		looseInit();

		settingsInit();

		updatePickupNumber();

		characterSelectInit();

		initialState = UIStates.Start;
	}

	/// <summary>
	/// Latches after one reaction to a Won, Lost or WaitingForExtraLife state. Without it,
	/// FixedUpdate would request a banner or re-enter Incentivised on every physics step while that
	/// game state lasts. Only a return to Running clears it.
	/// </summary>
	private bool alreadyUpdatedUIState = false;
	/// <summary>
	/// Polls the game state on each physics step instead of receiving an event. Example: a loss
	/// sets gameState to Lost, the next step calls requestBanner(Loose) and latches, and later
	/// steps do nothing until the state is Running again.
	/// </summary>
	void FixedUpdate()
	{
		switch (BasePlayerController.gameState) 
		{
		case BasePlayerController.GameStateType.Won:
			if (!alreadyUpdatedUIState)
			{
				alreadyUpdatedUIState = true;
				requestBanner(UIStates.Win);
			}
			break;
		case BasePlayerController.GameStateType.Lost:
			if (!alreadyUpdatedUIState)
			{
				alreadyUpdatedUIState = true;
				requestBanner(UIStates.Loose);
			}
			break;
		case BasePlayerController.GameStateType.WaitingForExtraLife:
			if (!alreadyUpdatedUIState)
			{
				alreadyUpdatedUIState = true;
				// Goes straight to Incentivised without the banner step, so the countdown panel
				// appears at once.
				currentState = UIStates.Incentivised;
			}
			break;
		case BasePlayerController.GameStateType.Running:
			alreadyUpdatedUIState = false;
			break;
		}
	}

	#region banners
	/// <summary>
	/// The state to enter once the banner closes. requestBanner stores it, and
	/// finishedShowingBanner reads it.
	/// </summary>
	private UIStates preBannerState;
	public Image bannerScreen;
	private void bannersInit()
	{
		bannerScreen.gameObject.SetActive(false);
	}

	/// <summary>
	/// Passes true to TryToShowAd only for a win. When an ad is shown, the banner screen covers the
	/// UI and the state change waits for an outside call to finishedShowingBanner. When no ad is
	/// shown, the state changes at once.
	/// </summary>
	void requestBanner(UIStates state)
	{
		preBannerState = state;
		if (AdController.instance.TryToShowAd(state==UIStates.Win))
		{
			bannerScreen.gameObject.SetActive(true);
		} else {
			finishedShowingBanner();
		}
	}

	/// <summary>
	/// Public so the ad side can call it when the banner closes. It enters the state saved by
	/// requestBanner and then hides the cover.
	/// </summary>
	public void finishedShowingBanner()
	{
		currentState = preBannerState;
		bannerScreen.gameObject.SetActive(false);
	}

	#endregion

	#region level number

	public Button prevLevelButton;
	public Button nextLevelButton;

	/// <summary>
	/// Writes the label only while it is active, which is during Home, Win and Loose, where
	/// levelNumberObject is switched on.
	/// </summary>
	void updateLevelNumber()
	{
		if (levelNumberText.IsActive())
		{
			levelNumberText.text = MazeHelper.currentLevel.ToString();
		}
	}

	/// <summary>
	/// Called every tick in Home, Win and Loose. Example: with currentLevel 1 and lastUnlockedLevel
	/// 3, Prev is hidden and Next is shown. At level 3, Next hides too.
	/// </summary>
	void showHidePrevNextButtons()
	{
		prevLevelButton.gameObject.SetActive(MazeHelper.currentLevel > 1);
		nextLevelButton.gameObject.SetActive(MazeHelper.currentLevel < PlayerPrefsHelper.lastUnlockedLevel);
	}

	void hidePrevNextButtons()
	{
		prevLevelButton.gameObject.SetActive(false);
		nextLevelButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Moves MazeHelper's level by +1. It then sets the state to Win, which shows the level-select
	/// layout with the number label and the play button.
	/// </summary>
	public void nextLevelButtonPressed()
	{
		vehicleController.GetComponentInChildren<MazeHelper>().changeCurrentLevel(1, true);
		UIManager.instance.currentState = UIStates.Win;
		soundController.playUIButtonSound();
	}

	public void prevLevelButtonPressed()
	{
		// Same flow as nextLevelButtonPressed, with a step of -1. showHidePrevNextButtons keeps
		// this button hidden at level 1.
		vehicleController.GetComponentInChildren<MazeHelper>().changeCurrentLevel(-1, true);
		UIManager.instance.currentState = UIStates.Win;
		soundController.playUIButtonSound();
	}

	#endregion

	#region start

	public Button startPlayButton;
	public Button settingsButton;
	public Button gameCenterButton;
	public Button characterPanelButton;
	public Image gameTitle;

	/// <summary>
	/// Only plays the click sound; no other action is shown.
	/// </summary>
	public void GameCenterButtonPressed()
	{
		soundController.playUIButtonSound();
	} 

	public void settingsButtonPressed()
	{
		UIManager.instance.currentState = UIStates.Settings;
		soundController.playUIButtonSound();
	}

	public void startPlayButtonPressed()
	{
		UIManager.instance.currentState = UIStates.Home;
		soundController.playUIButtonSound();
	}

	/// <summary>
	/// Hides the start and level buttons and snaps the level selector and characters button off
	/// screen with time 0, so the first Start_Enter slides them in from there.
	/// </summary>
	private void startInit()
	{
		startPlayButton.gameObject.SetActive(false);

		prevLevelButton.gameObject.SetActive(false);
		nextLevelButton.gameObject.SetActive(false);

		animateLevelSelectOut(0);
		animateCharactersBtnOut(0);
	}

	private void Start_Enter()
	{
		startPlayButton.gameObject.SetActive(true);

		animateTitleIn(buttonTweenTime);
		animateGCBIn(buttonTweenTime);
		animateSettingsBtnIn(buttonTweenTime);
		animateCharactersBtnIn(buttonTweenTime);
	}

	private void Start_Tick()
	{
	}

	/// <summary>
	/// The title leaves over a full second, while the buttons use the standard 0.2 second slide.
	/// </summary>
	private void Start_Exit()
	{
		startPlayButton.gameObject.SetActive(false);

		animateTitleOut(1);
		animateGCBOut(buttonTweenTime);
		animateSettingsBtnOut(buttonTweenTime);
		animateCharactersBtnOut(buttonTweenTime);
	}

	#endregion

	#region home

	public Button homePlayButton;
	public Image progresIndicator;
	public Image[] livesUiObjects;
	public Text levelNumberText;
	public GameObject levelNumberObject;
	public Button pickupCounter;

	private bool[] livesLeft;

	private void homeInit()
	{
		homePlayButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Rebuilds the maze only when the selected level differs from the generated one. Example:
	/// after pressing Next on Home, currentLevel is 4 while the generated level is still 3, so
	/// changeCurrentLevel runs before play begins.
	/// </summary>
	public void homePlayButtonPressed()
	{
		if (MazeHelper.currentGeneratedLevel != MazeHelper.currentLevel)
		{
			vehicleController.changeCurrentLevel();
		}
		UIManager.instance.currentState = UIStates.Play;
		soundController.playUIButtonSound();
	}

	/// <summary>
	/// Opens character select from a menu screen. CharacterSelect_Enter records the screen it came
	/// from, so Back can return there.
	/// </summary>
	public void characterPanelButtonPressed()
	{
		UIManager.instance.currentState = UIStates.CharacterSelect;
		soundController.playUIButtonSound();
	}

	private void Home_Enter()
	{
		Debug.Log("home enter");
		homePlayButton.gameObject.SetActive(true);
		levelNumberObject.gameObject.SetActive(true);

		animateCharactersBtnIn(buttonTweenTime);
		animateSettingsBtnIn(buttonTweenTime);
		animateGCBIn(buttonTweenTime);
		animateLivesIn(buttonTweenTime);
		animatePickupCounterIn(buttonTweenTime);
		animateLevelSelectIn(buttonTweenTime);
	}

	void Home_Tick()
	{
		updateLevelNumber();
		showHidePrevNextButtons();
	}

	/// <summary>
	/// showHidePrevNextButtons runs before hidePrevNextButtons, so both level buttons end up hidden
	/// when Home is left.
	/// </summary>
	private void Home_Exit()
	{
		homePlayButton.gameObject.SetActive(false);
		levelNumberObject.gameObject.SetActive(false);

		animateCharactersBtnOut(buttonTweenTime);
		animateGCBOut(buttonTweenTime);
		showHidePrevNextButtons();
		hidePrevNextButtons();
		animateLivesOut(buttonTweenTime);
		animatePickupCounterOut(buttonTweenTime);
		animateSettingsBtnOut(buttonTweenTime);
	}

	#endregion

	#region play

	public Button pauseButton;
	public GameObject livesHolder;
	/// <summary>
	/// Fade group for the left/right control hints. pulseLeftRightTips shows it, and
	/// finishPulseTips hides it.
	/// </summary>
	public CanvasGroup leftRightTipsHolder;
	/// <summary>
	/// Set when lives reach zero or a win has ended. The lives display is rebuilt on the next
	/// update that sees a nonzero life count.
	/// </summary>
	private bool shouldResetLivesDisplay;

	/// <summary>
	/// resetLives runs before the lives holder is snapped off screen, so its icons already match
	/// livesTotal the first time they slide in.
	/// </summary>
	private void playInit()
	{
		resetLives();
		pauseButton.gameObject.SetActive(false);
		leftRightTipsHolder.gameObject.SetActive(false);

		animateLivesOut(0);
		animatePickupCounterOut(0);
	}

	/// <summary>
	/// The pause button opens character select. Because the previous state is then Play,
	/// CharacterSelect_Enter also slides in the home button.
	/// </summary>
	public void playPauseButtonPressed()
	{
		UIManager.instance.currentState = UIStates.CharacterSelect;
		soundController.playUIButtonSound();
	}

	/// <summary>
	/// Rebuilds the per-life flags so that every life counts as still shown. Icons with an index at
	/// or past livesTotal are disabled. Example: with 5 icons and livesTotal 3, icons 0 to 2 are
	/// enabled and icons 3 and 4 are hidden. With no icons it returns early and leaves livesLeft
	/// unset, and updateLives checks the same length before using it.
	/// </summary>
	void resetLives()
	{
		if (livesUiObjects.Length == 0)
		{
			return;
		}
		livesLeft = new bool[BasePlayerController.livesTotal];
		for (int i=0; i<BasePlayerController.livesTotal; i++)
		{
			livesLeft[i] = true;
		}

		// (re)init the lives display
		for (int i=0; i<livesUiObjects.Length; i++)
		{
			livesUiObjects[i].enabled = i < BasePlayerController.livesTotal;
		}
	}

	/// <summary>
	/// Hides each icon from the current life count up to the end. A per-life flag ensures each lost
	/// life is handled once. Example: livesTotal 3 and livesLeft falling to 1 hide icons 1 and 2.
	/// On levels below 5, each newly lost life also pulses the control hints.
	/// </summary>
	void updateLives()
	{
		// render the lives we have
		if (livesUiObjects.Length > 0)
		{
			for (int i=BasePlayerController.livesLeft; i<livesLeft.Length; i++)
			{
				if (livesLeft[i])
				{
					livesLeft[i] = false;
					livesUiObjects[i].enabled = false;
					if (MazeHelper.currentLevel < 5)
					{
						pulseLeftRightTips();
					}
				}
			}
		}
		// reset the count
		if (BasePlayerController.livesLeft == 0)
		{
			shouldResetLivesDisplay = true;
		}
		// Records that a win has been seen. The next branch uses this to rebuild the icons once
		// the game leaves the Won state.
		if (BasePlayerController.gameState == BasePlayerController.GameStateType.Won && !alreadyResetUIForWon)
		{
			alreadyResetUIForWon = true;
		}
		if (BasePlayerController.gameState != BasePlayerController.GameStateType.Won && alreadyResetUIForWon)
		{
			alreadyResetUIForWon = false;
			shouldResetLivesDisplay = true;
		}
		// The rebuild waits for a nonzero life count, so the empty display stays visible after a
		// loss until a new run restores lives.
		if (BasePlayerController.livesLeft != 0 && shouldResetLivesDisplay)
		{
			shouldResetLivesDisplay = false;
			resetLives();
		}
	}

	private bool alreadyResetUIForWon = false;
	/// <summary>
	/// Cache of the last balance written to the counter. It starts at 0, so a balance of 0 at start
	/// leaves the label with its scene text.
	/// </summary>
	private int lastPickupNumber;

	/// <summary>
	/// Called every tick, but it rewrites the label text only when the balance has changed.
	/// </summary>
	void updatePickupNumber()
	{
		if (PlayerPrefsHelper.totalCurrency == lastPickupNumber)
		{
			return;
		}
		lastPickupNumber = PlayerPrefsHelper.totalCurrency;
		pickupCounter.GetComponentInChildren<Text>().text = PlayerPrefsHelper.totalCurrency.ToString();
	}

	private Tweener leftRightTipsTween;
	/// <summary>
	/// Kills any running pulse first, so a new life loss restarts the sequence instead of stacking
	/// fades on the same alpha. The fade starts after 0.7 seconds and runs four 0.3 second yoyo
	/// legs (in, out, in, out), which end at alpha 0. The group is then hidden after about 1.9
	/// seconds in all.
	/// </summary>
	void pulseLeftRightTips()
	{
		if (leftRightTipsTween != null)
		{
			leftRightTipsTween.Kill();
		}
		leftRightTipsHolder.gameObject.SetActive(true);
		leftRightTipsHolder.alpha = 0;
		leftRightTipsTween = leftRightTipsHolder.DOFade(1, 0.3f).SetLoops(4, LoopType.Yoyo).SetDelay(0.7f).OnComplete(finishPulseTips);
	}

	void finishPulseTips()
	{
		leftRightTipsHolder.gameObject.SetActive(false);
	}

	/// <summary>
	/// Rebuilds the lives on every entry, including a retry after a loss. Hints pulse only on
	/// levels below 5.
	/// </summary>
	private void Play_Enter()
	{
		resetLives();
		vehicleController.setToBackground(false);
		pauseButton.gameObject.SetActive(true);

		animateLivesIn(buttonTweenTime);
		animatePickupCounterIn(buttonTweenTime);

		if (MazeHelper.currentLevel < 5)
		{
			pulseLeftRightTips();
		}
	}

	/// <summary>
	/// Eases the fill toward the maze progress each frame. Example: with fill 0.2, progress 0.6 and
	/// a 1/60 second frame, the factor is about 0.083, so the fill becomes about 0.233.
	/// </summary>
	private void Play_Tick()
	{
		// slowly update the progress indicator
		if (progresIndicator)
		{
			progresIndicator.fillAmount = Mathf.Lerp(progresIndicator.fillAmount, MazeHelper.mazeProgress, Time.deltaTime * 5);
		}
		updateLives();
		updatePickupNumber();
	}

	private void Play_Exit()
	{
		// Puts the vehicle back into background mode when play stops, reversing the call made in
		// Play_Enter.
		vehicleController.setToBackground(true);
		pauseButton.gameObject.SetActive(false);
		leftRightTipsHolder.gameObject.SetActive(false);

		animateLivesOut(buttonTweenTime);
		animatePickupCounterOut(buttonTweenTime);
	}

	#endregion

	#region Win

	/// <summary>
	/// Sets up the same two objects as homeInit. Win reuses the Home play button and the level
	/// label.
	/// </summary>
	private void winInit()
	{
		homePlayButton.gameObject.SetActive(false);
		levelNumberObject.gameObject.SetActive(false);
	}

	/// <summary>
	/// The win screen looks like Home, with the play button, level number and Prev/Next buttons, so
	/// the player can continue or pick another level.
	/// </summary>
	private void Win_Enter()
	{
		Debug.Log("win enter");
		homePlayButton.gameObject.SetActive(true);
		levelNumberObject.gameObject.SetActive(true);

		animateCharactersBtnIn(buttonTweenTime);
		animateGCBIn(buttonTweenTime);
		animateLivesIn(buttonTweenTime);
		animateSettingsBtnIn(buttonTweenTime);
		animatePickupCounterIn(buttonTweenTime);
	}

	void Win_Tick()
	{
		updateLevelNumber();
		showHidePrevNextButtons();
	}

	private void Win_Exit()
	{
		homePlayButton.gameObject.SetActive(false);
		levelNumberObject.gameObject.SetActive(false);

		animateCharactersBtnOut(buttonTweenTime);
		animateGCBOut(buttonTweenTime);
		hidePrevNextButtons();
		animateLivesOut(buttonTweenTime);
		animatePickupCounterOut(buttonTweenTime);
		animateSettingsBtnOut(buttonTweenTime);
	}

	#endregion

	#region loose

	public Button looseRetryButton;

	private void looseInit()
	{
		looseRetryButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Retrying reopens Play directly. Play_Enter then refills the lives display.
	/// </summary>
	public void looseRetryButtonPressed()
	{
		UIManager.instance.currentState = UIStates.Play;
		soundController.playUIButtonSound();
	}

	/// <summary>
	/// Calls updateLives first, so the icons that slide in already show the lives lost.
	/// </summary>
	private void Loose_Enter()
	{
		Debug.Log("loose enter");
		updateLives();
		looseRetryButton.gameObject.SetActive(true);
		levelNumberObject.gameObject.SetActive(true);

		animateCharactersBtnIn(buttonTweenTime);
		animateGCBIn(buttonTweenTime);
		animateLivesIn(buttonTweenTime);
		animatePickupCounterIn(buttonTweenTime);
		animateSettingsBtnIn(buttonTweenTime);
	}

	void Loose_Tick()
	{
		updateLevelNumber();
		showHidePrevNextButtons();
	}

	private void Loose_Exit()
	{
		looseRetryButton.gameObject.SetActive(false);
		levelNumberObject.gameObject.SetActive(false);

		animateCharactersBtnOut(buttonTweenTime);
		animateGCBOut(buttonTweenTime);
		hidePrevNextButtons();
		animateLivesOut(buttonTweenTime);
		animatePickupCounterOut(buttonTweenTime);
		animateSettingsBtnOut(buttonTweenTime);
	}

	#endregion

	#region characterSelect

	public GameObject characterSelectPanel;
	public CharacterManager characterManager;
	public Button characterUseButton;
	public Button characterPurchaseCurrencyButton;
	public Button characterPurchaseIAPButton;
	public Button characterPanelHomeButton;
	public Image iapText;

	/// <summary>
	/// Remembers the character index that was last handled. updateButtonsForCharacterIndex compares
	/// against it to detect a new selection.
	/// </summary>
	private bool vehicleLockedStatus;
	private int previousSelectedCharacterIndex;
	/// <summary>
	/// The screen that opened character select. It is kept when Settings was opened from character
	/// select and then closed back into it, so Back still returns to the original screen.
	/// </summary>
	private UIStates characterSelectPreviousState;

	/// <summary>
	/// Applies the saved vehicle before CharacterManager reads vehicleController.characterIndex.
	/// That way the menu opens on the vehicle in use. The currency button's text becomes the
	/// manager's price label.
	/// </summary>
	private void characterSelectInit()
	{
		vehicleController.changeCharacter(PlayerPrefsHelper.lastUsedVehicleIndex);
		characterManager.IAPPriceLabel = characterPurchaseCurrencyButton.GetComponentInChildren<Text>();
		characterManager.characters = vehicleController.characterObjects;
		characterManager.selectedCharacterIndex = vehicleController.characterIndex;
		characterManager.InitMenu();

		characterSelectPanel.gameObject.SetActive(false);

		animateHomeBtnOut(0);

		// Starts equal to the current selection, so the first tick in character select plays no
		// selection sound.
		previousSelectedCharacterIndex = characterManager.selectedCharacterIndex;

		if (PlayerPrefsHelper.didMakeIAP)
		{
			hideIapText();
		}
	}

	public void hideIapText()
	{
		iapText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Setting alreadyUpdatedUIState means FixedUpdate will not request a banner if the game state
	/// becomes Won or Lost after this call. That lasts until the state returns to Running, so the
	/// player lands on Home without a loss banner.
	/// </summary>
	public void characterSelectHomeButtonPressed()
	{
		vehicleController.Loose();
		alreadyUpdatedUIState = true;
		UIManager.instance.currentState = UIStates.Home;
		soundController.playUIButtonSound();
	}

	/// <summary>
	/// If character select was left for Settings and then reopened, previousState is Settings. In
	/// that case it goes back to the screen saved when character select was first entered.
	/// </summary>
	public void characterSelectBackButtonPressed()
	{
		if (previousState != UIStates.Settings)
		{
			UIManager.instance.currentState = previousState;
		} else {
			UIManager.instance.currentState = characterSelectPreviousState;
		}

		soundController.playUIButtonSound();
	}

	public void pickupCounterButtonPressed()
	{
		UIManager.instance.currentState = UIStates.CharacterSelect;
		soundController.playUIButtonSound();
	}

	/// <summary>
	/// Applies and saves the selection, then leaves through the Back logic. That path also plays a
	/// click.
	/// </summary>
	public void characterSelectUseButtonPressed()
	{
		vehicleController.changeCharacter(characterManager.selectedCharacterIndex);
		PlayerPrefsHelper.SaveLastUsedVehicle(characterManager.selectedCharacterIndex);
		characterSelectBackButtonPressed();
		soundController.playUIButtonSound();
	}

	public void characterRestorePurchasesButtonPressed()
	{
		print("Restoring purchases...");
		soundController.playUIButtonSound();
	}

	/// <summary>
	/// Takes the price from the balance and saves it, then unlocks the character and logs the
	/// unlock. This method does not check the balance itself. updateButtonsForCharacterIndex sets
	/// whether the button can be pressed.
	/// </summary>
	public void characterPurchaseCurrencyButtonPressed()
	{
		// get the character name to use with log to flurry
		PlayerPrefsHelper.totalCurrency -= characterManager.vehicleCurrencyPrice[characterManager.selectedCharacterIndex];
		PlayerPrefsHelper.saveTotalCurrency();
		CharacterManager.UnlockCharacter(CharacterManager.instance.selectedCharacterIndex);
		FlurryHelper.logUnlockCharacter(CharacterManager.instance.characters[CharacterManager.instance.selectedCharacterIndex].name);
		soundController.playUIButtonSound();
	}

	public void characterPurchaseIAPButtonPressed()
	{
		print("Clicked to purchase " + CharacterManager.instance.characters[CharacterManager.instance.selectedCharacterIndex].name);
		soundController.playUIButtonSound();
	}

	/// <summary>
	/// Runs every tick in character select. Button visibility follows the unlocked status on every
	/// tick, so a purchase swaps in the Use button at once. Labels, the price check and the
	/// selection sound update only when the index changes. Example: a price of 100 with a balance
	/// of 100 leaves the currency button disabled, because the check is strict.
	/// </summary>
	public void updateButtonsForCharacterIndex()
	{
		bool currentCharacterIsUnlocked = characterManager.vehicleUnlockedStatus[characterManager.selectedCharacterIndex];

		characterPurchaseCurrencyButton.gameObject.SetActive(!currentCharacterIsUnlocked);
		characterPurchaseIAPButton.gameObject.SetActive(!currentCharacterIsUnlocked);
		characterUseButton.gameObject.SetActive(currentCharacterIsUnlocked);

		if (previousSelectedCharacterIndex != characterManager.selectedCharacterIndex)
		{
			if (!currentCharacterIsUnlocked)
			{
				characterPurchaseCurrencyButton.gameObject.SetActive(true);
				characterPurchaseCurrencyButton.GetComponentInChildren<Text>().text = characterManager.vehicleCurrencyPrice[characterManager.selectedCharacterIndex].ToString();
				characterPurchaseCurrencyButton.interactable = characterManager.vehicleCurrencyPrice[characterManager.selectedCharacterIndex] < PlayerPrefsHelper.totalCurrency;
				characterPurchaseIAPButton.gameObject.SetActive(true);
                // The IAP label is written only when a non-empty formatted price exists for this
                // index. Otherwise it keeps its previous text.
                if (IAPController.formattedPrices !=null && IAPController.formattedPrices[characterManager.selectedCharacterIndex] != string.Empty)
                {
				    characterPurchaseIAPButton.GetComponentInChildren<Text>().text = IAPController.formattedPrices[characterManager.selectedCharacterIndex];
                }
			}
			previousSelectedCharacterIndex = characterManager.selectedCharacterIndex;
			soundController.playCharacterSelectSound();
		}

	}

	private void CharacterSelect_Enter()
	{
		characterManager.show();
		characterSelectPanel.gameObject.SetActive(true);

		animateSettingsBtnIn(buttonTweenTime);
		// Saves the origin screen for Back, unless the return is from Settings, which would
		// overwrite the real origin.
		if (previousState != UIStates.Settings)
		{
			characterSelectPreviousState = previousState;
		}
		if (previousState == UIStates.Play)
		{
			animateHomeBtnIn(buttonTweenTime);
		}
		animateLivesIn(buttonTweenTime);
		animatePickupCounterIn(buttonTweenTime);
	}

	void CharacterSelect_Tick()
	{
		updateButtonsForCharacterIndex();
		updatePickupNumber();
	}

	/// <summary>
	/// Always slides the home button out, including when it was never slid in, because the previous
	/// state was not Play.
	/// </summary>
	private void CharacterSelect_Exit()
	{
		characterManager.hide();
		characterSelectPanel.gameObject.SetActive(false);

		animateSettingsBtnOut(buttonTweenTime);
		animateHomeBtnOut(buttonTweenTime);
		animateLivesOut(buttonTweenTime);
		animatePickupCounterOut(buttonTweenTime);
	}

	#endregion

	#region settings

	public GameObject settingsPanel;
	public Button musicOnButton;
	public Button musicOffButton;
	public Button soundOnButton;
	public Button soundOffButton;
	public Button resetUserPrefsButton;

	private bool soundIsOn = true;
	private bool musicIsOn = true;


	/// <summary>
	/// One handler flips the shared setting. updateSoundButtons then disables the button for the
	/// current value, so only the opposite choice can be pressed.
	/// </summary>
	public void soundOnOffButtonPressed()
	{
		SoundController.soundIsOn = !SoundController.soundIsOn;
		updateSoundButtons();
		soundController.playUIButtonSound();
	}

	public void musicOnOffButtonPressed()
	{
		SoundController.musicIsOn = !SoundController.musicIsOn;
		updateMusicButtons();
		soundController.playUIButtonSound();
	}

	public void resetPlayerPrefsButtonPressed()
	{
		PlayerPrefsHelper.resetPlayerPrefs();
		soundController.playUIButtonSound();
	}

	/// <summary>
	/// Example: with sound on, the On button is not interactable and the Off button is.
	/// </summary>
	private void updateSoundButtons()
	{
		soundOnButton.interactable = !SoundController.soundIsOn;
		soundOffButton.interactable = SoundController.soundIsOn;
	}

	private void updateMusicButtons()
	{
		musicOnButton.interactable = !SoundController.musicIsOn;
		musicOffButton.interactable = SoundController.musicIsOn;
	}

	/// <summary>
	/// The reset-preferences button is shown only in debug builds.
	/// </summary>
	private void settingsInit()
	{
		settingsPanel.gameObject.SetActive(false);
		resetUserPrefsButton.gameObject.SetActive(Debug.isDebugBuild);
	}

	private void Settings_Enter()
	{
		settingsPanel.gameObject.SetActive(true);
		updateSoundButtons();
		updateMusicButtons();
	}

	void Settings_Tick()
	{
	}

	private void Settings_Exit()
	{
		settingsPanel.gameObject.SetActive(false);
	}

	#endregion

	#region incentivised

	public GameObject incentivisedPanel;
	public Image incentivisedTimeImage;
	public Text incentivisedTimeText;


	/// <summary>
	/// Seconds left until the next countdown step. The first step waits 1.5 seconds and later steps
	/// wait 1 second.
	/// </summary>
	private float incentivisedTickTime;
	private int incentivisedTickTimeDisplayInt;
	private Tweener incentivisedTimeTextTween;
	private bool isWatchingIncentivised;
	/// <summary>
	/// Number of countdown steps left. When it drops below zero, the offer is declined
	/// automatically.
	/// </summary>
	private int incentivisedTicks = 5;

	/// <summary>
	/// Pauses the countdown through isWatchingIncentivised while the rewarded ad plays.
	/// </summary>
	public void incentivisedYesBtnPressed()
	{
		soundController.playUIButtonSound();
		AdController.instance.ShowIncentivised();
		isWatchingIncentivised = true;
	}

	/// <summary>
	/// Public so the ad flow can call it when the ad finishes. The 0.4 second wait matches the
	/// heart tween, which has a 0.2 second delay plus a 0.2 second slide. After it, the extra life
	/// starts and Play is entered.
	/// </summary>
	public void incentivisedBannerFinishedShowing()
	{
		animateIncentiviseHeartUp(buttonTweenTime);
		DOVirtual.DelayedCall(0.4f, () => {
			vehicleController.PlayExtraLife();
			currentState = UIStates.Play;
		});
	}

	/// <summary>
	/// Used by the No button and by the countdown when it runs out. After the 0.4 second
	/// slide-down, it enters Loose and ends the vehicle's run.
	/// </summary>
	public void incentivisedNoBtnPressed()
	{
		animateIncentiviseHeartDown(buttonTweenTime);
		DOVirtual.DelayedCall(0.4f, () => {
			currentState = UIStates.Loose;
			vehicleController.Loose();
		});

		soundController.playUIButtonSound();
	}

	public GameObject incentivisedHeart;

	/// <summary>
	/// Hides the panel and places the heart and timer one screen height below their resting
	/// positions until the first Incentivised_Enter.
	/// </summary>
	private void incentivisedInit()
	{
		incentivisedPanel.gameObject.SetActive(false);
		animateIncentiviseHeartUp(0);
	}

	/// <summary>
	/// Resets the countdown on every entry. The heart drops in, the label shows 5, and the ad flag
	/// is cleared so the countdown runs.
	/// </summary>
	void Incentivised_Enter()
	{
		incentivisedPanel.gameObject.SetActive(true);
		soundController.playHeartFall();

		animateIncentiviseHeartIn();

		incentivisedTickTime = 1.5f;
		incentivisedTicks = 5;
		incentivisedTickTimeDisplayInt = 5;
		incentivisedTimeText.text = incentivisedTickTimeDisplayInt.ToString();

		isWatchingIncentivised = false;
	}

	/// <summary>
	/// Timeline from entry: the label reads 4, 3, 2, 1 and 0 at about 1.5, 2.5, 3.5, 4.5 and 5.5
	/// seconds, with a heartbeat and a punch each time. At about 6.5 seconds the step count goes
	/// below zero and the offer is declined.
	/// </summary>
	void Incentivised_Tick()
	{
		if (isWatchingIncentivised)
		{
			return;
		}

		incentivisedTickTime -= Time.deltaTime;
		if (incentivisedTickTime < 0)
		{
			// Resetting the time before calling incentivisedNoBtnPressed means the next step comes
			// at least a second later. The 0.4 second delayed state change happens first.
			incentivisedTickTime = 1;
			incentivisedTicks -= 1;
			if (incentivisedTicks < 0)
			{
				incentivisedNoBtnPressed();
			} else {
				soundController.playHeartBeat();
				incentivisedTimeText.text = (--incentivisedTickTimeDisplayInt).ToString();
				incentivisedTimeTextTween = incentivisedTimeImage.rectTransform.DOPunchScale(Vector2.one*buttonTweenTime, buttonTweenTime, 0, 0);
			}
		}
	}

	void Incentivised_Exit()
	{
		incentivisedPanel.gameObject.SetActive(false);
	}

	#endregion




	#region animations

	private RectTransform livesHolderRectTransform;
	private Vector2 initialLivesPos;
	private Tweener livesTween;

	private RectTransform pickupCounterRectTransform;
	private Vector2 initialPickupCounterPos;
	private Tweener pickupCounterTween;

	private RectTransform titleRectTransform;
	private Vector2 initialTitlePos;
	private Tweener titleTween;

	private RectTransform GCBRectTransform;
	private Vector2 initialGCBPos;
	private Tweener GCBTween;

	private RectTransform settingsButtonRectTransform;
	private Vector2 initialSettingsButtonPos;
	private Tweener settingsButtonTween;

	private RectTransform charactersButtonRectTransform;
	private Vector2 initialCharactersButtonPos;
	private Tweener charactersButtonTween;

	private RectTransform homeButtonRectTransform;
	private Vector2 initialHomeButtonPos;
	private Tweener homeButtonTween;

	public GameObject levelSelect;
	private RectTransform levelSelectRectTransform;
	private Vector2 initialLevelSelectPos;
	private Tweener levelSelectTween;

	/// <summary>
	/// Must run before any animate method. The Out and In methods place elements relative to these
	/// stored resting positions, and the In methods return to them.
	/// </summary>
	private void initAnimationInitialPositions()
	{
		livesHolderRectTransform = livesHolder.GetComponent<RectTransform>();
		initialLivesPos = livesHolderRectTransform.anchoredPosition;

		pickupCounterRectTransform = pickupCounter.GetComponent<RectTransform>();
		initialPickupCounterPos = pickupCounterRectTransform.anchoredPosition;

		titleRectTransform = gameTitle.GetComponent<RectTransform>();
		initialTitlePos = titleRectTransform.anchoredPosition;

		GCBRectTransform = gameCenterButton.GetComponent<RectTransform>();
		initialGCBPos = GCBRectTransform.anchoredPosition;

		settingsButtonRectTransform = settingsButton.GetComponent<RectTransform>();
		initialSettingsButtonPos = settingsButtonRectTransform.anchoredPosition;

		charactersButtonRectTransform = characterPanelButton.GetComponent<RectTransform>();
		initialCharactersButtonPos = charactersButtonRectTransform.anchoredPosition;

		homeButtonRectTransform = characterPanelHomeButton.GetComponent<RectTransform>();
		initialHomeButtonPos = homeButtonRectTransform.anchoredPosition;

		levelSelectRectTransform = levelSelect.GetComponent<RectTransform>();
		initialLevelSelectPos = levelSelectRectTransform.anchoredPosition;

		incentivisedRectTransform = incentivisedHeart.GetComponent<RectTransform>();
		initialIncentivisedPos = incentivisedRectTransform.anchoredPosition;

		incentivisedTimerRectTransform = incentivisedTimeImage.GetComponent<RectTransform>();
		initialIncentivisedTimerPos = incentivisedTimerRectTransform.anchoredPosition;
	}

	/// <summary>
	/// With time 0 it snaps the holder 100 units above its rest position, as used during init. With
	/// any positive time, the slide runs for a fixed 1 second after the 0.1 second delay.
	/// </summary>
	private void animateLivesOut(float time = 0.2f)
	{
		if (livesTween != null)
		{
			livesTween.Kill();
		}
		if (time > 0)
		{
			livesTween = livesHolderRectTransform.DOAnchorPos(new Vector2(initialLivesPos.x, initialLivesPos.y+100), 1, true).SetDelay(buttonDelayTime).SetEase(buttonEase);
		} else {
			livesHolderRectTransform.anchoredPosition = new Vector2(initialLivesPos.x, initialLivesPos.y+100);
		}
	}
	/// <summary>
	/// Kills any slide in progress so that two tweens do not move the same anchoredPosition. The
	/// slide back snaps to whole pixels.
	/// </summary>
	private void animateLivesIn(float time = 0.2f)
	{
		if (livesTween != null)
		{
			livesTween.Kill();
		}
		livesTween = livesHolderRectTransform.DOAnchorPos(initialLivesPos, time, true).SetEase(buttonEase);
	}

	/// <summary>
	/// Same pattern as the lives holder: a snap 100 units up for time 0, otherwise a fixed 1 second
	/// slide after the standard delay.
	/// </summary>
	private void animatePickupCounterOut(float time = 0.2f)
	{
		if (pickupCounterTween != null)
		{
			pickupCounterTween.Kill();
		}
		if (time > 0)
		{
			pickupCounterTween = pickupCounterRectTransform.DOAnchorPos(new Vector2(initialPickupCounterPos.x, initialPickupCounterPos.y+100), 1, true).SetDelay(buttonDelayTime).SetEase(buttonEase);
		} else {
			pickupCounterRectTransform.anchoredPosition = new Vector2(initialPickupCounterPos.x, initialPickupCounterPos.y+100);
		}
	}
	private void animatePickupCounterIn(float time = 0.2f)
	{
		if (pickupCounterTween != null)
		{
			pickupCounterTween.Kill();
		}
		pickupCounterTween = pickupCounterRectTransform.DOAnchorPos(initialPickupCounterPos, time, true).SetEase(buttonEase);
	}

	/// <summary>
	/// The title leaves 500 units upward, far enough to clear the top. Its default time of 1
	/// matches the call in Start_Exit.
	/// </summary>
	private void animateTitleOut(float time = 1)
	{
		if (titleTween != null)
		{
			titleTween.Kill();
		}
		if (time > 0)
		{
			titleTween = titleRectTransform.DOAnchorPos(new Vector2(initialTitlePos.x, initialTitlePos.y+500), time, true).SetDelay(buttonDelayTime).SetEase(buttonEase);
		} else {
			titleRectTransform.anchoredPosition = new Vector2(initialTitlePos.x, initialTitlePos.y+500);
		}
	}
	private void animateTitleIn(float time = 0.2f)
	{
		if (titleTween != null)
		{
			titleTween.Kill();
		}
		titleTween = titleRectTransform.DOAnchorPos(initialTitlePos, time, true).SetEase(buttonEase);
	}

	/// <summary>
	/// The bottom buttons move 100 units down, and unlike the lives and counter tweens, their
	/// slide-outs use the given time. This method, the settings button and characters button
	/// versions, and the home and level-select methods below all follow this pattern.
	/// </summary>
	private void animateGCBOut(float time = 0.2f)
	{
		if (GCBTween != null)
		{
			GCBTween.Kill();
		}
		if (time > 0)
		{
			GCBTween = GCBRectTransform.DOAnchorPos(new Vector2(initialGCBPos.x, initialGCBPos.y-100), time, true).SetDelay(buttonDelayTime).SetEase(buttonEase);
		} else {
			GCBRectTransform.anchoredPosition = new Vector2(initialGCBPos.x, initialGCBPos.y-100);
		}
	}
	private void animateGCBIn(float time = 0.2f)
	{
		if (GCBTween != null)
		{
			GCBTween.Kill();
		}
		GCBTween = GCBRectTransform.DOAnchorPos(initialGCBPos, time, true).SetEase(buttonEase);
	}

	private void animateSettingsBtnOut(float time = 0.2f)
	{
		if (settingsButtonTween != null)
		{
			settingsButtonTween.Kill();
		}
		if (time > 0)
		{
			settingsButtonTween = settingsButtonRectTransform.DOAnchorPos(new Vector2(initialSettingsButtonPos.x, initialSettingsButtonPos.y-100), time, true).SetDelay(buttonDelayTime).SetEase(buttonEase);
		} else {
			settingsButtonRectTransform.anchoredPosition = new Vector2(initialSettingsButtonPos.x, initialSettingsButtonPos.y-100);
		}
	}
	private void animateSettingsBtnIn(float time = 0.2f)
	{
		if (settingsButtonTween != null)
		{
			settingsButtonTween.Kill();
		}
		settingsButtonTween = settingsButtonRectTransform.DOAnchorPos(initialSettingsButtonPos, time, true).SetEase(buttonEase);
	}

	private void animateCharactersBtnOut(float time = 0.2f)
	{
		if (charactersButtonTween != null)
		{
			charactersButtonTween.Kill();
		}
		if (time > 0)
		{
			charactersButtonTween = charactersButtonRectTransform.DOAnchorPos(new Vector2(initialCharactersButtonPos.x, initialCharactersButtonPos.y-100), time, true).SetDelay(buttonDelayTime).SetEase(buttonEase);
		} else {
			charactersButtonRectTransform.anchoredPosition = new Vector2(initialCharactersButtonPos.x, initialCharactersButtonPos.y-100);
		}
	}
	private void animateCharactersBtnIn(float time = 0.2f)
	{
		if (charactersButtonTween != null)
		{
			charactersButtonTween.Kill();
		}
		charactersButtonTween = charactersButtonRectTransform.DOAnchorPos(initialCharactersButtonPos, time, true).SetEase(buttonEase);
	}

	private void animateHomeBtnOut(float time = 0.2f)
	{
		if (homeButtonTween != null)
		{
			homeButtonTween.Kill();
		}
		if (time > 0)
		{
			homeButtonTween = homeButtonRectTransform.DOAnchorPos(new Vector2(initialHomeButtonPos.x, initialHomeButtonPos.y-100), time, true).SetDelay(buttonDelayTime).SetEase(buttonEase);
		} else {
			homeButtonRectTransform.anchoredPosition = new Vector2(initialHomeButtonPos.x, initialHomeButtonPos.y-100);
		}
	}
	private void animateHomeBtnIn(float time = 0.2f)
	{
		if (homeButtonTween != null)
		{
			homeButtonTween.Kill();
		}
		homeButtonTween = homeButtonRectTransform.DOAnchorPos(initialHomeButtonPos, time, true).SetEase(buttonEase);
	}

	private void animateLevelSelectOut(float time = 0.2f)
	{
		if (levelSelectTween != null)
		{
			levelSelectTween.Kill();
		}
		if (time > 0)
		{
			levelSelectTween = levelSelectRectTransform.DOAnchorPos(new Vector2(initialLevelSelectPos.x, initialLevelSelectPos.y-100), time, true).SetDelay(buttonDelayTime).SetEase(buttonEase);
		} else {
			levelSelectRectTransform.anchoredPosition = new Vector2(initialLevelSelectPos.x, initialLevelSelectPos.y-100);
		}
	}
	private void animateLevelSelectIn(float time = 0.2f)
	{
		if (levelSelectTween != null)
		{
			levelSelectTween.Kill();
		}
		levelSelectTween = levelSelectRectTransform.DOAnchorPos(initialLevelSelectPos, time, true).SetEase(buttonEase);
	}

	private RectTransform incentivisedRectTransform;
	private Vector2 initialIncentivisedPos;
	private Tweener inventivisedTween;

	private RectTransform incentivisedTimerRectTransform;
	private Vector2 initialIncentivisedTimerPos;
	private Tweener incentivisedDTimerTween;

	/// <summary>
	/// With a positive time, the heart and timer rise one screen height, and the heart starts 0.1
	/// seconds after the timer. With time 0, both are instead placed one screen height below rest,
	/// as incentivisedInit uses.
	/// </summary>
	private void animateIncentiviseHeartUp(float time = 0.2f)
	{
		if (inventivisedTween != null)
		{
			inventivisedTween.Kill();
			incentivisedDTimerTween.Kill();
		}
		if (time > 0)
		{
			inventivisedTween = incentivisedRectTransform.DOAnchorPos(new Vector2(initialIncentivisedPos.x, initialIncentivisedPos.y+Screen.height), time, true).SetDelay(buttonTweenTime).SetEase(buttonEase);
			incentivisedDTimerTween = incentivisedTimerRectTransform.DOAnchorPos(new Vector2(initialIncentivisedTimerPos.x, initialIncentivisedTimerPos.y+Screen.height), time, true).SetDelay(buttonDelayTime).SetEase(buttonEase);
		} else {
			incentivisedRectTransform.anchoredPosition = new Vector2(initialIncentivisedPos.x, initialIncentivisedPos.y-Screen.height);
			incentivisedTimerRectTransform.anchoredPosition = new Vector2(initialIncentivisedTimerPos.x, initialIncentivisedTimerPos.y-Screen.height);
		}
	}
	/// <summary>
	/// Drops both elements one screen height below rest. Here the timer starts 0.1 seconds after
	/// the heart.
	/// </summary>
	private void animateIncentiviseHeartDown(float time = 0.2f)
	{
		if (inventivisedTween != null)
		{
			inventivisedTween.Kill();
			incentivisedDTimerTween.Kill();
		}
		if (time > 0)
		{
			inventivisedTween = incentivisedRectTransform.DOAnchorPos(new Vector2(initialIncentivisedPos.x, initialIncentivisedPos.y-Screen.height), time, true).SetDelay(buttonDelayTime).SetEase(buttonEase);
			incentivisedDTimerTween = incentivisedTimerRectTransform.DOAnchorPos(new Vector2(initialIncentivisedTimerPos.x, initialIncentivisedTimerPos.y-Screen.height), time, true).SetDelay(buttonTweenTime).SetEase(buttonEase);
		} else {
			incentivisedRectTransform.anchoredPosition = new Vector2(initialIncentivisedPos.x, initialIncentivisedPos.y-Screen.height);
			incentivisedTimerRectTransform.anchoredPosition = new Vector2(initialIncentivisedTimerPos.x, initialIncentivisedTimerPos.y-Screen.height);
		}
	}
	/// <summary>
	/// Starts both elements one screen height above rest and brings them back over 1 second. The
	/// heart bounces and the timer eases.
	/// </summary>
	void animateIncentiviseHeartIn()
	{
		if (inventivisedTween != null)
		{
			inventivisedTween.Kill();
			incentivisedDTimerTween.Kill();
		}
		incentivisedRectTransform.anchoredPosition = new Vector2(initialIncentivisedPos.x, initialIncentivisedPos.y+Screen.height);
		incentivisedTimerRectTransform.anchoredPosition = new Vector2(initialIncentivisedTimerPos.x, initialIncentivisedTimerPos.y+Screen.height);
		inventivisedTween = incentivisedRectTransform.DOAnchorPos(initialIncentivisedPos, 1, true).SetEase(Ease.OutBounce);
		incentivisedDTimerTween = incentivisedTimerRectTransform.DOAnchorPos(initialIncentivisedTimerPos, 1, true).SetEase(Ease.InOutCubic);
	}

	#endregion

}
