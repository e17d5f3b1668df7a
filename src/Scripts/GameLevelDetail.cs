using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Detail panel for one level. A locked level shows unlock options priced from its index. An
/// unlocked level shows play modes, stars and the gallery purchase.
/// </summary>
public class GameLevelDetail : BasicCanvasFader {
	
	public GameMenuModel model;
	public GameObject goTitle;
	public GameObject star1, star2, star3, star4, star5;
	public GameObject levelImage;
	public GameObject buttonPlaySwap;
	public GameObject buttonPlayLarge;
	public GameObject buttonPlayInsane;
	public GameObject buttonPlayFlip;
	public GameObject buttonPlayRotate;
	public GameObject buttonSaveToGallery;
	public GameObject buttonBackToGame;
	public GameObject buttonUnlockCoins;
	public GameObject textUnlockCoins;
	public GameObject buttonUnlockVideo;
	public GameObject textUnlockVideo;
	public GameObject buttonUnlockDiamonds;
	public GameObject textUnlockDiamonds;
	public GameObject textGallerySave;
	public GameObject textInGallery;
	public GameObject textCostLarge;
	public Sprite buttonDisabledSprite;
	public Sprite buttonEnabledSprite;
	public GameObject panelPurchase; //parent to unlock buttons
	public GameObject panelPlay; //parent to all buttons except unlock buttons
	public GameObject panelNoCoins; //contains the text to tell the player to go collect coins to unlock
	
 
	Level levelModel;
	/// <summary>
	/// Set true only at the end of InitLevelDetail. Back, play and diamond taps clear it, so only
	/// the first such tap acts until the panel is initialised again.
	/// </summary>
	bool tapsAllowed;
	
	
	public void InitLevelDetail(int levelIndex) {
		
		//Initialize our reference to the level
		levelModel = GamePersistence.current.levels[levelIndex];
		
		// levelIndex is zero-based, and the title shows it one-based.
		goTitle.GetComponent<TextMeshProUGUI>().SetText("Level " + (levelIndex + 1).ToString());
		
		panelPlay.SetActive(false);
		panelNoCoins.SetActive(false);
		panelPurchase.SetActive(false);
		
		//Either display play buttons or unlock buttons
		if (levelModel.locked) { //High or Low Purchase Logic
			
			panelPurchase.SetActive(true);
			
			int unlockCost = 0;
			if (levelIndex > 0) {
				// 10000 coins per index, so index 0 costs nothing. Example: index 3 costs 30,000
				// coins, or 15,000 with the video, or 1 diamond.
				unlockCost = 10000 * levelIndex;
			}
			int halfOfUnlockCost = unlockCost / 2;
			int diamondCost = 1;
			
			
			//Set the state of everything to disabled 
			buttonUnlockCoins.GetComponent<Button>().interactable = false;
			buttonUnlockCoins.GetComponent<Button>().image.sprite = buttonDisabledSprite;
			buttonUnlockVideo.GetComponent<Button>().interactable = false;
			buttonUnlockVideo.GetComponent<Button>().image.sprite = buttonDisabledSprite;
			buttonUnlockDiamonds.GetComponent<Button>().interactable = false;
			buttonUnlockDiamonds.GetComponent<Button>().image.sprite = buttonDisabledSprite;
			
			//Do they have enough to potentially unlock?
			if (GamePersistence.current.totalCoins >= halfOfUnlockCost || GamePersistence.current.totalDiamonds >= diamondCost) {
				textUnlockCoins.GetComponent<TextMeshProUGUI>().SetText(unlockCost.ToString("n0"));
				textUnlockVideo.GetComponent<TextMeshProUGUI>().SetText(halfOfUnlockCost.ToString("n0"));
				textUnlockDiamonds.GetComponent<TextMeshProUGUI>().SetText(diamondCost.ToString("n0"));
				
				//Do they have enough of each item to enable those buttons to purchase unlocking the badge
				if (GamePersistence.current.totalCoins >= unlockCost) {
					buttonUnlockCoins.GetComponent<Button>().interactable = true;
					buttonUnlockCoins.GetComponent<Button>().image.sprite = buttonEnabledSprite;
				}
				// The video option still charges half the price in coins, so it needs that much.
				if (GamePersistence.current.totalCoins >= halfOfUnlockCost) {
					
					buttonUnlockVideo.GetComponent<Button>().interactable = true;
					buttonUnlockVideo.GetComponent<Button>().image.sprite = buttonEnabledSprite;
				}
				if (GamePersistence.current.totalDiamonds >= diamondCost) {
					buttonUnlockDiamonds.GetComponent<Button>().interactable = true;
					buttonUnlockDiamonds.GetComponent<Button>().image.sprite = buttonEnabledSprite;
				}
				
			} else { //No Buttons to purchase unlock
				panelNoCoins.SetActive(true);
				// Undoes the activation above, so only the no-coins panel is visible.
				panelPurchase.SetActive(false);
				
				textCostLarge.GetComponent<TextMeshProUGUI>().SetText(unlockCost.ToString("n0"));
			}
			
		} else {
			
			panelPlay.SetActive(true);
			
			star1.SetActive(false);
			star2.SetActive(false);
			star3.SetActive(false);
			star4.SetActive(false);
			star5.SetActive(false);
			
			//Set what the player can start with
			//large, insane, flip
			buttonPlayLarge.GetComponent<Button>().interactable = true;
			buttonPlayLarge.GetComponent<Button>().image.sprite = buttonEnabledSprite;
			buttonPlayInsane.GetComponent<Button>().interactable = false;
			buttonPlayInsane.GetComponent<Button>().image.sprite = buttonDisabledSprite;
			buttonPlayFlip.GetComponent<Button>().interactable = false;
			buttonPlayFlip.GetComponent<Button>().image.sprite = buttonDisabledSprite;
			buttonPlayRotate.GetComponent<Button>().interactable = false;
			buttonPlayRotate.GetComponent<Button>().image.sprite = buttonDisabledSprite;
			
			
			//Determine if they have completed anything yet
			if (levelModel.masteries[0].completed || levelModel.masteries[1].completed) {
				buttonPlayInsane.GetComponent<Button>().interactable = true;
				buttonPlayInsane.GetComponent<Button>().image.sprite = buttonEnabledSprite;
				buttonPlayFlip.GetComponent<Button>().interactable = true;
				buttonPlayFlip.GetComponent<Button>().image.sprite = buttonEnabledSprite;
				buttonPlayRotate.GetComponent<Button>().interactable = true;
				buttonPlayRotate.GetComponent<Button>().image.sprite = buttonEnabledSprite;
			}
			
			
			if (levelModel.masteries[0].completed) star1.SetActive(true);
			if (levelModel.masteries[1].completed) star2.SetActive(true);
			if (levelModel.masteries[2].completed) star3.SetActive(true);
			if (levelModel.masteries[3].completed) star4.SetActive(true);
			if (levelModel.masteries[4].completed) star5.SetActive(true);
			
			

			//Show the thumbnail image of the level if theyve earned it
			levelImage.GetComponent<RawImage>().texture = model.gameCore.GetSceneTexture(levelModel.levelIndex);
			levelImage.SetActive(true);
			
			//Show if the level image is in the gallery
			if (levelModel.savedToGallery == true) {
				textInGallery.SetActive(true);
				buttonSaveToGallery.SetActive(false);
			}
			else {
				// The 5000 gallery price is repeated in the enable check, in ClickSaveToGallery
				// and in its log call. Keep all of them equal.
				textGallerySave.GetComponent<TextMeshProUGUI>().SetText(5000.ToString("n0"));
				buttonSaveToGallery.SetActive(true);
				textInGallery.SetActive(false);
				
				//Do they have enough coins to purchase adding to gallery? show on or off
				if (GamePersistence.current.totalCoins >= 5000) {
					buttonSaveToGallery.GetComponent<Button>().interactable = true;
					buttonSaveToGallery.GetComponent<Button>().image.sprite = buttonEnabledSprite;
				} else {
					buttonSaveToGallery.GetComponent<Button>().interactable = false;
					buttonSaveToGallery.GetComponent<Button>().image.sprite = buttonDisabledSprite;
				}
			}
			
			panelPlay.SetActive(true);
		}
		
		tapsAllowed = true;
	}
	
	
	public void ClickBackToGame() {
		if (tapsAllowed) {
			tapsAllowed = false;
			model.CloseLevelDetail();
		}
	}
	
	
	public void ClickUnlockCoins() {
		//Calculate unlock cost
		int unlockCost = 10000 * levelModel.levelIndex; 
		
		//Remove some coins from inventory
		GamePersistence.current.totalCoins -= unlockCost;
		
		//Update the level as unlocked
		GamePersistence.current.levels[levelModel.levelIndex].locked = false;
		// Saved before the panel and level holders refresh from the changed data.
		SaveLoad.Save();
		
		//Update our display to reflect the change in coins
		model.UpdateCoinDisplay(true, false);

		//Adjust this info panel if it is still displayed
		InitLevelDetail(levelModel.levelIndex);
		
		//Update our level holders if the unlocked screen is displayed to show the unlocked cell
		model.UpdateLevelHolders();
		
		model.gameCore.LogResource(GameAnalyticsSDK.GAResourceFlowType.Sink, "continuity", "unlockLevel", unlockCost, "coins");
		
		// The saved flag makes the LevelUnlock progression event log only once per level, even
		// across sessions.
		if (GamePersistence.current.logLevelCompletion[levelModel.levelIndex].levelUnlocked == false) {
			model.gameCore.LogProgression(GameAnalyticsSDK.GAProgressionStatus.Complete, levelModel.levelIndex, "LevelUnlock");
			GamePersistence.current.logLevelCompletion[levelModel.levelIndex].levelUnlocked = true;
			SaveLoad.Save();
		}
	}
	
