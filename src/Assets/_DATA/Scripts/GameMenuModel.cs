/*
 * Drives the level-select map screen. It reads saved progress from GamePersistence.current,
 * colours the maps and level holders by bundle load state, and moves the coin, diamond and star
 * labels toward their saved totals one tick at a time from Update. Click handlers open modal
 * panels, write a matching GameSettings state code into gameCore.gameState and usually clear
 * gameActive. The Close handlers each set gameActive true and restore GAME_STATE_LEVEL_SELECT,
 * though CloseLevelDetail may then move on to the daily chest. Map-lock and super-chest unlocks
 * are written to persistence and saved at once through SaveLoad.Save. Initialize does one-time
 * setup, and UpdateMaps calls it first, so the first map refresh also initializes.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class GameMenuModel : MonoBehaviour {
	
	/// <summary>
	/// Central object for game state, sound, shop and gallery opening, and the config arrays
	/// levelHolders, levelMaps, mapLocks and superChests; nearly every handler goes through it.
	/// </summary>
	public GameCore gameCore;

	/// <summary>
	/// Modal gate: the pause, back, level, gallery, map-lock and super-chest click handlers do
	/// nothing while this is false. It is cleared when one of those panels opens and set again when
	/// the panel closes.
	/// </summary>
	public bool gameActive = true;

	public GameMenuPausePanel goPausePanel;
	public GameObject textCoins, textDiamonds, textStars;
	public GameLevelDetail goDetailPanel;
	public GameDailyChest goDailyChest;
	public GameGeneralMessagePanel goMessagePanel;
	public MapNotLoadedPanel goLoadingPanel;
	public ReviewRequestPanel goReviewRequestPanel;
	public MapLockedPanel goMapLockedPanel;
	public SuperChestPanel goSuperChestPanel;

	public GameObject buttonGallery;
	public GameObject buttonShop;
	public GameObject buttonFacebook;

	public GameObject goStar;
	public GameObject goCoin;
	public GameObject goDiamond;

    public GameObject textCurrentMap;

    public GameObject goDebugPanel;
    public GameObject textFPS, textGameState;

    public ParticleSystem particlesCoins, particlesDiamonds, particlesStars;

    /// <summary>
    /// Seconds since the last counter step; UpdateTimers sets it back to zero each time it reaches
    /// Constants.COIN_UPDATE_FREQUENCY.
    /// </summary>
    private float timeSinceCurrencyUpdate = 0;

    /// <summary>
    /// Each shown count chases its target. The Update*Display methods set the target from saved
    /// data, and the timer tick moves the current value toward it: coins by coinJumpAmount,
    /// diamonds and stars by one. Current values start at zero, so the first display after launch
    /// counts up from zero.
    /// </summary>
    private int targetCoins, currentCoins, coinJumpAmount;
    private int targetDiamonds, currentDiamonds;
    private int targetStars, currentStars;

    /// <summary>
    /// Smoothed frame time for the debug FPS readout; lastUpdate holds the Time.time of the last
    /// label refresh.
    /// </summary>
    private float deltaTime = 0.0f;
    float lastUpdate;

    /// <summary>
    /// previousHighestAvailable starts at -1, so the first UpdateLevelHolders call always pushes
    /// the highlight flag to every holder.
    /// </summary>
    private int highestAvailable = 0, previousHighestAvailable = -1;

    /// <summary>
    /// Local positions captured just before a shake, so the delayed Reset* calls can put the icons
    /// back.
    /// </summary>
    private Vector3 originalCoinPosition, originalDiamondPosition, originalStarPosition;

    private bool isInitialized = false; 

	/// <summary>
	/// Runs only once; isInitialized makes later calls return at once. It sets the three counter
	/// targets without sound or shake, shows buttonGallery, buttonShop and buttonFacebook only if
	/// their revealed flags are saved, copies saved volumes into the pause sliders, and calls
	/// PreInit on each level holder.
	/// </summary>
	public void Initialize () 
    { 
        if(!isInitialized)
        {
            isInitialized = true;

            UpdateCoinDisplay(false, false);
            UpdateDiamondDisplay(false);
            UpdateStarDisplay(false);

            if(GamePersistence.current.buttonGalleryRevealed)
            {
                buttonGallery.SetActive(true);
            }
            if(GamePersistence.current.buttonShopRevealed)
            {
                buttonShop.SetActive(true);
            }
            if(GamePersistence.current.buttonFacebookRevealed)
            {
                buttonFacebook.SetActive(true);
            }

            goPausePanel.SetSliderBG(GamePersistence.current.volumeBG);
            goPausePanel.SetSliderFX(GamePersistence.current.volumeFX);
            
            foreach(GameObject levelHolder in gameCore.gameConfig.levelHolders)
            {
                levelHolder.GetComponent<GameMenuLevelHolder>().PreInit();
            }
        }
	}

    /// <summary>
    /// Unlike the other panel openers, this leaves gameActive unchanged. It initializes the chest
    /// before fading it in, then records the daily-chest state.
    /// </summary>
    public void ShowDailyChest()
    {
        goDailyChest.InitDailyChest();
        goDailyChest.FadePanel(true);
        gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT_DAILY_CHEST;
    }

    /// <summary>
    /// Called from GameMenuPausePanel.SlideMusic; the value goes to gameCore unchanged.
    /// </summary>
    public void SetBGVolume(float v)
    {
        gameCore.SetBGVolume(v);
    }

    public void SetFXVolume(float v)
    {
        gameCore.SetFXVolume(v);
    }

    /// <summary>
    /// The counter timer advances every frame; the FPS and state readouts are computed only while
    /// the debug panel is active.
    /// </summary>
    void Update () {
        UpdateTimers();

        if(goDebugPanel.activeSelf)
        {
            // Exponential moving average with weight 0.1. With steady 0.02 s frames the average
            // settles at 0.02, and the FPS value is 1 / 0.02 = 50. The label is rewritten only
            // once a second, rounded up.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            float myFPS = 1.0f / deltaTime;

            if (Time.time - lastUpdate >= 1f)
            {
                textFPS.GetComponent<TextMeshProUGUI>().SetText(Mathf.Ceil(myFPS).ToString());
                lastUpdate = Time.time;
            }

            // Shows the raw integer code, for example 2 for GAME_STATE_LEVEL_SELECT.
            textGameState.GetComponent<TextMeshProUGUI>().SetText(gameCore.gameState.ToString());
        }
    }

    /// <summary>
    /// Map i gets the plain sprite shader when bundleState[i] is BUNDLE_STATE_LOADED. Any other
    /// state, including BUNDLE_STATE_LOADING, gets the greyscale shader. levelMaps needs at least
    /// as many entries as bundleState. The level holders are refreshed afterwards.
    /// </summary>
    public void UpdateMaps()
    {
        Initialize();

        for(int i = 0; i < gameCore.bundleState.Length; i++)
        {
            if(gameCore.bundleState[i] == GameSettings.BUNDLE_STATE_LOADED)
            {
                // Reading Renderer.material gives this renderer its own material instance, so the
                // shader change affects only this map.
                gameCore.gameConfig.levelMaps[i].GetComponent<Renderer>().material.shader = Shader.Find("Sprites/Default");
            }
            else
            {
                gameCore.gameConfig.levelMaps[i].GetComponent<Renderer>().material.shader = Shader.Find("Unlit/GreyScale");
            }
        }

        UpdateLevelHolders();
    }

    /// <summary>
    /// Each holder i belongs to bundle i / 20. Holders in loaded bundles get their saved Level; the
    /// others are marked not loaded. The same pass finds the level to highlight, and map locks and
    /// super chests are re-initialized at the end of every call.
    /// </summary>
    public void UpdateLevelHolders()
    {
        highestAvailable = 0;

        GameObject holder;

        for (int i = 0; i < gameCore.gameConfig.levelHolders.Length; i++)
        {
            holder = gameCore.gameConfig.levelHolders[i];
            // i / 20 is integer division: levels 0 to 19 use bundle 0 and level 45 uses bundle 2.
            // bundleState therefore needs an entry for every group of 20 holders.
            int mapIndex = Mathf.FloorToInt(i / 20);
                        
            if(gameCore.bundleState[mapIndex] == GameSettings.BUNDLE_STATE_LOADED)
            {
                holder.GetComponent<GameMenuLevelHolder>().Init(GamePersistence.current.levels[i], this);

                // Tracks the furthest unlocked level in loaded bundles, moving one past it when
                // that level's first mastery is completed. Example: levels 0 and 1 are unlocked, 0
                // is completed and 1 is not. i=0 gives 1, and i=1 keeps 1, so level 1 is
                // highlighted. If level 1 were also completed the result would be 2, even if level
                // 2 is locked.
                if(!GamePersistence.current.levels[i].locked && i >= highestAvailable)
                {
                    highestAvailable = i;
                    if(GamePersistence.current.levels[i].masteries[0].completed)
                    {
                        highestAvailable++;
                    }
                }
            }
            else
            {
                holder.GetComponent<GameMenuLevelHolder>().InitNotLoaded(GamePersistence.current.levels[i], this);
            }
            
        }

        Debug.Log("Highest: " + highestAvailable + " prev: " + previousHighestAvailable);

        // The highlight is redrawn only when the index changes. Every holder gets true or false,
        // so the old highlight is cleared.
        if (highestAvailable != previousHighestAvailable)
        {
            for (int i = 0; i < gameCore.gameConfig.levelHolders.Length; i++)
            {
                if (i == highestAvailable)
                {
                    gameCore.gameConfig.levelHolders[i].GetComponent<GameMenuLevelHolder>().SetHighestAvailable(true);
                }
                else
                {
                    gameCore.gameConfig.levelHolders[i].GetComponent<GameMenuLevelHolder>().SetHighestAvailable(false);
                }
            }

            previousHighestAvailable = highestAvailable;
        }

        UpdateMapLocks();
        UpdateSuperChests();
    }

    /// <summary>
    /// Passes 1-based indices in array order, so mapLocks[0] gets 1. ClickUnlockMapLock subtracts 1
    /// to get back to the array and mapsUnlocked slot, so both must keep this order.
    /// </summary>
    public void UpdateMapLocks()
    {
        int mapIdx = 1;

        foreach(GameObject l in gameCore.gameConfig.mapLocks)
        {
            l.GetComponent<MapLock>().Init(mapIdx);
            mapIdx++;
        }
    }

    /// <summary>
    /// Same 1-based numbering as UpdateMapLocks; ClickUnlockSuperChest subtracts 1 to reach
    /// superChests and superChestsUnlocked.
    /// </summary>
    public void UpdateSuperChests()
    {
        int mapIdx = 1;

        foreach (GameObject l in gameCore.gameConfig.superChests)
        {
            l.GetComponent<SuperChest>().Init(mapIdx);
            mapIdx++;
        }
    }

    /// <summary>
    /// Sets the target from saved totalCoins and a step of one tenth of the remaining distance, at
    /// least 1, so the label arrives in about ten ticks. Example: shown 0 and saved 10000 give
    /// steps of 1000. Shown 0 and saved 5 give 5 / 10 = 0, raised to 1, so five ticks. Shake and
    /// particles run only on a change with playSound true, but the sound plays whenever playSound
    /// is true.
    /// </summary>
    public void UpdateCoinDisplay(bool playSound, bool coinsIncreased)
    {
        targetCoins = GamePersistence.current.totalCoins;
        coinJumpAmount = Mathf.Max(1, Mathf.Abs(Mathf.FloorToInt((targetCoins - currentCoins) / 10)));

        if (targetCoins != currentCoins)
        {
            if(playSound)
            {
                originalCoinPosition = goCoin.transform.localPosition;
                ShakeGameObject(goCoin, 2f, 1f, true);
                particlesCoins.Play();
                // Invoke finds ResetCoin by its name string, so renaming the method breaks this
                // without a compile error. The 4 s delay outlasts the roughly 2 s shake started
                // above.
                Invoke("ResetCoin", 4f);
            }
        }

        if(playSound)
        {
            if(coinsIncreased)
            {
                gameCore.PlaySound(GameCore.SOUND_TREASURE);
            }
            else
            {
                gameCore.PlaySound(GameCore.SOUND_SPEND);
            }
        }
    }

    /// <summary>
    /// Same pattern as coins, except the label steps one diamond per tick and the diamond sound
    /// plays whenever playSound is true, even with no change.
    /// </summary>
    public void UpdateDiamondDisplay(bool playSound = false)
    {
        targetDiamonds = GamePersistence.current.totalDiamonds;

        if(targetDiamonds != currentDiamonds)
        {
            if(playSound)
            {
                originalDiamondPosition = goDiamond.transform.localPosition;
                ShakeGameObject(goDiamond, 2f, 1f, true);
                particlesDiamonds.Play();
                Invoke("ResetDiamond", 4f);
            }
        }        

        if (playSound)
        {
            gameCore.PlaySound(GameCore.SOUND_DIAMOND);
        }
    }

    /// <summary>
    /// The target is not the saved totalStars but a fresh count of completed masteries in the
    /// current map only. A level belongs to map levelIndex / 20 + 1, matching the 1-based
    /// gameCore.currentMap. Example: level 25 is in map 2, so with currentMap 2 each of its
    /// completed masteries adds a star.
    /// </summary>
    public void UpdateStarDisplay(bool playSound = false)
    {
        targetStars = 0;

        int mapIndex;

        foreach(Level l in GamePersistence.current.levels)
        {
            mapIndex = Mathf.FloorToInt(l.levelIndex / 20);

            if(mapIndex + 1 == gameCore.currentMap)
            {
                foreach(Mastery m in l.masteries)
                {
                    if(m.completed)
                    {
                        targetStars++;
                    }
                }
            }
        }

        if (targetStars != currentStars)
        {
            if (playSound)
            {
                originalStarPosition = goStar.transform.localPosition;
                ShakeGameObject(goStar, 2f, 1f, true);
                particlesStars.Play();
                Invoke("ResetStar", 4f);
            }
        }

        if (playSound)
        {
            gameCore.PlaySound(GameCore.SOUND_WOOSH);
        }
    }    

    public void ClickBackToMenu()
    {
        if(gameActive)
        {
            gameCore.PlaySound(GameCore.SOUND_TAP1);
            gameCore.BackToTitleScreen(false);

            gameCore.gameState = GameSettings.GAME_STATE_MAIN_MENU;
        }
    }

    /// <summary>
    /// Plays no tap sound, unlike most handlers. The panel is closed through ClosePauseMenu, which
    /// the panel's Continue button calls.
    /// </summary>
    public void ClickPause()
    {
        if(gameActive)
        {
            gameActive = false;
            goPausePanel.FadePanel(true);
            gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT_PAUSED;
        }
    }

    public void ClosePauseMenu()
    {
        gameCore.PlaySound(GameCore.SOUND_TAP1);
        goPausePanel.FadePanel(false);
        gameActive = true;
        gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT;
    }

    /// <summary>
    /// The log runs before the gameActive check, so it fires even when the click is ignored.
    /// </summary>
    public void ClickLevel(GameMenuLevelHolder level)
    {
        Debug.Log("Level clicked! " + level.levelModel.levelIndex);

        if(gameActive)
        {
            gameCore.PlaySound(GameCore.SOUND_TAP1);

            gameActive = false;
            goDetailPanel.InitLevelDetail(level.levelModel.levelIndex);
            goDetailPanel.FadePanel(true);
            gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT_LEVEL_DETAIL;
        }
    }

    /// <summary>
    /// Does not close the detail panel or write a state itself. It sets gameActive true, then hands
    /// levelIndex and mastery to gameCore.PlayLevel.
    /// </summary>
    public void ClickPlayLevel(int levelIndex, int mastery)
    {
        gameCore.PlaySound(GameCore.SOUND_TAP1);

        gameActive = true;
        gameCore.PlayLevel(levelIndex, mastery, false);
    }

    public void CloseLevelDetail()
    {
        gameCore.PlaySound(GameCore.SOUND_TAP1);

        goDetailPanel.FadePanel(false);
        gameActive = true;
        gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT;

        // When lastDailyReward is exactly 0, the daily chest opens and replaces the state just
        // written with the daily-chest code.
        if(GamePersistence.current.lastDailyReward == 0)
        {
            ShowDailyChest();
        }
    }

    public void CloseMessagePanel()
    {
        gameCore.PlaySound(GameCore.SOUND_TAP1);

        goMessagePanel.FadePanel(false);
        gameActive = true;
        gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT;
    }

    public void CloseDailyChest()
    {
        gameCore.PlaySound(GameCore.SOUND_TAP1);

        goDailyChest.FadePanel(false);
        gameActive = true;
        gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT;
    }

    public void DailyChestReceived()
    {
        gameCore.DailyChestReceived();
    }

    /// <summary>
    /// Swaps the detail panel for the shop. ShopClosed later restores gameActive and the map state
    /// but does not reopen the detail panel.
    /// </summary>
    public void NeedDiamonds()
    {
        gameCore.PlaySound(GameCore.SOUND_TAP1);

        gameActive = false;
        gameCore.OpenShop();
        goDetailPanel.FadePanel(false);
        gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT_SHOP;
    }

    public void ClickOpenShop()
    {
        gameCore.PlaySound(GameCore.SOUND_TAP1);

        gameActive = false;
        gameCore.OpenShop();
        gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT_SHOP;
    }

    public void ShopClosed()
    {
        gameCore.PlaySound(GameCore.SOUND_TAP1);

        gameActive = true;
        gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT;
    }

    /// <summary>
    /// Fades out whichever of the eight map panels are active before leaving for the gallery. It
    /// does not change gameActive or gameState itself.
    /// </summary>
    public void ClickGallery()
    {
        if(gameActive)
        {
            gameCore.PlaySound(GameCore.SOUND_TAP1);
            gameCore.OpenGallery();

            if(goDetailPanel.gameObject.activeSelf)
            {
                goDetailPanel.FadePanel(false);
            }
            if(goLoadingPanel.gameObject.activeSelf)
            {
                goLoadingPanel.FadePanel(false);
            }
            if(goMessagePanel.gameObject.activeSelf)
            {
                goMessagePanel.FadePanel(false);
            }
            if(goPausePanel.gameObject.activeSelf)
            {
                goPausePanel.FadePanel(false);
            }
            if(goDailyChest.gameObject.activeSelf)
            {
                goDailyChest.FadePanel(false);
            }
            if (goReviewRequestPanel.gameObject.activeSelf)
            {
                goReviewRequestPanel.FadePanel(false);
            }
            if (goMapLockedPanel.gameObject.activeSelf)
            {
                goMapLockedPanel.FadePanel(false);
            }
            if (goSuperChestPanel.gameObject.activeSelf)
            {
                goSuperChestPanel.FadePanel(false);
            }
        }        
    }

    /// <summary>
    /// Sets secondReviewAsked and saves on every platform, but opens the store listing, built from
    /// GAME_PACKAGE_NAME, only on Android. No tap sound here.
    /// </summary>
    public void ClickReview()
    {
        goReviewRequestPanel.FadePanel(false);

        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + gameCore.gameConfig.GAME_PACKAGE_NAME);
        }

        gameActive = true;
        gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT;

        GamePersistence.current.secondReviewAsked = true;
        SaveLoad.Save();
    }

    public void ClickCloseReviewRequestPanel()
    {
        gameCore.PlaySound(GameCore.SOUND_TAP1);

        goReviewRequestPanel.FadePanel(false);
        gameActive = true;
        gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT;
    }

    /// <summary>
    /// Opens a fixed web page, with no gameActive check.
    /// </summary>
    public void ClickLike()
    {
        gameCore.PlaySound(GameCore.SOUND_TAP1);

        Application.OpenURL("https://www.facebook.com/ExampleGamePage/");
    }

    /// <summary>
    /// Compares map lockIndex's star count with GAME_STARS_PER_MAP_LOCK (40). At 40 or more it
    /// unlocks at once without a dialog. At 39 or fewer it opens the locked panel and blocks other
    /// clicks until ClickCloseMapLockDialog.
    /// </summary>
    public void MapLockClicked(int lockIndex)
    {
        if(gameActive)
        {
            gameCore.PlaySound(GameCore.SOUND_TAP1);

            int currentStarCount = gameCore.GetStarCountInMap(lockIndex);

            if(currentStarCount >= GameSettings.GAME_STARS_PER_MAP_LOCK)
            {
                ClickUnlockMapLock(lockIndex);
            }
            else
            {
                gameActive = false;
                goMapLockedPanel.Init(lockIndex);
                goMapLockedPanel.FadePanel(true);
                gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT_MAP_UNLOCK;
            }    
        }       
    }

    /// <summary>
    /// lockIndex is 1-based, so lock 1 writes mapsUnlocked[0] and animates mapLocks[0]. The save
    /// happens before the animation starts, and an open loading panel is refreshed so it reflects
    /// the new unlock.
    /// </summary>
    public void ClickUnlockMapLock(int lockIndex)
    {
        gameActive = true;
        gameCore.PlaySound(GameCore.SOUND_TAP1);

        Debug.Log("Set map unlocked: " + (lockIndex - 1));
        GamePersistence.current.mapsUnlocked[lockIndex - 1] = true;
        SaveLoad.Save();

        gameCore.gameConfig.mapLocks[lockIndex - 1].GetComponent<MapLock>().AnimateOpen();

        if(goLoadingPanel.gameObject.activeSelf)
        {
            goLoadingPanel.UpdatePanel();
        }
    }

    public void ClickCloseMapLockDialog()
    {
        gameCore.PlaySound(GameCore.SOUND_TAP1);

        gameActive = true;
        goMapLockedPanel.FadePanel(false);
        gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT;
    }

    /// <summary>
    /// Same flow as MapLockClicked with GAME_STARS_PER_SUPER_CHEST (60): 60 or more stars opens the
    /// chest directly, and fewer shows the super-chest panel.
    /// </summary>
    public void SuperChestClicked(int chestIndex)
    {
        if(gameActive)
        {
            gameCore.PlaySound(GameCore.SOUND_TAP1);

            int currentStarCount = gameCore.GetStarCountInMap(chestIndex);

            if (currentStarCount >= GameSettings.GAME_STARS_PER_SUPER_CHEST)
            {
                ClickUnlockSuperChest(chestIndex);
            }
            else
            {
                gameActive = false;
                goSuperChestPanel.Init(chestIndex);
                goSuperChestPanel.FadePanel(true);
                gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT_SUPER_CHEST;
            }
        }        
    }

    /// <summary>
    /// chestIndex is 1-based, so chest 1 writes superChestsUnlocked[0] and animates superChests[0].
    /// The save happens before the animation.
    /// </summary>
    public void ClickUnlockSuperChest(int chestIndex)
    {
        gameCore.PlaySound(GameCore.SOUND_TAP1);

        gameActive = true;

        GamePersistence.current.superChestsUnlocked[chestIndex - 1] = true;
        SaveLoad.Save();

        gameCore.gameConfig.superChests[chestIndex - 1].GetComponent<SuperChest>().AnimateOpen();
    }

    public void ClickCloseSuperChestDialog()
    {
        gameCore.PlaySound(GameCore.SOUND_TAP1);

        gameActive = true;
        goSuperChestPanel.FadePanel(false);
        gameCore.gameState = GameSettings.GAME_STATE_LEVEL_SELECT;
    }
        
    /// <summary>
    /// Jitters the object around its starting world pose, then eases the jitter to zero. It shakes
    /// at full strength (0.1 units, Constants.SHAKE_SHAKE_AMOUNT_ROTATION degrees) until counter
    /// reaches decreasePoint. It then resets counter and lerps both amounts to 0 over another
    /// decreasePoint seconds. With (2, 1), as used here, that is about 1 s full plus 1 s fading.
    /// </summary>
    IEnumerator ShakeGameObjectCOR(GameObject objectToShake, float totalShakeDuration, float decreasePoint, bool objectIs2D = false)
    {
        // A call whose decreasePoint is not below totalShakeDuration logs an error and moves
        // nothing.
        if (decreasePoint >= totalShakeDuration)
        {
            Debug.LogError("decreasePoint must be less than totalShakeDuration...Exiting");

            yield break;
        }

        Transform objTransform = objectToShake.transform;

        // Captures world position and rotation, which are restored at the end. The Reset* methods
        // separately restore a localPosition captured by the caller.
        Vector3 defaultPos = objTransform.position;

        Quaternion defaultRot = objTransform.rotation;

        float counter = 0f;

        while (counter < totalShakeDuration)        
        {
            counter += Time.deltaTime;

            float decreaseSpeed = 0.1f;
            float decreaseAngle = Constants.SHAKE_SHAKE_AMOUNT_ROTATION;

            if (objectIs2D)
            {
                Vector3 pos = defaultPos + Random.insideUnitSphere * decreaseSpeed;

                // Keeps z fixed, so a 2D icon moves only in its plane and rotates about z.
                pos.z = defaultPos.z;
                objTransform.position = pos;
                objTransform.rotation = defaultRot * Quaternion.AngleAxis(Random.Range(-Constants.SHAKE_SHAKE_AMOUNT_ROTATION, Constants.SHAKE_SHAKE_AMOUNT_ROTATION), new Vector3(0, 0, 1));
            }
            else
            {
                objTransform.position = defaultPos + Random.insideUnitSphere * decreaseSpeed;
                objTransform.rotation = defaultRot * Quaternion.AngleAxis(Random.Range(-Constants.SHAKE_SHAKE_AMOUNT_ROTATION, Constants.SHAKE_SHAKE_AMOUNT_ROTATION), new Vector3(1, 1, 1));
            }            

            yield return null;

            if (counter >= decreasePoint)
            {
                counter = 0f;

                while (counter <= decreasePoint)
                {
                    counter += Time.deltaTime;

                    // counter / decreasePoint runs from near 0 to 1, so the jitter shrinks
                    // linearly. Mathf.Lerp clamps t, so a last frame that overshoots 1 still gives
                    // 0.
                    decreaseSpeed = Mathf.Lerp(0.1f, 0f, (counter / decreasePoint));                    
                    decreaseAngle = Mathf.Lerp(Constants.SHAKE_SHAKE_AMOUNT_ROTATION, 0f, (counter / decreasePoint));

                    if (objectIs2D)
                    {
                        Vector3 pos = defaultPos + Random.insideUnitSphere * decreaseSpeed;
                        pos.z = defaultPos.z;
                        objTransform.position = pos;
                        objTransform.rotation = defaultRot * Quaternion.AngleAxis(Random.Range(-decreaseAngle, decreaseAngle), new Vector3(0, 0, 1));
                    }
                    else
                    {
                        objTransform.position = defaultPos + Random.insideUnitSphere * decreaseSpeed;
                        objTransform.rotation = defaultRot * Quaternion.AngleAxis(Random.Range(-decreaseAngle, decreaseAngle), new Vector3(1, 1, 1));
                    }

                    yield return null;
                }

                // Leaves the outer loop right after the fade, so the shake ends about 2 ×
                // decreasePoint after it starts.
                break;
            }                        
        }

        objTransform.position = defaultPos;            
        objTransform.rotation = defaultRot;
    }

    /// <summary>
    /// The coroutine runs on this MonoBehaviour, so it stops if this GameObject is deactivated or
    /// destroyed.
    /// </summary>
    void ShakeGameObject(GameObject objectToShake, float shakeDuration, float decreasePoint, bool objectIs2D = false)
    {
        StartCoroutine(ShakeGameObjectCOR(objectToShake, shakeDuration, decreasePoint, objectIs2D));
    }

    /// <summary>
    /// Debug actions keyed by an int: 0 adds 10000 coins, 1 adds a diamond, and 2 and 7 complete
    /// masteries on one level. 3 resets saved data, 4 hides the debug panel, 5 adds a saved star, 6
    /// purges the bundle cache, and 8 shows the three hidden buttons. Other values do nothing.
    /// </summary>
    public void DebugThing(int thing)
    {
        int lvlIndex;

        switch (thing)
        {
            case 0:
                GamePersistence.current.totalCoins += 10000;
                SaveLoad.Save();
                UpdateCoinDisplay(true, true);
                break;
            case 1:
                GamePersistence.current.totalDiamonds += 1;
                SaveLoad.Save();
                UpdateDiamondDisplay(true);
                break;
            case 2:
                // Takes the levelIndex of the first holder, in array order, whose first mastery is
                // not completed; if every one is completed, lvlIndex stays 0. That level then gets
                // masteries 0 and 1 completed and is unlocked, and 5000 coins and 2 totalStars are
                // added.
                lvlIndex = 0;

                foreach(GameObject holder in gameCore.gameConfig.levelHolders)
                {
                    if(lvlIndex == 0 && !holder.GetComponent<GameMenuLevelHolder>().levelModel.masteries[0].completed)
                    {
                        lvlIndex = holder.GetComponent<GameMenuLevelHolder>().levelModel.levelIndex;
                        break;
                    }
                }

                GamePersistence.current.totalCoins += 5000;
                GamePersistence.current.totalStars += 2;
                GamePersistence.current.levels[lvlIndex].masteries[0].completed = true;
                GamePersistence.current.levels[lvlIndex].masteries[1].completed = true;
                GamePersistence.current.levels[lvlIndex].locked = false;

                UpdateCoinDisplay(true, true);
                UpdateDiamondDisplay(true);
                UpdateStarDisplay(true);
                SaveLoad.Save();
                UpdateLevelHolders();
                UpdateSuperChests();
                break;
            // The displays and holders are refreshed from GamePersistence.current after the reset.
            // The holder refresh also redraws map locks and super chests.
            case 3: SaveLoad.Reset(gameCore);
                UpdateCoinDisplay(true, true);
                UpdateDiamondDisplay(true);
                UpdateStarDisplay(true);
                UpdateLevelHolders();
                break;
            case 4:
                goDebugPanel.SetActive(false);
                break;
            case 5:
                GamePersistence.current.totalStars += 1;
                SaveLoad.Save();
                UpdateStarDisplay(true);
                break;
            case 6:
                gameCore.PurgeBundleCache();
                break;
            case 7:
                // Uses the same level choice as case 2, but completes masteries 0 to 4, so that
                // level needs at least five Mastery entries. It adds 10000 coins and 3 totalStars.
                lvlIndex = 0;

                foreach (GameObject holder in gameCore.gameConfig.levelHolders)
                {
                    if (lvlIndex == 0 && !holder.GetComponent<GameMenuLevelHolder>().levelModel.masteries[0].completed)
                    {
                        lvlIndex = holder.GetComponent<GameMenuLevelHolder>().levelModel.levelIndex;
                        break;
                    }
                }

                GamePersistence.current.totalCoins += 10000;
                GamePersistence.current.totalStars += 3;
                GamePersistence.current.levels[lvlIndex].masteries[0].completed = true;
                GamePersistence.current.levels[lvlIndex].masteries[1].completed = true;
                GamePersistence.current.levels[lvlIndex].masteries[2].completed = true;
                GamePersistence.current.levels[lvlIndex].masteries[3].completed = true;
                GamePersistence.current.levels[lvlIndex].masteries[4].completed = true;
                GamePersistence.current.levels[lvlIndex].locked = false;

                UpdateCoinDisplay(true, true);
                UpdateDiamondDisplay(true);
                UpdateStarDisplay(true);
                SaveLoad.Save();
                UpdateLevelHolders();
                UpdateSuperChests();
                break;
            case 8:
                buttonGallery.SetActive(true);
                buttonShop.SetActive(true);
                buttonFacebook.SetActive(true);
                break;
        }       
    }

    /// <summary>
    /// Called by name 4 s after a coin shake. Rotation goes to identity rather than the pre-shake
    /// value, and localPosition goes to the value captured in UpdateCoinDisplay.
    /// </summary>
    void ResetCoin()
    {
        goCoin.transform.rotation = Quaternion.identity;
        goCoin.transform.localPosition = originalCoinPosition;
    }

    void ResetDiamond()
    {
        goDiamond.transform.rotation = Quaternion.identity;
        goDiamond.transform.localPosition = originalDiamondPosition;
    }

    void ResetStar()
    {
        goStar.transform.rotation = Quaternion.identity;
        goStar.transform.localPosition = originalStarPosition;
    }

    /// <summary>
    /// All three counters step together. Resetting the timer to 0 drops any leftover time, so on
    /// slow frames ticks come slightly late instead of catching up.
    /// </summary>
    void UpdateTimers()
    {
        timeSinceCurrencyUpdate += Time.deltaTime;
        if (timeSinceCurrencyUpdate >= Constants.COIN_UPDATE_FREQUENCY) //time between updates 
        {
            UpdateCoinsTimer();
            UpdateDiamondTimer();
            UpdateStarsTimer();
            timeSinceCurrencyUpdate = 0;
        }
    }

    /// <summary>
    /// Moves currentCoins one coinJumpAmount toward targetCoins and clamps at the target so it
    /// never overshoots. Example: current 9500, target 10000 and step 1000 give 10500, which is
    /// clamped to 10000. The label is rewritten only when a step happened.
    /// </summary>
    void UpdateCoinsTimer()
    {
        //Currency
        bool update = false;

        if (targetCoins > currentCoins)
        {
            update = true;
            currentCoins += coinJumpAmount;

            if (currentCoins > targetCoins)
            {
                currentCoins = targetCoins; //at or below target, stop going
            }
        }

        if (targetCoins < currentCoins)
        {
            update = true;

            currentCoins -= coinJumpAmount;

            if (currentCoins < targetCoins || currentCoins < 0) //if current < target or 0, it means we have 0 left so lets just set it to target
            {
                currentCoins = targetCoins;
            }
        }

        if(update)
        {
            // Left-pads with zeros to 10 characters, so 1234 shows as 0000001234; values of 10 or
            // more digits are shown unchanged.
            string currentCoinsText = currentCoins.ToString();
            for (int i = currentCoinsText.Length; i < 10; i++)
            {
                currentCoinsText = "0" + currentCoinsText;
            }

            textCoins.GetComponent<TextMeshProUGUI>().SetText(currentCoinsText);
        }        
    }

    /// <summary>
    /// Steps exactly one diamond per tick, so a change of 30 takes 30 ticks. The label is padded to
    /// three digits, so 7 shows as 007.
    /// </summary>
    void UpdateDiamondTimer()
    {
        bool update = false;

        //Gems
        if (targetDiamonds > currentDiamonds)
        {
            update = true;

            currentDiamonds++;

            if (currentDiamonds > targetDiamonds)
            {
                currentDiamonds = targetDiamonds; //at or below target, stop going
            }
        }

        if (targetDiamonds < currentDiamonds)
        {
            update = true;

            currentDiamonds--;

            if (currentDiamonds < targetDiamonds || currentDiamonds < 0) //if current < target or 0, it means we have 0 left so lets just set it to target
            {
                currentDiamonds = targetDiamonds;
            }
        }

        if(update)
        {
            string currentDiamondsText = currentDiamonds.ToString();
            for (int i = currentDiamondsText.Length; i < 3; i++)
            {
                currentDiamondsText = "0" + currentDiamondsText;
            }

            textDiamonds.GetComponent<TextMeshProUGUI>().SetText(currentDiamondsText);
        }
    }

    /// <summary>
    /// Steps one star per tick and pads to three digits. Going down it clamps at zero instead of at
    /// the target, but single steps land exactly on the target anyway.
    /// </summary>
    void UpdateStarsTimer()
    {
        bool update = false;

        //Stars
        if (targetStars > currentStars)
        {
            update = true;

            currentStars++;

            if (currentStars > targetStars)
            {
                currentStars = targetStars; //at or below target, stop going
            }
        }

        if (targetStars < currentStars)
        {
            update = true;

            currentStars--;

            if (currentStars < 0)
            {
                currentStars = 0;
            }
        }

        if(update)
        {
            string currentStarText = currentStars.ToString();
            for (int i = currentStarText.Length; i < 3; i++)
            {
                currentStarText = "0" + currentStarText;
            }

            textStars.GetComponent<TextMeshProUGUI>().SetText(currentStarText);
        }
    }
}
