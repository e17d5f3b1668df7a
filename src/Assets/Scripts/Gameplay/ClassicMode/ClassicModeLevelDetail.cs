/*
 * Shows the detail panel for one classic-mode level and handles its download, unlock, play and
 * save-to-gallery buttons. InitLevelDetail picks the level record from GamePersistence.current,
 * works out which bundle set it belongs to and sets the title, then UpdateLevelDetail chooses what
 * to show. If the set's bundle is not loaded, it shows a download or downloading view. If the
 * level is locked, it shows the purchase panel or the no-coins panel. Otherwise it shows the play
 * panel with the gallery option. Each purchase handler takes coins or diamonds, changes the
 * persisted level record, saves, and calls InitLevelDetail again so the panel redraws from the new
 * state. Fading in and out comes from BasicCanvasFader.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ClassicModeLevelDetail : BasicCanvasFader
{
    //model
    public ClassicModeModel model;

    //title
    public GameObject goTitle;
    public GameObject levelImage;

    //buttons
    public GameObject buttonSaveToGallery;
    public GameObject buttonUnlockCoins;
    public GameObject textUnlockCoins;
    public GameObject buttonUnlockVideo;
    public GameObject textUnlockVideo;
    public GameObject buttonUnlockDiamonds;
    public GameObject textUnlockDiamonds;

    //gallery stuff
    public GameObject textGallerySave;
    public GameObject textInGallery;

    //cost
    public GameObject textCostLarge;

    //button states
    public Sprite buttonDisabledSprite;
    public Sprite buttonEnabledSprite;

    //panel references
    public GameObject panelPurchase;
    public GameObject panelPlay;
    public GameObject panelNoCoins;
    public GameObject panelDownload;

    //download panels
    public GameObject subPanelDownload;
    public GameObject subPanelDownloading;
    public Slider sliderProgress;

    //state
    private Level levelModel;
    /// <summary>
    /// Index of this level's bundle set, used against model.gameCore.bundleState; levels are
    /// grouped twenty to a set.
    /// </summary>
    private int levelSet;
    /// <summary>
    /// Guards ClickBackToGame and ClickPlay so repeated taps reach the model only once;
    /// InitLevelDetail sets it back to true.
    /// </summary>
    private bool tapsAllowed;

    public void InitLevelDetail(int levelIndex)
    {
        tapsAllowed = true;

        levelModel = GamePersistence.current.levels[levelIndex];
        // Integer division already floors, so level index 45 gives 45 / 20 = 2, and indices 0 to
        // 19 all map to set 0.
        levelSet = Mathf.FloorToInt(levelIndex / 20);

        // The shown number is one-based, so index 0 is titled "Level 1".
        goTitle.GetComponent<TextMeshProUGUI>().SetText("Level " + (levelIndex + 1).ToString());

        UpdateLevelDetail();
    }

    public void UpdateLevelDetail()
    {
        // Does nothing until InitLevelDetail has set levelModel.
        if (levelModel != null)
        {
            // Hides all four panels first so that only the branch chosen below stays visible.
            panelPlay.SetActive(false);
            panelNoCoins.SetActive(false);
            panelPurchase.SetActive(false);
            panelDownload.SetActive(false);
            
            if (model.gameCore.bundleState[levelSet] == GameSettings.BUNDLE_STATE_LOADED)
            {
                //the level has been downloaded
                if (levelModel.locked)
                {
                    //need to purchase
                    panelPurchase.SetActive(true);

                    // The price grows linearly with the level index: index 0 is free and index 3
                    // costs 3,000 coins.
                    int levelCost = 0;       //the number of coins required to unlock this level
                    if (levelModel.levelIndex > 0)
                    {
                        levelCost = 1000 * (levelModel.levelIndex);
                    }

                    // The video unlock costs half the coin price, so 3,000 becomes 1,500; the
                    // diamond unlock always costs one.
                    int videoCost = levelCost / 2;
                    int diamondCost = 1;

                    //set state for all the buttons
                    buttonUnlockCoins.GetComponent<Button>().interactable = false;
                    buttonUnlockCoins.GetComponent<Button>().image.sprite = buttonDisabledSprite;
                    buttonUnlockVideo.GetComponent<Button>().interactable = false;
                    buttonUnlockVideo.GetComponent<Button>().image.sprite = buttonDisabledSprite;
                    buttonUnlockDiamonds.GetComponent<Button>().interactable = false;
                    buttonUnlockDiamonds.GetComponent<Button>().image.sprite = buttonDisabledSprite;

                    // The purchase panel appears if the player can afford at least the video price
                    // or one diamond. For example, with a price of 3,000 and 2,000 coins, only the
                    // video button is enabled.
                    if (GamePersistence.current.totalCoins >= videoCost || GamePersistence.current.totalDiamonds >= diamondCost)
                    {
                        //have enough coins to play
                        textUnlockCoins.GetComponent<TextMeshProUGUI>().SetText(levelCost.ToString("n0"));
                        textUnlockVideo.GetComponent<TextMeshProUGUI>().SetText(videoCost.ToString("n0"));
                        textUnlockDiamonds.GetComponent<TextMeshProUGUI>().SetText(diamondCost.ToString("n0"));

                        if (GamePersistence.current.totalCoins >= levelCost)
                        {
                            buttonUnlockCoins.GetComponent<Button>().interactable = true;
                            buttonUnlockCoins.GetComponent<Button>().image.sprite = buttonEnabledSprite;
                        }
                        if (GamePersistence.current.totalCoins >= videoCost)
                        {
                            buttonUnlockVideo.GetComponent<Button>().interactable = true;
                            buttonUnlockVideo.GetComponent<Button>().image.sprite = buttonEnabledSprite;
                        }
                        if (GamePersistence.current.totalDiamonds >= diamondCost)
                        {
                            buttonUnlockDiamonds.GetComponent<Button>().interactable = true;
                            buttonUnlockDiamonds.GetComponent<Button>().image.sprite = buttonEnabledSprite;
                        }
                    }
                    else
                    {
                        // When neither check passes, the no-coins panel replaces the purchase
                        // panel and shows the full coin price in large text.
                        panelNoCoins.SetActive(true);
                        panelPurchase.SetActive(false);
                        textCostLarge.GetComponent<TextMeshProUGUI>().SetText(levelCost.ToString("n0"));
                    }
                }
                else
                {
                    //the level is unlocked, so show the image & option to save to gallery
                    panelPlay.SetActive(true);
                    levelImage.GetComponent<RawImage>().texture = model.gameCore.GetSceneTexture(levelModel.levelIndex);
                    levelImage.SetActive(true);

                    if (levelModel.savedToGallery)
                    {
                        textInGallery.SetActive(true);
                        buttonSaveToGallery.SetActive(false);
                    }
                    else
                    {
                        // The gallery price shown here is the 5,000 that ClickSaveToGallery
                        // deducts, so the two values must change together.
                        textGallerySave.GetComponent<TextMeshProUGUI>().SetText(5000.ToString("n0"));
                        buttonSaveToGallery.SetActive(true);
                        textInGallery.SetActive(false);
                        
                        if (GamePersistence.current.totalCoins >= 5000)
                        {
                            buttonSaveToGallery.GetComponent<Button>().interactable = true;
                            buttonSaveToGallery.GetComponent<Button>().image.sprite = buttonEnabledSprite;
                        }
                        else
                        {
                            buttonSaveToGallery.GetComponent<Button>().interactable = false;
                            buttonSaveToGallery.GetComponent<Button>().image.sprite = buttonDisabledSprite;
                        }
                    }

                    panelPlay.SetActive(true);
                }
            }
            else
            {
                //show option to download bundle
                panelDownload.SetActive(true);
                subPanelDownload.SetActive(false);
                subPanelDownloading.SetActive(false);

                // Only the not-loaded state offers the download button; any other state that is
                // not loaded shows the progress view.
                if (model.gameCore.bundleState[levelSet] == GameSettings.BUNDLE_STATE_NOT_LOADED)
                {
                    //show the option the download
                    subPanelDownload.SetActive(true);
                }
                else
                {
                    //show loading indicator
                    subPanelDownloading.SetActive(true);
                }
            }
        }
    }

    public void ClickBackToGame()
    {
        // Taps are cleared before the model call, so a second tap before the panel is rebuilt is
        // ignored.
        if (tapsAllowed)
        {
            tapsAllowed = false;
            model.CloseLevelDetail();
        }
    }

    public void ClickDownload()
    {
        // Resets the slider and switches to the downloading view before the load starts;
        // UpdateLoadProgress then moves the slider.
        sliderProgress.value = 0;
        subPanelDownload.SetActive(false);
        subPanelDownloading.SetActive(true);

        Debug.Log("Mark set loaded: " + (levelSet - 1));
        GamePersistence.current.classicMapsUnlocked[levelSet - 1] = true;
        SaveLoad.Save();

        model.gameCore.BeginBundleLoad(levelSet + 1);
    }

    public void ClickUnlockCoins()
    {
        // Uses the same price formula as UpdateLevelDetail; that method enables this button only
        // when the coins cover this amount.
        int levelCost = 1000 * (levelModel.levelIndex);

        GamePersistence.current.totalCoins -= levelCost;
        GamePersistence.current.levels[levelModel.levelIndex].locked = false;
        SaveLoad.Save();

        model.UpdateCoinDisplay(true, false);
        // Rebuilding from the same index redraws the panel as unlocked and sets tapsAllowed again;
        // the level holders are then refreshed to match.
        InitLevelDetail(levelModel.levelIndex);
        model.gameCore.gameConfig.UpdateClassicLevelHolders();

        model.gameCore.LogResource(GameAnalyticsSDK.GAResourceFlowType.Sink, "continuity", "unlockLevel", levelCost, "coins");

        // The unlock progression event is logged only the first time each level is unlocked, and
        // the flag is persisted by a second save.
        if (GamePersistence.current.logLevelCompletion[levelModel.levelIndex].levelUnlocked == false)
        {
            model.gameCore.LogProgression(GameAnalyticsSDK.GAProgressionStatus.Complete, levelModel.levelIndex, "LevelUnlock", 0);
            GamePersistence.current.logLevelCompletion[levelModel.levelIndex].levelUnlocked = true;
            SaveLoad.Save();
        }
    }

    public void ClickUnlockDiamonds()
    {
        int diamondCost = 1;

        // Takes one diamond, matching diamondCost in UpdateLevelDetail; the refresh and one-time
        // logging steps then match ClickUnlockCoins.
        GamePersistence.current.totalDiamonds -= diamondCost;
        GamePersistence.current.levels[levelModel.levelIndex].locked = false;
        SaveLoad.Save();

        model.UpdateDiamondDisplay(true);
        InitLevelDetail(levelModel.levelIndex);
        model.gameCore.gameConfig.UpdateClassicLevelHolders();

        model.gameCore.LogResource(GameAnalyticsSDK.GAResourceFlowType.Sink, "continuity", "unlockLevel", diamondCost, "diamonds");

        if (GamePersistence.current.logLevelCompletion[levelModel.levelIndex].levelUnlocked == false)
        {
            model.gameCore.LogProgression(GameAnalyticsSDK.GAProgressionStatus.Complete, levelModel.levelIndex, "LevelUnlock", 0);
            GamePersistence.current.logLevelCompletion[levelModel.levelIndex].levelUnlocked = true;
            SaveLoad.Save();
        }
    }

    public void ClickPlay()
    {
        if (tapsAllowed)
        {
            tapsAllowed = false;
            model.ClickPlayLevel(levelModel.levelIndex);
        }
    }

    public void ClickSaveToGallery()
    {
        GamePersistence.current.totalCoins -= 5000;
        GamePersistence.current.levels[levelModel.levelIndex].savedToGallery = true;
        SaveLoad.Save();

        model.UpdateCoinDisplay(true, false);

        // Redraws the panel, which now shows the in-gallery text in place of the save button.
        InitLevelDetail(levelModel.levelIndex);

        model.gameCore.LogResource(GameAnalyticsSDK.GAResourceFlowType.Sink, "purchase", "saveToGallery", 5000, "coins");
    }

    public void ClickUnlockHalfPrice()
    {
        // If no rewarded ad is ready, the video button is disabled instead, so it cannot be tapped
        // again on this panel.
        if (FGLEnhance.IsRewardedAdReady("HELPER"))
        {
            FGLEnhance.ShowRewardedAd("HELPER", this.OnRewardGranted, this.OnRewardDeclined, this.OnRewardUnavailable); 
        }
        else
        {
            buttonUnlockVideo.GetComponent<Button>().interactable = false;
            buttonUnlockVideo.GetComponent<Button>().image.sprite = buttonDisabledSprite;
        }
    }

    public void UpdateLoadProgress(float value)
    {
        // Called from outside while the bundle loads; the value is written to the slider as given.
        sliderProgress.value = value;
    }

    private void OnRewardGranted(FGLEnhance.RewardType rewardType, int rewardValue)
    {
        // Integer arithmetic gives the same half price that UpdateLevelDetail shows, for example
        // 1000 * 3 / 2 = 1,500 coins for index 3.
        int levelCost = 1000 * (levelModel.levelIndex) / 2;

        GamePersistence.current.totalCoins -= levelCost;
        GamePersistence.current.levels[levelModel.levelIndex].locked = false;
        SaveLoad.Save();

        model.UpdateCoinDisplay(true, false);
        InitLevelDetail(levelModel.levelIndex);
        model.gameCore.gameConfig.UpdateClassicLevelHolders();

        model.gameCore.LogResource(GameAnalyticsSDK.GAResourceFlowType.Sink, "continuity", "unlockLevelHalf", levelCost, "coins");
        // Apart from the ad-complete event, this follows the same unlock, refresh and one-time
        // logging steps as ClickUnlockCoins.
        model.gameCore.LogCustomEvent("AdView:Rewarded:Complete", 0);

        if (GamePersistence.current.logLevelCompletion[levelModel.levelIndex].levelUnlocked == false)
        {
            model.gameCore.LogProgression(GameAnalyticsSDK.GAProgressionStatus.Complete, levelModel.levelIndex, "LevelUnlock", 0);
            GamePersistence.current.logLevelCompletion[levelModel.levelIndex].levelUnlocked = true;
            SaveLoad.Save();
        }
    }

    private void OnRewardDeclined()
    {
        // A declined ad disables the video button without unlocking or charging anything.
        this.buttonUnlockVideo.GetComponent<Button>().interactable = false;
        this.buttonUnlockVideo.GetComponent<Button>().image.sprite = this.buttonDisabledSprite;
    }

    private void OnRewardUnavailable()
    {
        this.buttonUnlockVideo.GetComponent<Button>().interactable = false;
        this.buttonUnlockVideo.GetComponent<Button>().image.sprite = this.buttonDisabledSprite;
        model.gameCore.LogError(GameAnalyticsSDK.GAErrorSeverity.Info, "Reward Unavailable - Level Detail");
    }
}