	public void NeedDiamonds() {
		if (tapsAllowed) {
			tapsAllowed = false;
			model.NeedDiamonds();
		}
	}
	
	
	/// <summary>
	/// Must match diamondCost in InitLevelDetail.
	/// </summary>
	public void ClickUnlockDiamonds() {
		//Calculate unlock cost
		int unlockCost = 1;
		
		//Remove some diamonds from inventory
		GamePersistence.current.totalDiamonds -= unlockCost;
		
		//Update the level as unlocked
		GamePersistence.current.levels[levelModel.levelIndex].locked = false;
		SaveLoad.Save();
		
		//Update our display to reflect the change in diamonds
		model.UpdateDiamondDisplay(true);

		//Adjust this info panel if it is still displayed
		InitLevelDetail(levelModel.levelIndex);
		
		//Update our level holders if the unlocked screen is displayed to show the unlocked cell
		model.UpdateLevelHolders();
		
		model.gameCore.LogResource(GameAnalyticsSDK.GAResourceFlowType.Sink, "continuity", "unlockLevel", unlockCost, "diamonds");
		
		if (GamePersistence.current.logLevelCompletion[levelModel.levelIndex].levelUnlocked == false) {
			model.gameCore.LogProgression(GameAnalyticsSDK.GAProgressionStatus.Complete, levelModel.levelIndex, "LevelUnlock");
			GamePersistence.current.logLevelCompletion[levelModel.levelIndex].levelUnlocked = true;
			SaveLoad.Save();
		}
	}
	
	
	public void ClickPlay(int mastery) {
		if (tapsAllowed) {
			tapsAllowed = false;
			model.ClickPlayLevel(levelModel.levelIndex, mastery);
		}
	}
	
	
	/// <summary>
	/// Relies on the button being enabled only when totalCoins is at least 5000.
	/// </summary>
	public void ClickSaveToGallery() {
		//Set this level to save to the gallery
		GamePersistence.current.totalCoins -= 5000;
		GamePersistence.current.levels[levelModel.levelIndex].savedToGallery = true;
		SaveLoad.Save();
		
		//Update our display to reflect the change in coins
		model.UpdateCoinDisplay(true, false);

		//Adjust this info panel if it is still displayed
		InitLevelDetail(levelModel.levelIndex);
		
		model.gameCore.LogResource(GameAnalyticsSDK.GAResourceFlowType.Sink, "purchase", "saveToGallery", 5000, "coins");
 	}
	
	
	
