/*
 * A single HUD instance shows a message, a smoothed maze progress bar and life icons, driven by
 * BasePlayerController's static lives and game state. Each frame, Update hides icons for lives
 * that have been lost. It refills them when a new round begins, either after lives reach zero or
 * after leaving the Won state, once livesLeft is nonzero again. switchScene moves to the next
 * scene in build order and wraps back to the first.
 */
using UnityEngine.UI;
using UnityEngine;

public class UIController : MonoBehaviour
{
	public UnityEngine.UI.Text messageLabel;
    public UIPowerupStack powerupStack;
	public UnityEngine.UI.Image progresIndicator;
	public UnityEngine.UI.Image[] livesUiObjects; 

	private bool[] livesLeft;

	public static UIController instance = null;
	
	public static void SetMessageText(string message)
	{
		if (instance && instance.messageLabel)
		{
			instance.messageLabel.text = message;
		}
	}
	
	public void Awake()
	{
		if (!instance)
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("Only one instance of this script is allowed");
		}

		resetLives();
	}
	
	void Update()
	{
		if (progresIndicator) 
		{
			// At 60 fps this closes about 8% of the remaining gap each frame.
			progresIndicator.fillAmount = Mathf.Lerp(progresIndicator.fillAmount, MazeHelper.mazeProgress, Time.deltaTime * 5f);
		}

		if (livesUiObjects.Length > 0)
		{
			// For example, with 3 lives in total and 1 left, indices 1 and 2 are hidden; the
			// livesLeft flags stop the same icon from being disabled twice.
			for (int i = BasePlayerController.livesLeft; i < livesLeft.Length; i ++)
			{
				if (livesLeft[i] == true)
				{
					livesLeft[i] = false;
					livesUiObjects[i].enabled = false;
				}
			}
		}

		if (BasePlayerController.livesLeft == 0) shouldResetLivesDisplay = true; 

		if (BasePlayerController.gameState == BasePlayerController.GameStateType.Won && !alreadyResetUIForWon)
		{
			alreadyResetUIForWon = true;
		}

		if (BasePlayerController.gameState != BasePlayerController.GameStateType.Won && alreadyResetUIForWon)
		{
			alreadyResetUIForWon = false;
			shouldResetLivesDisplay = true;
		}

		if (BasePlayerController.livesLeft != 0 && shouldResetLivesDisplay)
		{
			shouldResetLivesDisplay = false;
			resetLives();
		}
	}

	private void resetLives()
	{
		if (livesUiObjects.Length == 0) return;

		// The array is sized to livesTotal, and icons past that count are hidden.
		livesLeft = new bool[BasePlayerController.livesTotal];
		for (int i = 0; i < BasePlayerController.livesTotal; i ++)
		{
			livesLeft[i] = true;
		}

		for (int i = 0; i < livesUiObjects.Length; i ++)
		{
			livesUiObjects[i].enabled = i < BasePlayerController.livesTotal;
		}
	}

	private bool shouldResetLivesDisplay;
	private bool alreadyResetUIForWon;
	
	public void switchScene()
	{
		// For example, with 5 scenes, index 3 loads scene 4 and index 4 loads scene 0.
		if (Application.loadedLevel +1 < Application.levelCount)
		{
			Application.LoadLevel(Application.loadedLevel + 1);
		}
		else
		{
			//re load the first level
			Application.LoadLevel(0);
		}
	}
}
