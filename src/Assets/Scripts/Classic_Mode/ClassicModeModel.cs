/*
 * Drives the classic-mode menu as a three-step wizard (mode, puzzle size, scene), where the step
 * index decides which panel is visible and which gameCore.gameState is set. The level detail,
 * pause, review and shop hand-offs sit around that wizard. The chosen mode and size are stored
 * here and turned into a difficulty constant only when a level starts. Coin and diamond totals
 * from GamePersistence.current become targets, and Update steps the shown numbers toward them on a
 * fixed interval, with an optional shake and particle burst. An FPS and game-state readout runs
 * only while the debug panel is active, and DebugThing offers save-editing shortcuts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using System.Collections;

public class ClassicModeModel : MonoBehaviour {

	public GameCore gameCore;


	public GameObject textCoins;
	public GameObject textDiamonds;

	public GameObject goCoin;
	public GameObject goDiamond;

	public ParticleSystem particlesCoins;
	public ParticleSystem particlesDiamonds;

	public ClassicPausePanel goPausePanel;
	public ClassicModeLevelDetail goDetailPanel;

	public ClassicModeReviewRequestPanel goReviewRequestPanel;

	public GameObject goBannerPanel;
	public GameObject panelModeSelection;
	public GameObject panelSizeSelection;
	public GameObject panelSceneSelection;
	public GameObject backButton;

	public GameObject goDebugPanel;
	public GameObject textFPS;
	public GameObject textGameState;

	public GameObject modeSwap;
	public GameObject modeSwapText;
	public GameObject modeFlip;
	public GameObject modeFlipText;
	public GameObject modeRotate;
	public GameObject modeRotateText;

	public GameObject sizeSmall;
	public GameObject sizeSmallText;
	public GameObject sizeMedium;
	public GameObject sizeMediumText;
	public GameObject sizeLarge;
	public GameObject sizeLargeText;

	public GameObject textStep;

	public Material grayScaleMaterial;

	/// <summary>
	/// Coin counter state: targetCoins is the saved total, currentCoins is the number shown so far,
	/// and coinJumpAmount is the step applied each tick. currentCoins starts at 0, so the first
	/// display rolls up from zero.
	/// </summary>
	int targetCoins;
	int currentCoins;
	int coinJumpAmount;

	/// <summary>
	/// Diamond counter state; unlike coins, it always moves by one per tick.
	/// </summary>
	int targetDiamonds;
	int currentDiamonds;


	/// <summary>
	/// Smoothed frame time for the debug FPS readout, and the Time.time of the last readout
	/// refresh.
	/// </summary>
	float deltaTime = 0.0f;
	float lastUpdate = 0.0f;

	/// <summary>
	/// Local positions captured just before a shake; ResetCoin and ResetDiamond put them back.
	/// </summary>
	Vector3 originalCoinPosition;
	Vector3 originalDiamondPosition;

	/// <summary>
	/// Seconds since the counters last stepped; UpdateTimers resets it after each step.
	/// </summary>
	float timeSinceCurrencyUpdate = 0.0f;

	/// <summary>
	/// Wizard step shown: 0 is mode, 1 is size, 2 is scene; ShowStep, ClosePauseMenu and ShopClosed
	/// all derive the game state from it.
	/// </summary>
	public int currentStep;
	private GameSettings.ModeType currentMode;
	private GameSettings.GameSize currentSize;

	/// <summary>
	/// Fills every display from saved data and starts the wizard at step 0.
	/// </summary>
	public void Initialize() {
		UpdateCoinDisplay(false, false);
		UpdateDiamondDisplay();

		UpdateModePanel();
		UpdateSizePanel();

		goPausePanel.SetSliderBG(GamePersistence.current.volumeBG);
		goPausePanel.SetSliderFX(GamePersistence.current.volumeFX);

		gameCore.gameConfig.UpdateClassicLevelHolders();
		gameCore.gameConfig.ShowWoodBackground(true);

		currentStep = 0;
		ShowStep();
	}

	/// <summary>
	/// Same refresh as Initialize, except currentStep is left as it is, so the player comes back to
	/// the step they were on.
	/// </summary>
	public void RefreshLevels() {
		UpdateCoinDisplay(false, false);
		UpdateDiamondDisplay();

		UpdateModePanel();
		UpdateSizePanel();

		goPausePanel.SetSliderBG(GamePersistence.current.volumeBG);
		goPausePanel.SetSliderFX(GamePersistence.current.volumeFX);

		gameCore.gameConfig.UpdateClassicLevelHolders();
		gameCore.gameConfig.ShowWoodBackground(true);

		ShowStep();
	}

	/// <summary>
	/// Opens the detail panel for the clicked level and enters the level-selected state; nothing
	/// starts until ClickPlayLevel.
	/// </summary>
	public void ClickLevel(ClassicModeLevelHolder level) {
		Debug.Log("Level clicked! " + level.levelModel.levelIndex);
		gameCore.PlaySound(Constants.CLICK_BUTTON);

		goDetailPanel.InitLevelDetail(level.levelModel.levelIndex);
		goDetailPanel.FadePanel(true);
		gameCore.gameState = Constants.STATE_CLASSIC_LEVEL_SELECTED;
	}

	public void UpdateLevelDetail() {
		goDetailPanel.UpdateLevelDetail();
	}

    /// <summary>
    /// Hides all three step panels and the back button, then shows only what the current step needs
    /// and sets the matching game state. The banner shows on steps 0 and 1 and is hidden on step 2,
    /// where gameConfig's level selection takes over. A step value outside 0 to 2 leaves every
    /// panel hidden and the game state unchanged.
    /// </summary>
    private void ShowStep() {
	    this.panelModeSelection.SetActive(false);
	    this.panelSizeSelection.SetActive(false);
	    this.panelSceneSelection.SetActive(false);
	    this.backButton.SetActive(false);

	    this.gameCore.gameConfig.ShowClassicLevelSelection(false);
	    this.goBannerPanel.SetActive(true);
	    this.gameCore.PlaySound(Constants.LEVEL_SELECT);
	    switch (this.currentStep) {
		    case 0:
		        this.textStep.GetComponent<TextMeshProUGUI>().SetText("Step 1: Choose your gameplay");
		        this.gameCore.gameState = Constants.STATE_CLASSIC_CHOOSE_MODE;
		        this.panelModeSelection.SetActive(true);
			    break;
		    case 1:
		        this.textStep.GetComponent<TextMeshProUGUI>().SetText("Step 2: Choose your puzzle size");
		        this.gameCore.gameState = Constants.STATE_CLASSIC_CHOOSE_SIZE;
		        this.panelSizeSelection.SetActive(true);
		        this.backButton.SetActive(true);
			    break;
		    case 2:
		        this.textStep.GetComponent<TextMeshProUGUI>().SetText("Step 3: Choose your Scene");
		        this.gameCore.gameState = Constants.STATE_CLASSIC_CHOOSE_LEVEL;
		        this.panelSceneSelection.SetActive(true);
		        this.backButton.SetActive(true);
		        this.goBannerPanel.SetActive(false);
		        this.gameCore.gameConfig.ShowClassicLevelSelection(true);
			    break;
	    }
    }

    /// <summary>
    /// Index 1 picks Flip, 2 picks Rotate, anything else Swap. Flip and Rotate force Medium and
    /// jump straight to scene selection (step 2), matching ClickPlayLevel, which ignores size for
    /// those modes. Swap goes to step 1 and keeps the last chosen size.
    /// </summary>
    public void ClickChooseMode(int modeIndex) {
	    switch (modeIndex) {
		    case 1:
		        this.currentMode = GameSettings.ModeType.Flip;
		        this.currentSize = GameSettings.GameSize.Medium;
                this.UpdateSizePanel();
			    break;
		    case 2:
		        this.currentMode = GameSettings.ModeType.Rotate;
		        this.currentSize = GameSettings.GameSize.Medium;
                this.UpdateSizePanel();
			    break;
		    default:
		        this.currentMode = GameSettings.ModeType.Swap;
			    break;
	    }

	    this.UpdateModePanel();
	    if (this.currentMode == GameSettings.ModeType.Swap) {
            this.currentStep = 1;
        } else {
	      this.currentStep = 2;
	    }
	    this.ShowStep();
    }

    /// <summary>
    /// Index 1 picks Medium, 2 picks Large, anything else Small; the wizard then moves on to scene
    /// selection.
    /// </summary>
    public void ClickChooseSize(int sizeIndex) {
	    switch (sizeIndex) {
		    case 1:
                this.currentSize = GameSettings.GameSize.Medium;
			    break;
		    case 2:
                this.currentSize = GameSettings.GameSize.Large;
			    break;
		    default:
                this.currentSize = GameSettings.GameSize.Small;
			    break;
	    }

	    this.UpdateSizePanel();
	    // Clears input axes and button states for the rest of this frame, before the scene
	    // selection becomes active.
	    Input.ResetInputAxes();

	    this.currentStep = 2;
	    this.ShowStep();
    }

    public void ClickReset() {
	    this.currentStep = 0;
	    this.ShowStep();
    }

    /// <summary>
    /// Turns the stored mode and size into a difficulty constant and starts the level. Only Swap
    /// depends on size: Small maps to the tiny swap difficulty, Medium to small and Large to
    /// medium. Flip and Rotate each use their single small difficulty, whatever size is stored.
    /// </summary>
    public void ClickPlayLevel(int levelIndex) {
        this.gameCore.PlaySound(Constants.CLICK_BUTTON);
	    int difficulty;
	    switch (currentMode) {
		    case GameSettings.ModeType.Swap:
			    switch (currentSize) {
				    case GameSettings.GameSize.Small:
					    difficulty = Constants.DIFFICULTY_TINY_SWAP;
					    break;
				    case GameSettings.GameSize.Medium:
					    difficulty = Constants.DIFFICULTY_SMALL_SWAP;
					    break;
				    default:
					    difficulty = Constants.DIFFICULTY_MEDIUM_SWAP;
					    break;
			    }
			    break;
		    case GameSettings.ModeType.Flip:
			    difficulty = Constants.DIFFICULTY_SMALL_FLIP;
			    break;
		    default:
			    difficulty = Constants.DIFFICULTY_SMALL_ROTATE;
			    break;
	    }
	    this.goDetailPanel.FadePanel(false);
	    this.gameCore.gameConfig.ShowWoodBackground(false);
	    this.gameCore.PlayLevel(levelIndex, difficulty, true);
    }

	/// <summary>
	/// Closes the detail panel and returns to scene selection. Once at least 10 levels are
	/// completed, the review prompt appears, and reviewAsked is saved at once so it appears only
	/// one time.
	/// </summary>
	public void CloseLevelDetail() {
        this.gameCore.PlaySound(Constants.CLICK_BUTTON);
		this.goDetailPanel.FadePanel(false);
		if (GamePersistence.current.levelsCompleted >= 10 && GamePersistence.current.reviewAsked == false) {
			this.goReviewRequestPanel.FadePanel(true);
			GamePersistence.current.reviewAsked = true;
			SaveLoad.Save();
		}
		gameCore.gameState = Constants.STATE_CLASSIC_CHOOSE_LEVEL;
	}

	/// <summary>
	/// Opens the game's store page only on Android, but records secondReviewAsked and saves on
	/// every platform.
	/// </summary>
	public void ClickReview() {
		this.goReviewRequestPanel.FadePanel(false);
		if( Application.platform == RuntimePlatform.Android ){
			string url = "https://play.google.com/store/apps/details?id=" + this.gameCore.gameConfig.GAME_PACKAGE_NAME;
			Application.OpenURL(url);
		}
		GamePersistence.current.secondReviewAsked = true;
		SaveLoad.Save();
	}

	public void ClickCloseReviewRequestPanel() {
        this.gameCore.PlaySound(Constants.CLICK_BUTTON);
		this.goReviewRequestPanel.FadePanel(false);
	}

    /// <summary>
    /// Shows the pause panel; ClosePauseMenu later restores the state that matches currentStep.
    /// </summary>
    public void ClickPause() {
        this.goPausePanel.FadePanel(true);
        this.gameCore.gameState = Constants.STATE_PAUSE_MENU_CLASSIC;
	}

    public void ClosePauseMenu() {
        this.gameCore.PlaySound(Constants.CLICK_BUTTON);
        this.goPausePanel.FadePanel(false);
        // Same step-to-state mapping as ShowStep, but panels are not touched.
        switch (currentStep) {
            case 1:
                this.gameCore.gameState = Constants.STATE_CLASSIC_CHOOSE_SIZE;
                break;
            case 2:
                this.gameCore.gameState = Constants.STATE_CLASSIC_CHOOSE_LEVEL;
                break;
            default:
                this.gameCore.gameState = Constants.STATE_CLASSIC_CHOOSE_MODE;
                break;
        }
    }

    public void ClickBackToMenu() {
        this.gameCore.PlaySound(Constants.CLICK_BUTTON);
		this.gameCore.BackToTitleScreen(true);
		this.gameCore.gameConfig.ShowWoodBackground(false);
	}

	public void ClickLike() {
        this.gameCore.PlaySound(Constants.CLICK_BUTTON);
		Application.OpenURL("https://www.facebook.com/ExamplePuzzlePage/");
    }

    /// <summary>
    /// Level selection is on screen only in the choose-level state, so it is hidden only then,
    /// before switching to the gallery.
    /// </summary>
    public void ClickGallery() {
        gameCore.PlaySound(Constants.CLICK_BUTTON);
        if (this.gameCore.gameState == Constants.STATE_CLASSIC_CHOOSE_LEVEL) {
        	this.gameCore.gameConfig.ShowClassicLevelSelection(false);
        }
        this.gameCore.OpenGalleryFromClassic();
        // Fades out whichever of the three overlay panels are still active.
        if(goDetailPanel.gameObject.activeSelf) {
        	goDetailPanel.FadePanel(false);
        }
        if(goPausePanel.gameObject.activeSelf) {
        	goPausePanel.FadePanel(false);
        }
        if(goReviewRequestPanel.gameObject.activeSelf) {
        	goReviewRequestPanel.FadePanel(false);
        }
		
    }

    /// <summary>
    /// Opens the shop and, unlike ClickOpenShop, also closes the level detail panel.
    /// </summary>
    public void NeedDiamonds() {
        gameCore.PlaySound(Constants.CLICK_BUTTON);
        this.gameCore.OpenShop();
		this.goDetailPanel.FadePanel(false);
    }

    public void ClickOpenShop() {
        this.gameCore.PlaySound(Constants.CLICK_BUTTON);
		this.gameCore.OpenShop();
	}

	public void ShopClosed() {
        this.gameCore.PlaySound(Constants.CLICK_BUTTON);
        // Restores the game state for the current step, as ClosePauseMenu does.
        switch (currentStep) {
            case 1:
                this.gameCore.gameState = Constants.STATE_CLASSIC_CHOOSE_SIZE;
                break;
            case 2:
                this.gameCore.gameState = Constants.STATE_CLASSIC_CHOOSE_LEVEL;
                break;
            default:
                this.gameCore.gameState = Constants.STATE_CLASSIC_CHOOSE_MODE;
                break;
        }
    }

	/// <summary>
	/// Volume setters called from the pause panel sliders and passed on to gameCore.
	/// </summary>
	public void SetBGVolume(float v) {
		this.gameCore.SetBGVolume(v);
	}

	public void SetFXVolume(float v) {
		this.gameCore.SetFXVolume(v);
	}

	/// <summary>
	/// Sets only the target and step size; the shown number catches up later in UpdateCoinsTimer.
	/// The step is a tenth of the gap, at least 1: going from 0 to 1000 gives 100, so ten ticks,
	/// and going from 0 to 5 gives 1.
	/// </summary>
	public void UpdateCoinDisplay(bool playSound, bool coinsIncreased){

		targetCoins = GamePersistence.current.totalCoins;

		coinJumpAmount = Mathf.Max(1, Mathf.Abs(Mathf.FloorToInt((targetCoins-currentCoins)/10)));

		// Shake, particles and the 4-second reset run only when a sound is requested and the total
		// really changed. The sound itself plays whenever playSound is set, even with no change.
		if(targetCoins != currentCoins && playSound){
			originalCoinPosition = goCoin.transform.localPosition;
			Debug.Log("Original coin position: " + originalCoinPosition);
			ShakeGameObject(goCoin, 2f, 1f, true);
			particlesCoins.Play();
			Invoke("ResetCoin", 4f);
		}
		if(playSound){
			if(coinsIncreased){
				this.gameCore.PlaySound(Constants.COIN_ADD);
			}
			else {
				this.gameCore.PlaySound(Constants.COIN_SPEND);
			}
		}
	}

	/// <summary>
	/// Works like UpdateCoinDisplay, but there is no step size because diamonds count by one; the
	/// default false plays no sound or effect.
	/// </summary>
	public void UpdateDiamondDisplay(bool playSound=false){

		targetDiamonds = GamePersistence.current.totalDiamonds;

		if(targetDiamonds != currentDiamonds && playSound){
			originalDiamondPosition = goDiamond.transform.localPosition;
			ShakeGameObject(goDiamond, 2f, 1f, true);
			particlesDiamonds.Play();
			Invoke("ResetDiamond", 4f);
		}
		if(playSound){
			this.gameCore.PlaySound(Constants.DIAMOND);
		}
	}

	/// <summary>
	/// Called by Invoke four seconds after a shake starts; puts the icon back to no rotation and
	/// its saved local position.
	/// </summary>
	void ResetCoin() {
		goCoin.transform.rotation = Quaternion.identity;
		goCoin.transform.localPosition = originalCoinPosition;
	}

	void ResetDiamond() {
		goDiamond.transform.rotation = Quaternion.identity;
		goDiamond.transform.localPosition = originalDiamondPosition;
	}

	void ShakeGameObject(GameObject objectToShake, float shakeDuration, float decreasePoint, bool objectIs2D = false) {
		StartCoroutine(ShakeGameObjectCOR(objectToShake, shakeDuration, decreasePoint, objectIs2D));
	}

	/// <summary>
	/// Jitters the object around its starting pose at full strength until counter passes
	/// decreasePoint. A second loop then lowers the offset and angle linearly to zero over
	/// decreasePoint seconds and breaks out. With the (2, 1) used here, that is about one second of
	/// full shake and one of fading, after which position and rotation are restored exactly.
	/// </summary>
	IEnumerator ShakeGameObjectCOR(GameObject objectToShake, float totalShakeDuration, float decreasePoint, bool objectIs2D = false) {

		// A decreasePoint at or above the total is rejected before anything moves.
		if(decreasePoint >= totalShakeDuration) {
			Debug.LogError("decreasePoint must be less than totalShakeDuration...Exiting");
			yield break;
		}

		Transform objTransform = objectToShake.transform;
		Vector3 defaultPos = objTransform.position;
		Quaternion defaultRot = objTransform.rotation;

		float counter = 0.0f;

		while (counter < totalShakeDuration) {
			counter += Time.deltaTime;

			// Full-strength radius of the random position offset.
			float decreaseSpeed = 0.1f;
			float decreaseAngle = Constants.SHAKE_SHAKE_AMOUNT_ROTATION;

			if(!objectIs2D) {
				objTransform.position = defaultPos + UnityEngine.Random.insideUnitSphere * decreaseSpeed;
				objTransform.rotation = defaultRot * Quaternion.AngleAxis(UnityEngine.Random.Range(-Constants.SHAKE_SHAKE_AMOUNT_ROTATION, Constants.SHAKE_SHAKE_AMOUNT_ROTATION), new Vector3(1, 1, 1));
			}
			else {
				// In 2D the random offset keeps the original z, and rotation is only around z.
				Vector3 r = defaultPos + UnityEngine.Random.insideUnitSphere * decreaseSpeed;
				r.z = defaultPos.z;
				objTransform.position = r;
				objTransform.rotation = defaultRot * Quaternion.AngleAxis(UnityEngine.Random.Range(-Constants.SHAKE_SHAKE_AMOUNT_ROTATION, Constants.SHAKE_SHAKE_AMOUNT_ROTATION), new Vector3(0, 0, 1));
			}

			yield return null;

			if(counter >= decreasePoint) {
				counter = 0.0f;
				while (counter <= decreasePoint) {

					counter += Time.deltaTime;

					// The fraction counter/decreasePoint runs from 0 to 1, so halfway through the
					// fade the offset radius is 0.05.
					decreaseSpeed = Mathf.Lerp(0.1f, 0f, counter/decreasePoint);
					decreaseAngle = Mathf.Lerp(Constants.SHAKE_SHAKE_AMOUNT_ROTATION, 0f, counter/decreasePoint);

					if(!objectIs2D) {
						objTransform.position = defaultPos + UnityEngine.Random.insideUnitSphere * decreaseSpeed;
						objTransform.rotation = defaultRot * Quaternion.AngleAxis(UnityEngine.Random.Range(-decreaseAngle, decreaseAngle), new Vector3(1, 1, 1));
					}
					else {
						Vector3 r = defaultPos + UnityEngine.Random.insideUnitSphere * decreaseSpeed;
						r.z = defaultPos.z;
						objTransform.position = r;
						objTransform.rotation = defaultRot * Quaternion.AngleAxis(UnityEngine.Random.Range(-decreaseAngle, decreaseAngle), new Vector3(0, 0, 1));
					}
					yield return null;

				}
				break;
			}
		}

		objTransform.position = defaultPos;
		objTransform.rotation = defaultRot;
	}

	/// <summary>
	/// Steps both counters once every Constants.COIN_UPDATE_FREQUENCY seconds, so that constant and
	/// the step sizes set the pace of the roll-up.
	/// </summary>
	private void UpdateTimers(){

		timeSinceCurrencyUpdate += Time.deltaTime;

		if(timeSinceCurrencyUpdate >= Constants.COIN_UPDATE_FREQUENCY){
			UpdateCoinsTimer();
			UpdateDiamondTimer();
			timeSinceCurrencyUpdate = 0f;
		}

	}

	/// <summary>
	/// Moves currentCoins one step toward targetCoins and rewrites the label only when it moved.
	/// </summary>
	private void UpdateCoinsTimer() {

		bool updateDisplay = false;

		if(targetCoins > currentCoins ) {
			updateDisplay = true;
			currentCoins = currentCoins + coinJumpAmount;
			// Clamped so a large step never overshoots the target.
			if(currentCoins > targetCoins) {
				currentCoins = targetCoins;
			}
		}

		if(targetCoins < currentCoins ) {
			updateDisplay = true;
			currentCoins = currentCoins - coinJumpAmount;
			// A step that would pass the target or go below zero lands exactly on the target.
			if(currentCoins < targetCoins || currentCoins < 0) {
				currentCoins = targetCoins;
			}
		}

		// Left-pads with zeros to ten digits, so 1234 shows as 0000001234; longer numbers are
		// shown in full.
		if(updateDisplay){
			string displayText = currentCoins.ToString();
			for(int i=displayText.Length; i < 10; i++){
				displayText = "0" + displayText;
			}
			textCoins.GetComponent<TextMeshProUGUI>().SetText(displayText);
		}

	}

	/// <summary>
	/// Same stepping as coins with a step of one, padded to three digits (7 becomes 007).
	/// </summary>
	private void UpdateDiamondTimer() {

		bool updateDisplay = false;

		if(targetDiamonds > currentDiamonds ) {
			updateDisplay = true;
			currentDiamonds = currentDiamonds + 1;
			if(currentDiamonds > targetDiamonds) {
				currentDiamonds = targetDiamonds;
			}
		}

		if(targetDiamonds < currentDiamonds ) {
			updateDisplay = true;
			currentDiamonds = currentDiamonds - 1;
			if(currentDiamonds < targetDiamonds || currentDiamonds < 0) {
				currentDiamonds = targetDiamonds;
			}
		}

		if(updateDisplay){
			string displayText = currentDiamonds.ToString();
			for(int i=displayText.Length; i < 3; i++){
				displayText = "0" + displayText;
			}
			textDiamonds.GetComponent<TextMeshProUGUI>().SetText(displayText);
		}

	}

	/// <summary>
	/// Runs the counter timer every frame; the debug readout work happens only while its panel is
	/// active.
	/// </summary>
	void Update() {
		UpdateTimers();

		if(goDebugPanel.activeSelf){
			// Exponential moving average of frame time, moving 10% toward each new frame. The FPS
			// label refreshes at most once a second, while the game-state label updates every
			// frame.
			deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
			float fps = 1.0f / deltaTime;

			if (Time.time - lastUpdate >= 1.0f)
			{
				textFPS.GetComponent<TextMeshProUGUI>().SetText(Mathf.Ceil(fps).ToString());
				lastUpdate = Time.time;
			}

			textGameState.GetComponent<TextMeshProUGUI>().SetText(gameCore.gameState.ToString());
		}
	}

    /// <summary>
    /// All six mode objects are hidden first, so only the pair for the current mode stays visible.
    /// </summary>
    private void UpdateModePanel() {
	    this.modeSwap.SetActive(false);
	    this.modeSwapText.SetActive(false);
	    this.modeFlip.SetActive(false);
	    this.modeFlipText.SetActive(false);
	    this.modeRotate.SetActive(false);
	    this.modeRotateText.SetActive(false);

	    switch (this.currentMode) {
		    case GameSettings.ModeType.Swap:
		        this.modeSwap.SetActive(true);
		        this.modeSwapText.SetActive(true);
			    break;
		    case GameSettings.ModeType.Flip:
		        this.modeFlip.SetActive(true);
		        this.modeFlipText.SetActive(true);
			    break;
		    case GameSettings.ModeType.Rotate:
		        this.modeRotate.SetActive(true);
		        this.modeRotateText.SetActive(true);
			    break;
	    }
    }

    /// <summary>
    /// Same pattern as UpdateModePanel, applied to the three size options.
    /// </summary>
    private void UpdateSizePanel() {
        this.sizeSmall.SetActive(false);
        this.sizeSmallText.SetActive(false);
        this.sizeMedium.SetActive(false);
        this.sizeMediumText.SetActive(false);
        this.sizeLarge.SetActive(false);
        this.sizeLargeText.SetActive(false);

	    switch (this.currentSize) {
		    case GameSettings.GameSize.Small:
		        this.sizeSmall.SetActive(true);
		        this.sizeSmallText.SetActive(true);
			    break;
		    case GameSettings.GameSize.Medium:
		        this.sizeMedium.SetActive(true);
		        this.sizeMediumText.SetActive(true);
			    break;
		    case GameSettings.GameSize.Large:
		        this.sizeLarge.SetActive(true);
		        this.sizeLargeText.SetActive(true);
			    break;
	    }
    }

	/// <summary>
	/// Debug actions: 0 adds 10000 coins, 1 adds one diamond, 2 completes a level, 3 resets the
	/// save, 4 hides the debug panel and 6 purges the bundle cache; other values do nothing. Coin
	/// and diamond changes are saved before the counters animate.
	/// </summary>
	public void DebugThing(int thing) {
		switch (thing) {
			case 0:


				int amount = 10000;

				GamePersistence.current.totalCoins += amount;

				SaveLoad.Save();

				UpdateCoinDisplay(true, true);
				break;
			case 1:


				int amountDiamonds = 1;

				GamePersistence.current.totalDiamonds += amountDiamonds;

				SaveLoad.Save();

				UpdateDiamondDisplay(true);
				break;
			case 2:


				// Finds the first holder whose first mastery is not completed; if every one is
				// completed, index stays 0 and level 0 is used.
				int index = 0;
				foreach(GameObject tempclassicLevelHolder in gameCore.gameConfig.classicLevelHolders){
					if(index == 0 && tempclassicLevelHolder.GetComponent<ClassicModeLevelHolder> ().levelModel.masteries [0].completed == false) {
						index = tempclassicLevelHolder.GetComponent<ClassicModeLevelHolder> ().levelModel.levelIndex;
						break;
					}
				}

				// Grants coins and two stars, marks both first masteries complete and unlocks the
				// level, then saves and refreshes the level holders.
				GamePersistence.current.totalCoins += 5000;
				GamePersistence.current.totalStars += 2;
				GamePersistence.current.levels [index].masteries [0].completed = true;
				GamePersistence.current.levels [index].masteries [1].completed = true;
				GamePersistence.current.levels [index].locked = false;

				UpdateCoinDisplay(true, true);
				UpdateDiamondDisplay(true);

				SaveLoad.Save ();

				gameCore.gameConfig.UpdateClassicLevelHolders ();

				break;
			case 3:
				SaveLoad.Reset (gameCore);
				UpdateCoinDisplay(true, true);
				UpdateDiamondDisplay(true);
				gameCore.gameConfig.UpdateClassicLevelHolders ();
				break;
			case 4:
				goDebugPanel.SetActive (false);
				break;
			case 6:
				gameCore.PurgeBundleCache();
				break;
		}
	}

}