	/// <summary>
	/// If no rewarded ad is ready, the video option is disabled rather than charging or unlocking.
	/// </summary>
	public void ClickUnlockHalfPrice() {
		if (FGLEnhance.IsRewardedAdReady("HELPER")) {
			FGLEnhance.ShowRewardedAd("HELPER", OnRewardGranted, OnRewardDeclined, OnRewardUnavailable);
		}
		else {
			buttonUnlockVideo.GetComponent<Button>().interactable = false;
			buttonUnlockVideo.GetComponent<Button>().image.sprite = buttonDisabledSprite;
		}
	}
	
	
	/// <summary>
	/// rewardType and rewardValue are not used. Any grant charges half price and unlocks the level.
	/// </summary>
	void OnRewardGranted(FGLEnhance.RewardType rewardType, int rewardValue) {
		//Calculate unlock cost
		int unlockCost = 10000 * levelModel.levelIndex / 2;
		
		//Remove some coins from inventory
		GamePersistence.current.totalCoins -= unlockCost;
		
		//Update the level as unlocked
		GamePersistence.current.levels[levelModel.levelIndex].locked = false;
		SaveLoad.Save();
		
		//Update our display to reflect the change in coins
		model.UpdateCoinDisplay(true, false);

		//Adjust this info panel if it is still displayed
		InitLevelDetail(levelModel.levelIndex);
		
		//Update our level holders if the unlocked screen is displayed to show the unlocked cell
		model.UpdateLevelHolders();
		
		model.gameCore.LogResource(GameAnalyticsSDK.GAResourceFlowType.Sink, "continuity", "unlockLevelHalf", unlockCost, "coins");
		model.gameCore.LogCustomEvent("AdView:Rewarded:Complete");
		
		if (GamePersistence.current.logLevelCompletion[levelModel.levelIndex].levelUnlocked == false) {
			model.gameCore.LogProgression(GameAnalyticsSDK.GAProgressionStatus.Complete, levelModel.levelIndex, "LevelUnlock");
			GamePersistence.current.logLevelCompletion[levelModel.levelIndex].levelUnlocked = true;
			SaveLoad.Save();
		}
		
	}
	
	
	void OnRewardDeclined() {
		buttonUnlockVideo.GetComponent<Button>().interactable = false;
		buttonUnlockVideo.GetComponent<Button>().image.sprite = buttonDisabledSprite;
	}
	
	
	void OnRewardUnavailable() {
		buttonUnlockVideo.GetComponent<Button>().interactable = false;
		buttonUnlockVideo.GetComponent<Button>().image.sprite = buttonDisabledSprite;
		// Logged with Info severity, and the panel stays open.
		model.gameCore.LogError(GameAnalyticsSDK.GAErrorSeverity.Info, "Reward Unavailable - Level Detail");
	}
	

}
