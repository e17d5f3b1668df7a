/*
 * Boots the game and then drives every switch between the title, level map, classic mode, gallery,
 * shop and level play, by fading canvases and swapping the menu and engine cameras. The current
 * screen is kept in gameState, and Update uses it to route the Android back key. For each map it
 * holds an icon bundle and a set bundle: included maps are read from StreamingAssets, and the
 * others are downloaded or taken from the Unity cache. Progress, currency and onboarding flags are
 * written to GamePersistence.current and saved with SaveLoad.Save after each change. Purchases,
 * offerwall rewards, interstitials and GameAnalytics events all pass through wrappers here.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;
using UnityEngine.Networking;

public class GameCore : MonoBehaviour {

	// State of the game
	public int gameState = GameSettings.GAME_STATE_MAIN_MENU;

	// the current map
	public int currentMap = 1;
	/// <summary>
	/// InitializeCore overwrites this with gameConfig.GAME_MENU_ART_INDEX, so the value set here
	/// only holds until Awake runs.
	/// </summary>
	public int menuArtIndex = 11;

	// the current level index
	public int currentLevel = 0;

	// are we in expert mode (no grids shown)?
	public bool expertMode = true;

	// the game model reference
	public GameMenuModel modelMenu;

	// the hidden scene reference
	public HiddenScenesGameLogic modelHiddenScenes;

	// the gallery model
	public GalleryModel modelGallery;

	// the title model
	public TitleModel modelTitle;

	// the classic mode model
	public ClassicModeModel modelClassicMode;

	// the config file for this game
	public BaseGameConfig gameConfig;

	// the base url of the asset bundles for this game
	// live
	public string ASSET_BUNDLE_ROOT = "http://cdn.puzzlehouse.example/beautifulblocks-zips/";

	// the background scene
	public GameObject background;

	// Game Canvases
	public GameObject goTitleCanvas;
	/// <summary>
	/// Only one of these canvases is normally faded in at a time, and each screen change fades the
	/// old one out and the new one in through BasicCanvasFader.
	/// </summary>
	public GameObject goMapCanvas;
	public GameObject goClassicCanvas;
	public GameObject goGalleryCanvas;
	public GameObject goGameCanvas;
	public GameObject goGameHolder;
	public GameObject goShopCanvas;
	public GameShopPanel goShop;
	/// <summary>
	/// PurchaseProduct and its callbacks show this panel to report the outcome of a purchase.
	/// </summary>
	public PurchaseResultPanel goPurchaseResultPanel;

	// the cameras
	public Camera cameraMenu;
	/// <summary>
	/// Level play renders through cameraEngine and every menu screen renders through cameraMenu;
	/// each transition enables one camera and its GameObject and disables the other.
	/// </summary>
	public Camera cameraEngine;

	// background music volume
	public float volumeBG = 0.70f;

	// fx volume
	public float volumeFX = 0.70f;

	// are we currently in classic mode?
	public bool classicMode;

	// the loaded asset bundles
	public AssetBundle[] loadedSetAssetBundles;
	/// <summary>
	/// Both arrays are indexed by zero-based map number, with one slot per entry of
	/// ASSET_BUNDLE_SET_NAMES; a slot stays null until its bundle is loaded, and a null slot makes
	/// GetSceneTexture or GetIconTexture throw for that map.
	/// </summary>
	public AssetBundle[] loadedIconAssetBundles;

	/// <summary>
	/// The array is indexed by the SOUND_ constants below, so the order of the sources assigned in
	/// the inspector must match those numbers.
	/// </summary>
	public AudioSource[] soundEffects;

	/// <summary>
	/// Holds one GameSettings.BUNDLE_STATE_ value per map, in the same order as the bundle arrays;
	/// it moves from NOT_LOADED to LOADING when a download starts and to LOADED once the set bundle
	/// is in place.
	/// </summary>
	public int[] bundleState;

	public TouchHandler touchHandler;

	/// <summary>
	/// Set at startup and whenever an interstitial is shown.
	/// </summary>
	private float lastInterstitialShown;

	/// <summary>
	/// These are kept as fields rather than locals so that Update can read
	/// setRequest.downloadProgress while a set download is running.
	/// </summary>
	private UnityWebRequest iconRequest = null;
	private UnityWebRequest setRequest = null;

	/// <summary>
	/// Set by BeginBundleLoad and cleared by the included-map path, by a set download failure, or
	/// by a set download that succeeds; the icon coroutine never clears it.
	/// </summary>
	private bool downloading = false;

	/// <summary>
	/// Holds the product id from the most recent PurchaseProduct call, so the purchase and consume
	/// callbacks, which take no arguments, can tell which pack was bought.
	/// </summary>
	private string currentPurchaseID;

	/// <summary>
	/// InitBackground fills these in; the height is twice the main camera's orthographic size and
	/// the width follows from the screen aspect.
	/// </summary>
	public Vector2 WorldUnitsInCamera;
	public Vector2 WorldToPixelAmount;

	private LocalNotificationHandler localNotificationHandler;

	/// <summary>
	/// Index into soundEffects, used through PlaySound; any new sound needs an AudioSource in the
	/// array at the matching position.
	/// </summary>
	public const int SOUND_POP				= 0;
	public const int SOUND_TREASURE			= 1;
	public const int SOUND_SPEND			= 2;
	public const int SOUND_BONUS			= 3;
	public const int SOUND_WOOSH			= 4;
	public const int SOUND_WIN				= 5;
	public const int SOUND_WIN_BIG			= 6;
	public const int SOUND_FIREWORK			= 7;
	public const int SOUND_DIAMOND			= 8;
	public const int SOUND_TINY_WOOSH		= 9;
	public const int SOUND_TAP1				= 10;
	public const int SOUND_TAP2				= 11;
	public const int SOUND_TAP3				= 12;
	public const int SOUND_TAP4				= 13;
	public const int SOUND_TAP5				= 14;
	public const int SOUND_TAP6				= 15;
	public const int SOUND_UNLOCK			= 16;
	public const int SOUND_WOOD1			= 17;
	public const int SOUND_WOOD2			= 18;
	public const int SOUND_WOOD3			= 19;
	public const int SOUND_WOOD4			= 20;
	public const int SOUND_TREASURE2		= 21;
	public const int SOUND_TREASURE3		= 22;
	public const int SOUND_LONG_WOOSH		= 23;

	/// <summary>
	/// Gives shorter names to two GameSettings state values, the engine-play state and the tutorial
	/// state.
	/// </summary>
	public static class GameState {
		public const int GameActive = GameSettings.GAME_STATE_PLAYING_ENGINE;
		public const int Tutorial = GameSettings.GAME_STATE_PLAYING_TUTORIAL;
	}

	/// <summary>
	/// Not saved, so it starts false on every launch; ShowInterstitialIfReady sets it to true after
	/// the first call, so the first level exited in a session never shows an ad.
	/// </summary>
	private bool freeLevelGiven;

	/// <summary>
	/// TouchHandler gets its back-reference before InitializeCore runs, so every later Update can
	/// hand touches to it.
	/// </summary>
	void Awake() {
		localNotificationHandler = new LocalNotificationHandler();
		touchHandler = new TouchHandler();
		touchHandler.gameCore = this;
		InitializeCore();
	}

	/// <summary>
	/// Setting Time.timeScale to 0 stops every time-scaled update and animation until focus returns
	/// and the scale goes back to 1.
	/// </summary>
	void OnHideUnity(bool isGameShown) {
		if (!isGameShown) {
			// pause the game - we will need to hide
			Time.timeScale = 0;
		}
		else {
			// start the game back up - we're getting focus again
			Time.timeScale = 1;
		}
	}

	/// <summary>
	/// The order of steps matters here: SaveLoad.Load must fill GamePersistence.current, and
	/// InitConfig must prepare the bundle name arrays, before either is read. When map 0's icon or
	/// set bundle cannot be loaded, the method returns early. In that case the cameras are not
	/// switched, the background and title are not set up, no bundle update is started and no
	/// offerwall callback is registered.
	/// </summary>
	private void InitializeCore() {
		currentLevel = 0;
		expertMode = false;
		lastInterstitialShown = Time.time;

		SaveLoad.Load(this);

		gameConfig.InitConfig();

		menuArtIndex = gameConfig.GAME_MENU_ART_INDEX;

		// The logVars flag makes this funnel event fire only once per save, rather than once per
		// launch.
		if (!GamePersistence.current.logVars[GameSettings.FIRSTPLAYFUNNEL_INIT_COMPLETE])
		{
			LogCustomEvent("FirstPlayFunnel:Init:Complete");
			GamePersistence.current.logVars[GameSettings.FIRSTPLAYFUNNEL_INIT_COMPLETE] = true;
			SaveLoad.Save();
		}

		// The four-day notification is reset on every launch.
		localNotificationHandler.ResetFourDayNotification();

		// These calls reapply the saved volumes, and each one saves again as a side effect.
		SetBGVolume(GamePersistence.current.volumeBG);
		SetFXVolume(GamePersistence.current.volumeFX);

		// Every map starts as NOT_LOADED; map 0 is then loaded at once below, and
		// UpdateLoadedBundles handles the rest in the background.
		bundleState = new int[gameConfig.ASSET_BUNDLE_SET_NAMES.Length];
		for (int i = 0; i < gameConfig.ASSET_BUNDLE_SET_NAMES.Length; i++) {
			bundleState[i] = GameSettings.BUNDLE_STATE_NOT_LOADED;
		}

		loadedSetAssetBundles = new AssetBundle[gameConfig.ASSET_BUNDLE_SET_NAMES.Length];
		loadedIconAssetBundles = new AssetBundle[gameConfig.ASSET_BUNDLE_SET_NAMES.Length];
		
		// Map 0's icon and set bundles are read from StreamingAssets without waiting, because the
		// title and first level need them before any coroutine could finish.
		AssetBundle tempBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, gameConfig.ASSET_BUNDLE_ICON_NAMES[0]));
		if (tempBundle == null)
		{
			LogError(GAErrorSeverity.Error, "Unable to load initial icons");
			return;
		}
		loadedIconAssetBundles[0] = tempBundle;
		
		tempBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, gameConfig.ASSET_BUNDLE_SET_NAMES[0]));
		if (tempBundle == null)
		{
			LogError(GAErrorSeverity.Error, "Unable to load initial set");
			return;
		}
		loadedSetAssetBundles[0] = tempBundle;
		bundleState[0] = GameSettings.BUNDLE_STATE_LOADED;
		
		// turn off/on the cameras
		cameraEngine.enabled = false;
		cameraEngine.gameObject.SetActive(false);
		cameraMenu.enabled = true;
		cameraMenu.gameObject.SetActive(true);

		// Init the background (1st time)
		InitBackground();

		// Init the title
		modelTitle.Initialize();
		
		// set the update in motion
		StartCoroutine(UpdateLoadedBundles());

		// Resets the map to 1 after SetBGVolume above has already used currentMap to pick the
		// music track.
		currentMap = 1;

		Debug.Log("GameCore::Init - listen for offerwall events");
		// listen for the earn confirmation event
		FGLEnhance.SetReceivedCurrencyCallback(OnCurrencyReceived);
	}

	/// <summary>
	/// Sizes the background so its width is 0.728 times its height, and scales it up evenly when
	/// the screen is wider than that ratio. For example, with an orthographic size of 5 on a
	/// 1920x1080 screen, height = 10 and width ≈ 17.78. The ratio 1.778 is above 0.728, so
	/// backScale = 17.78 / 7.28 ≈ 2.44 and the scale becomes about (17.78, 24.42, 1). On a
	/// 1080x1920 screen the ratio is 0.5625, and the scale stays (7.28, 10, 1).
	/// </summary>
	private void InitBackground() {
		// Size the background according to our camera
		WorldUnitsInCamera.y = Camera.main.orthographicSize * 2;
		WorldUnitsInCamera.x = WorldUnitsInCamera.y * Screen.width / Screen.height;
		background.transform.localScale = new Vector3(WorldUnitsInCamera.y*0.728f, WorldUnitsInCamera.y, 1);
		float backScale = 0f;
		// Adjust in the case that device is a different aspect you're your asset
		if (WorldUnitsInCamera.x / WorldUnitsInCamera.y > 0.728f) {
			backScale = (WorldUnitsInCamera.x / (WorldUnitsInCamera.y * 0.728f));
			background.transform.localScale = new Vector3(background.transform.localScale.x * backScale, background.transform.localScale.y * backScale, 1f);
		}
	}

	/// <summary>
	/// Public entry point so other objects can start the bundle pass as a coroutine on this
	/// MonoBehaviour.
	/// </summary>
	public void UpdateBundlesAsync() {
		StartCoroutine(UpdateLoadedBundles());
	}

	/// <summary>
	/// Goes through maps 1 and up, since map 0 is loaded at startup. A downloadable map, one at or
	/// past SETS_INCLUDED_IN_GAME, is only loaded when Unity's cache already holds that exact hash;
	/// the cached copy is fetched through UnityWebRequest, so nothing new is downloaded here. An
	/// included map is read from StreamingAssets when mapsUnlocked[i - 1] is set. When the pass
	/// ends, the menu is asked to redraw its maps.
	/// </summary>
	IEnumerator UpdateLoadedBundles() {
		for (int i = 1; i < bundleState.Length; i++) {
			// try not to reload anything we already have
			if (i >= gameConfig.SETS_INCLUDED_IN_GAME) {
				// The cache check uses the same URL and hash that BeginBundleLoad downloads with,
				// so only bundles fetched earlier with the current config hash match.
				if (Caching.IsVersionCached(ASSET_BUNDLE_ROOT + gameConfig.ASSET_BUNDLE_SET_NAMES[i], Hash128.Parse(gameConfig.ASSET_BUNDLE_SET_HASH[i]))) {
					// The null checks stop a second pass, for example the one started after a
					// download, from requesting a bundle that is already loaded again.
					if (loadedIconAssetBundles[i] == null) {
						// A CRC of 0 turns off Unity's CRC check, so the hash alone decides which
						// cached version is used.
						using (UnityWebRequest www = UnityWebRequest.GetAssetBundle(ASSET_BUNDLE_ROOT + gameConfig.ASSET_BUNDLE_ICON_NAMES[i], Hash128.Parse(gameConfig.ASSET_BUNDLE_ICON_HASH[i]), 0)) {
							yield return www.Send();

							// Check for errors
							if (www.isNetworkError || www.isHttpError) {
								LogError(GAErrorSeverity.Error, "Unable to grab from cache icon[" + i + "]: " + www.error);
							}
							else {
								loadedIconAssetBundles[i] = ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;
							}
						}
					}

					if (loadedSetAssetBundles[i] == null) {
						using (UnityWebRequest www = UnityWebRequest.GetAssetBundle(ASSET_BUNDLE_ROOT + gameConfig.ASSET_BUNDLE_SET_NAMES[i], Hash128.Parse(gameConfig.ASSET_BUNDLE_SET_HASH[i]), 0)) {
							yield return www.Send();

							// Check for errors
							if (www.isNetworkError || www.isHttpError) {
								LogError(GAErrorSeverity.Error, "Unable to grab from cache set[" + i + "]: " + www.error);
							}
							else {
								loadedSetAssetBundles[i] = ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;
								bundleState[i] = GameSettings.BUNDLE_STATE_LOADED;
							}
						}
					}
				}
				// Downloadable maps never reach the StreamingAssets branch below, whether or not
				// they were cached.
				continue;
			}

			// The set is marked LOADED after both load attempts, even if one of them logged an
			// error.
			if (GamePersistence.current.mapsUnlocked[i - 1]) {
				AssetBundle tempBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, gameConfig.ASSET_BUNDLE_ICON_NAMES[i]));
				if (tempBundle == null)
				{
					LogError(GAErrorSeverity.Error, "Unable to grab unlocked icon[" + i + "]");
				}
				else
				{
					loadedIconAssetBundles[i] = tempBundle;
				}
				
				tempBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, gameConfig.ASSET_BUNDLE_SET_NAMES[i]));
				if (tempBundle == null)
				{
					LogError(GAErrorSeverity.Error, "Unable to grab unlocked set[" + i + "]");
				}
				else
				{
					loadedSetAssetBundles[i] = tempBundle;
				}
				bundleState[i] = GameSettings.BUNDLE_STATE_LOADED;
			}
		}

		modelMenu.UpdateMaps();
	}

	/// <summary>
	/// activePart is a one-based map number, and each array index in this method is activePart - 1.
	/// Included maps, where activePart &lt;= SETS_INCLUDED_IN_GAME, load from StreamingAssets
	/// without waiting, and then the loading panel is closed and the maps are refreshed. Other maps
	/// start two coroutines at once, one for the icon bundle and one for the set bundle, and are
	/// marked LOADING.
	/// </summary>
	public void BeginBundleLoad(int activePart) {
		downloading = true;

		// Special case for maps which are included in game
		if (activePart <= gameConfig.SETS_INCLUDED_IN_GAME) {
			AssetBundle tempBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, gameConfig.ASSET_BUNDLE_ICON_NAMES[activePart - 1]));
			if (tempBundle == null)
			{
				LogError(GAErrorSeverity.Error, "Unable to initialize included icon["+ activePart + "]");
				downloading = false;
				return;
			}
			loadedIconAssetBundles[activePart - 1] = tempBundle;
			
			tempBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, gameConfig.ASSET_BUNDLE_SET_NAMES[activePart - 1]));
			if (tempBundle == null)
			{
				LogError(GAErrorSeverity.Error, "Unable to initialize included set["+ activePart + "]");
				downloading = false;
				return;
			}
			loadedSetAssetBundles[activePart - 1] = tempBundle;
			bundleState[activePart - 1] = GameSettings.BUNDLE_STATE_LOADED;

			downloading = false;
			if (modelMenu.goLoadingPanel.gameObject.activeSelf) {
				modelMenu.goLoadingPanel.FadePanel(false);
			}
			modelMenu.UpdateMaps();
			return;
		}

		// start the update in motion
		StartCoroutine(GetAssetBundleIcon(ASSET_BUNDLE_ROOT + gameConfig.ASSET_BUNDLE_ICON_NAMES[activePart - 1], Hash128.Parse(gameConfig.ASSET_BUNDLE_ICON_HASH[activePart - 1]), activePart));
		// Both requests run at the same time; only the set coroutine completes the state change
		// and closes the loading panels, and the icon coroutine only fills its array slot.
		StartCoroutine(GetAssetBundleSet(ASSET_BUNDLE_ROOT + gameConfig.ASSET_BUNDLE_SET_NAMES[activePart - 1], Hash128.Parse(gameConfig.ASSET_BUNDLE_SET_HASH[activePart - 1]), activePart));
		bundleState[activePart - 1] = GameSettings.BUNDLE_STATE_LOADING;
	}

	/// <summary>
	/// On success, stores the icon bundle for map activePart in slot activePart - 1. On failure it
	/// logs the error and returns, leaving the slot null and the downloading flag as it was.
	/// </summary>
	IEnumerator GetAssetBundleIcon(string bundle, Hash128 hash, int activePart) {
		using (iconRequest = UnityWebRequest.GetAssetBundle(bundle, hash, 0)) {
			yield return iconRequest.Send();

			// Check for errors
			if (iconRequest.isNetworkError || iconRequest.isHttpError) {
				LogError(GAErrorSeverity.Error, "Unable to download icon[" + activePart + "]: " + iconRequest.error);
				yield break;
			}
			loadedIconAssetBundles[activePart - 1] = ((DownloadHandlerAssetBundle)iconRequest.downloadHandler).assetBundle;
		}
	}

	/// <summary>
	/// On success, stores the set bundle, marks the map LOADED, starts a new pass of
	/// UpdateLoadedBundles so the menu is refreshed, clears downloading and fades out the loading
	/// panels that are open. The using block disposes the request once the coroutine ends.
	/// </summary>
	IEnumerator GetAssetBundleSet(string bundle, Hash128 hash, int activePart) {
		using (setRequest = UnityWebRequest.GetAssetBundle(bundle, hash, 0)) {
			yield return setRequest.Send();

			// Check for errors
			if (setRequest.isNetworkError || setRequest.isHttpError) {
				LogError(GAErrorSeverity.Error, "Unable to download set[" + activePart + "]: " + setRequest.error);
				downloading = false;
				yield break;
			}
			
			// found a needed set, refresh the bundles
			loadedSetAssetBundles[activePart - 1] = ((DownloadHandlerAssetBundle)setRequest.downloadHandler).assetBundle;
			bundleState[activePart - 1] = GameSettings.BUNDLE_STATE_LOADED;
			UpdateBundlesAsync();
			downloading = false;

			if (modelMenu.goLoadingPanel.gameObject.activeSelf) {
				modelMenu.goLoadingPanel.FadePanel(false);
			}

			if (modelClassicMode.goDetailPanel.gameObject.activeSelf) {
				modelClassicMode.goDetailPanel.FadePanel(false);
			}
		}
	}

	/// <summary>
	/// Unloads every bundle marked LOADED, passing true so the objects loaded from it are destroyed
	/// as well, and then empties Unity's whole asset bundle cache. Afterwards map 0 is read again
	/// from StreamingAssets so the game still has its first map. Slots still in the LOADING state
	/// are left as they are.
	/// </summary>
	public void PurgeBundleCache() {
		for(int i = 0; i < gameConfig.ASSET_BUNDLE_SET_NAMES.Length; i++) {
				if (bundleState[i] == GameSettings.BUNDLE_STATE_LOADED) {
					bundleState[i] = GameSettings.BUNDLE_STATE_NOT_LOADED;
					loadedIconAssetBundles[i]?.Unload(true);
					loadedIconAssetBundles[i] = null;
					loadedSetAssetBundles[i]?.Unload(true);
					loadedSetAssetBundles[i] = null;
				}
		}
		Caching.ClearCache();


		AssetBundle tempBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, gameConfig.ASSET_BUNDLE_ICON_NAMES[0]));
		if (tempBundle != null)
		{
			loadedIconAssetBundles[0] = tempBundle;
		}
		
		tempBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, gameConfig.ASSET_BUNDLE_SET_NAMES[0]));
		if (tempBundle != null)
		{
			loadedSetAssetBundles[0] = tempBundle;
		}
		bundleState[0] = GameSettings.BUNDLE_STATE_LOADED;
		
		modelMenu.UpdateMaps();
	}

	/// <summary>
	/// index must be one of the SOUND_ constants and less than soundEffects.Length.
	/// </summary>
	public void PlaySound(int index) {
		soundEffects[index].Play();
	}

	// Called by the menu model volume control, only sets the game volume
	public void SetBGVolume(float v) {
		volumeBG = v;
		GamePersistence.current.volumeBG = v;
		SaveLoad.Save();

		// Only the music source for the current map gets the new volume; the tracks of other maps
		// keep their old volume until this runs again while their map is current.
		gameConfig.bgMusics[currentMap - 1].volume = volumeBG;
	}

	// Called by the menu model volume control, only sets the game
	public void SetFXVolume(float v) {
		Debug.Log("GameCore::SetFXVolume: " + v);
		volumeFX = v;
		GamePersistence.current.volumeFX = v;
		SaveLoad.Save();

		// Each effect source gets the same volume.
		for (int a = 0; a < soundEffects.Length; a++) {
			AudioSource clip = soundEffects[a];
			clip.volume = volumeFX;
		}
	}

	/// <summary>
	/// Updates the loading panel, the map label and the star count for the chosen map.
	/// </summary>
	public void SetCurrentMap(int map) {
		currentMap = map;
		modelMenu.goLoadingPanel.InitPanel(map);
		modelMenu.textCurrentMap.GetComponent<TMPro.TextMeshProUGUI>().SetText("Map " + map + ":");
		modelMenu.UpdateStarDisplay(false);
	}

	/// <summary>
	/// While a download is running, its progress, from 0 to 1, is sent to both the map loading
	/// panel and the classic detail panel every frame. On Android the Escape key acts as back: it
	/// closes whatever the current gameState shows, or goes one screen up. Touches are handled on
	/// every frame, after the back key.
	/// </summary>
	void Update() {
		if (downloading) {
			modelMenu.goLoadingPanel.UpdateLoadProgress(setRequest.downloadProgress);
			modelClassicMode.goDetailPanel.UpdateLoadProgress(setRequest.downloadProgress);
		}

		// Wait for our android back key
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
			Debug.Log("Back Key detected: " + gameState);
			switch(gameState) {
				case GameSettings.GAME_STATE_PLAYING_ENGINE:
					modelHiddenScenes.ClickPause();
					break;
				case GameSettings.GAME_STATE_PLAYING_PAUSED:
					modelHiddenScenes.ClickClosePauseMenu();
					break;
				case GameSettings.GAME_STATE_PLAYING_TUTORIAL:
					break;
				case GameSettings.GAME_STATE_GALLERY_SELECT:
					modelGallery.ClickCloseGalleryView();
					break;
				case GameSettings.GAME_STATE_GALLERY:
					modelGallery.ClickBackToMap();
					break;
				case GameSettings.GAME_STATE_LEVEL_SELECT_DAILY_CHEST:
					modelMenu.CloseDailyChest();
					break;
				case GameSettings.GAME_STATE_LEVEL_SELECT_GENERAL_MESSAGE:
					modelMenu.CloseMessagePanel();
					break;
				case GameSettings.GAME_STATE_LEVEL_SELECT_LEVEL_DETAIL:
					modelMenu.CloseLevelDetail();
					break;
				case GameSettings.GAME_STATE_LEVEL_SELECT_PAUSED:
					modelMenu.ClosePauseMenu();
					break;
				case GameSettings.GAME_STATE_LEVEL_SELECT_SHOP:
					ClickCloseShop();
					break;
				case GameSettings.GAME_STATE_LEVEL_SELECT_MAP_UNLOCK:
					modelMenu.ClickCloseMapLockDialog();
					break;
				case GameSettings.GAME_STATE_LEVEL_SELECT_SUPER_CHEST:
					modelMenu.ClickCloseSuperChestDialog();
					break;
				case GameSettings.GAME_STATE_LEVEL_SELECT_REVIEW_REQUEST:
					modelMenu.ClickCloseReviewRequestPanel();
					break;
				// From the map, back goes to the title; the state is set again here after
				// BackToTitleScreen, which also sets it.
				case GameSettings.GAME_STATE_LEVEL_SELECT:
					BackToTitleScreen(false);
					gameState = GameSettings.GAME_STATE_MAIN_MENU;
					break;
				case GameSettings.GAME_STATE_CLASSIC_MODE_STEP_1:
				case GameSettings.GAME_STATE_CLASSIC_MODE_STEP_2:
				case GameSettings.GAME_STATE_CLASSIC_MODE_STEP_3:
					modelClassicMode.ClickBackToMenu();
					gameState = GameSettings.GAME_STATE_MAIN_MENU;
					break;
				default: // TITLE, nothing to handle
					break;
			}
		}

		touchHandler.HandleTouches();
	}

	/// <summary>
	/// The first time Play is pressed on a save, the map is skipped: level 0 starts at mastery 1
	/// with its detail panel over it, and firstPlayClicked is then saved. Later presses open the
	/// level map and offer the daily chest when the last reward day is earlier than today.
	/// </summary>
	public void ClickPlay() {
		PlaySound(SOUND_TAP6);

		classicMode = false;
		goTitleCanvas.GetComponent<BasicCanvasFader>().FadePanel(false);

		if (!GamePersistence.current.firstPlayClicked) {
			if (!GamePersistence.current.logVars[GameSettings.FIRSTPLAYFUNNEL_CLICKPLAY_COMPLETE])
			{
				LogCustomEvent("FirstPlayFunnel:ClickPlay:Complete");
				GamePersistence.current.logVars[GameSettings.FIRSTPLAYFUNNEL_CLICKPLAY_COMPLETE] = true;
			}

			CleanBackground();

			background.SetActive(false);

			// toggle which camera is showing
			cameraEngine.enabled = true;
			cameraEngine.gameObject.SetActive(true);
			cameraMenu.enabled = false;
			cameraMenu.gameObject.SetActive(false);

			currentLevel = 0;

			modelHiddenScenes.InitializeLevel(currentLevel, 1, false);
			
			goGameCanvas.GetComponent<BasicCanvasFader>().FadePanel(true);
			goGameHolder.SetActive(true);

			modelMenu.goDetailPanel.InitLevelDetail(0);
			modelMenu.goDetailPanel.FadePanel(true);

			gameConfig.HideMap();

			GamePersistence.current.firstPlayClicked = true;
			SaveLoad.Save();

			return;
		}

		modelMenu.Initialize();

		goMapCanvas.GetComponent<BasicCanvasFader>().FadePanel(true);
		gameConfig.ShowMap();

		gameState = GameSettings.GAME_STATE_LEVEL_SELECT;

		// Today is turned into a yyyyMMdd integer, so comparing numbers compares calendar days;
		// lastDailyReward must be stored in the same form.
		if (GamePersistence.current.lastDailyReward < Int32.Parse(DateTime.Now.ToString("yyyyMMdd"))) {
			modelMenu.ShowDailyChest();
		}

		CleanBackground();
	}

	/// <summary>
	/// Opens the offerwall without logging the start event that ShowOfferwall logs.
	/// </summary>
	public void ClickMoreGames() {
		PlaySound(SOUND_TAP6);

		FGLEnhance.ShowOfferwall();
	}

	/// <summary>
	/// Classic mode uses its own canvas and hides the background scene.
	/// </summary>
	public void ClickClassicMode() {
		PlaySound(SOUND_TAP6);

		classicMode = true;
		
		goTitleCanvas.GetComponent<BasicCanvasFader>().FadePanel(false);
		modelClassicMode.Initialize();
		
		goClassicCanvas.GetComponent<BasicCanvasFader>().FadePanel(true);
		background.SetActive(false);

		CleanBackground();
	}

	/// <summary>
	/// Opens the gallery from the level map; Init(true) tells the gallery it came from the map, and
	/// CloseGallery(true) is the matching way back. Any open shop or purchase result panel is faded
	/// out so it does not stay over the gallery.
	/// </summary>
	public void OpenGallery() {
		// load the icons and show the panel
		modelGallery.Init(true);

		goMapCanvas.GetComponent<BasicCanvasFader>().FadePanel(false);
		gameConfig.HideMap();
		goGalleryCanvas.GetComponent<BasicCanvasFader>().FadePanel(true);

		gameState = GameSettings.GAME_STATE_GALLERY;

		background.SetActive(true);

		if (goShop.gameObject.activeSelf) {
			goShop.FadePanel(false);
		}
		if (goPurchaseResultPanel.gameObject.activeSelf) {
			goPurchaseResultPanel.FadePanel(false);
		}
	}

	/// <summary>
	/// fromLevelMap must match the way the gallery was opened. Returning to classic mode picks the
	/// state from modelClassicMode.currentStep: step 1 goes back to state STEP_2, step 2 goes back
	/// to STEP_3 and shows the level selection again, and any other value goes back to STEP_1.
	/// </summary>
	public void CloseGallery(bool fromLevelMap) {
		Debug.Log("GameCore::CloseGallery - " + fromLevelMap);
		PlaySound(SOUND_TAP1);
		goGalleryCanvas.GetComponent<BasicCanvasFader>().FadePanel(false);

		if (fromLevelMap) {
			modelMenu.UpdateCoinDisplay(false, false);
			goMapCanvas.GetComponent<BasicCanvasFader>().FadePanel(true);
			gameConfig.ShowMap();
			gameState = GameSettings.GAME_STATE_LEVEL_SELECT;
		}
		else {
			modelClassicMode.UpdateCoinDisplay(false, false);
			goClassicCanvas.GetComponent<BasicCanvasFader>().FadePanel(true);
			gameConfig.ShowWoodBackground(true);
			background.SetActive(false);
			switch(modelClassicMode.currentStep) {
				case 1:
					gameState = GameSettings.GAME_STATE_CLASSIC_MODE_STEP_2;
					break;
				case 2:
					gameState = GameSettings.GAME_STATE_CLASSIC_MODE_STEP_3;
					gameConfig.ShowClassicLevelSelection(true);
					break;
				default:
					gameState = GameSettings.GAME_STATE_CLASSIC_MODE_STEP_1;
					break;
			}
		}

		CleanBackground();
	}

	/// <summary>
	/// The classic-mode version of OpenGallery; Init(false) pairs with CloseGallery(false).
	/// </summary>
	public void OpenGalleryFromClassic() {
		// load the icons and show the panel
		modelGallery.Init(false);

		goClassicCanvas.GetComponent<BasicCanvasFader>().FadePanel(false);
		goGalleryCanvas.GetComponent<BasicCanvasFader>().FadePanel(true);
		gameConfig.ShowWoodBackground(false);

		background.SetActive(true);
		gameState = GameSettings.GAME_STATE_GALLERY;

		if (goShop.gameObject.activeSelf) {
			goShop.FadePanel(false);
		}
		if (goPurchaseResultPanel.gameObject.activeSelf) {
			goPurchaseResultPanel.FadePanel(false);
		}
	}

	/// <summary>
	/// Schedules the daily-chest notification after the chest is collected.
	/// </summary>
	public void DailyChestReceived() {
		localNotificationHandler.LoadDailyNotification();
	}

	/// <summary>
	/// Switches to the engine camera and sets up the level in modelHiddenScenes before the game
	/// canvas is shown, and hides either the classic selection screens or the map, depending on the
	/// mode. gameState is not changed here.
	/// </summary>
	public void PlayLevel(int levelIndex, int mastery, bool classicMode) {
		currentLevel = levelIndex;

		CleanBackground();

		background.SetActive(false);

		// toggle which camera is showing
		cameraEngine.enabled = true;
		cameraEngine.gameObject.SetActive(true);
		cameraMenu.enabled = false;
		cameraMenu.gameObject.SetActive(false);

		modelHiddenScenes.InitializeLevel(levelIndex, mastery, classicMode);

		if (classicMode) {
			goClassicCanvas.GetComponent<BasicCanvasFader>().FadePanel(false);
			gameConfig.ShowClassicLevelSelection(false);
			gameConfig.ShowWoodBackground(false);
		}
		else {
			goMapCanvas.GetComponent<BasicCanvasFader>().FadePanel(false);
			gameConfig.HideMap();
		}

		goGameCanvas.GetComponent<BasicCanvasFader>().FadePanel(true);
		goGameHolder.SetActive(true);
	}

	/// <summary>
	/// Called when a level is won. It adds the score to the coin total. The first completion of a
	/// mastery adds stars equal to the mastery number, so finishing mastery 2 adds 2. The best
	/// score is kept per mastery. levelsCompleted goes up on every call, replays included.
	/// </summary>
	public void BackToMap(bool classicMode) {
		ShowInterstitialIfReady();
		
		GamePersistence.current.totalCoins += modelHiddenScenes.score;

		// currentMastery is one-based, so mastery 1 is stored at masteries[0].
		if (!GamePersistence.current.levels[currentLevel].masteries[modelHiddenScenes.currentMastery - 1].completed) {
			GamePersistence.current.levels[currentLevel].masteries[modelHiddenScenes.currentMastery - 1].completed = true;
			GamePersistence.current.totalStars += modelHiddenScenes.currentMastery;
		}

		if (modelHiddenScenes.score > GamePersistence.current.levels[currentLevel].masteries[modelHiddenScenes.currentMastery - 1].bestScore) {
			GamePersistence.current.levels[currentLevel].masteries[modelHiddenScenes.currentMastery - 1].bestScore = modelHiddenScenes.score;
		}

		GamePersistence.current.levelsCompleted++;
		SaveLoad.Save();

		LogResource(GAResourceFlowType.Source, "continuity", "levelComplete", modelHiddenScenes.score, "coins");

		goGameCanvas.GetComponent<BasicCanvasFader>().FadePanel(false);
		goGameHolder.SetActive(false);

		// toggle which camera is showing
		cameraEngine.enabled = false;
		cameraEngine.gameObject.SetActive(false);
		cameraMenu.enabled = true;
		cameraMenu.gameObject.SetActive(true);

		// After a classic level, gameState is left as it was.
		if (classicMode) {
			modelClassicMode.RefreshLevels();
			goClassicCanvas.GetComponent<BasicCanvasFader>().FadePanel(true);
		}
		else {
			goMapCanvas.GetComponent<BasicCanvasFader>().FadePanel(true);
			gameState = GameSettings.GAME_STATE_LEVEL_SELECT;
			modelGallery.Init(true);

			modelMenu.UpdateCoinDisplay(true, true);
			modelMenu.UpdateStarDisplay(true);
			modelMenu.UpdateLevelHolders();
			
			// Copied from game menu model's show detail function
			modelMenu.goDetailPanel.InitLevelDetail(currentLevel);
			
			// show the map again
			gameConfig.ShowMap();

			// At most one onboarding message is shown per return, in the order of this chain, and
			// each one sets a saved flag so it never appears again. For example, once the
			// back-to-map tip has been shown, the third completed level reveals the gallery. The
			// first review request comes at 10 levels, before the shop at 15, the social button at
			// 20 and the second review at 30.
			if(GamePersistence.current.backToMapTutorialShown == false)
			{
				modelMenu.goMessagePanel.InitMessage("Nice work! From here you can go 'Back to Map' to pick a new level, or continue with mastery 2!");
				modelMenu.goMessagePanel.FadePanel(true);
				GamePersistence.current.backToMapTutorialShown = true;
				SaveLoad.Save();
				gameState = GameSettings.GAME_STATE_LEVEL_SELECT_GENERAL_MESSAGE;
			}
			else if (GamePersistence.current.levelsCompleted >= 10 && !GamePersistence.current.reviewAsked)
			{
				modelMenu.goReviewRequestPanel.FadePanel(true);
				GamePersistence.current.reviewAsked = true;
				SaveLoad.Save();
				gameState = GameSettings.GAME_STATE_LEVEL_SELECT_REVIEW_REQUEST;
			}
			else if (GamePersistence.current.levelsCompleted >= 3 && !GamePersistence.current.buttonGalleryRevealed)
			{
				modelMenu.goMessagePanel.InitMessage("You have unlocked the gallery!  Check it out below!");
				modelMenu.goMessagePanel.FadePanel(true);
				modelMenu.buttonGallery.SetActive(true);
				GamePersistence.current.buttonGalleryRevealed = true;
				SaveLoad.Save();
				gameState = GameSettings.GAME_STATE_LEVEL_SELECT_GENERAL_MESSAGE;
			}
			else if (GamePersistence.current.levelsCompleted >= 15 && !GamePersistence.current.buttonShopRevealed)
			{
				modelMenu.goMessagePanel.InitMessage("You have unlocked the shop! Check it out to buy diamonds!");
				modelMenu.goMessagePanel.FadePanel(true);
				modelMenu.buttonShop.SetActive(true);
				GamePersistence.current.buttonShopRevealed = true;
				SaveLoad.Save();
				gameState = GameSettings.GAME_STATE_LEVEL_SELECT_GENERAL_MESSAGE;
			}
			else if (GamePersistence.current.levelsCompleted >= 20 && !GamePersistence.current.buttonFacebookRevealed)
			{
				modelMenu.goMessagePanel.InitMessage("Click the Facebook icon at the bottom of the screen to like our facebook page!");
				modelMenu.goMessagePanel.FadePanel(true);
				modelMenu.buttonFacebook.SetActive(true);
				GamePersistence.current.buttonFacebookRevealed = true;
				SaveLoad.Save();
				gameState = GameSettings.GAME_STATE_LEVEL_SELECT_GENERAL_MESSAGE;
			}
			else if (GamePersistence.current.levelsCompleted >= 30 && !GamePersistence.current.secondReviewAsked)
			{
				modelMenu.goReviewRequestPanel.FadePanel(true);
				GamePersistence.current.secondReviewAsked = true;
				SaveLoad.Save();
				gameState = GameSettings.GAME_STATE_LEVEL_SELECT_REVIEW_REQUEST;
			}
		}

		CleanBackground();
	}

	/// <summary>
	/// Leaves a level without recording score, stars or completion, and goes back to the classic
	/// screen or the map with the level's detail panel set up again.
	/// </summary>
	public void EndGameEarly(bool classicMode) {
		ShowInterstitialIfReady();

		goGameCanvas.GetComponent<BasicCanvasFader>().FadePanel(false);
		goGameHolder.SetActive(false);

		// toggle which camera is showing
		cameraEngine.enabled = false;
		cameraEngine.gameObject.SetActive(false);
		cameraMenu.enabled = true;
		cameraMenu.gameObject.SetActive(true);

		if (classicMode) {
			modelClassicMode.goDetailPanel.InitLevelDetail(currentLevel);
			modelClassicMode.Initialize();

			goClassicCanvas.GetComponent<BasicCanvasFader>().FadePanel(true);
		}
		else {
			modelMenu.goDetailPanel.InitLevelDetail(currentLevel);
			goMapCanvas.GetComponent<BasicCanvasFader>().FadePanel(true);
			gameConfig.ShowMap();
			gameState = GameSettings.GAME_STATE_LEVEL_SELECT;
		}

		CleanBackground();
	}

	/// <summary>
	/// Shows the title again after calling modelTitle.Reset; fromClassic chooses which canvas is
	/// faded out.
	/// </summary>
	public void BackToTitleScreen(bool fromClassic) {
		gameState = GameSettings.GAME_STATE_MAIN_MENU;

		if (fromClassic) {
			goClassicCanvas.GetComponent<BasicCanvasFader>().FadePanel(false);
		}
		else {
			goMapCanvas.GetComponent<BasicCanvasFader>().FadePanel(false);
			gameConfig.HideMap();
		}

		modelTitle.Reset();
		goTitleCanvas.GetComponent<BasicCanvasFader>().FadePanel(true);

		background.SetActive(true);
	}

	/// <summary>
	/// Maps hold 20 levels, so levelIndex / 20 picks the bundle; for example, level 45 uses map
	/// slot 2. The bundle's asset names are searched for a final path segment of
	/// "&lt;levelIndex&gt;.png" or ".jpg". When no name matches, spriteIndex stays 0 and the first
	/// asset in the bundle is returned.
	/// </summary>
	public Texture2D GetSceneTexture(int levelIndex) {
		int levelMapIndex = Mathf.FloorToInt(levelIndex / 20);
		int spriteIndex = 0;

		int tempCounter = 0;
		foreach (string assetName in loadedSetAssetBundles[levelMapIndex].GetAllAssetNames()) {
			string[] split = assetName.Split('/');
			string fileName = split[split.Length - 1];
			if (fileName == levelIndex + ".png" || fileName == levelIndex + ".jpg") {
				spriteIndex = tempCounter;
			}
			tempCounter++;
		}

		string actualAssetToLoad = loadedSetAssetBundles[levelMapIndex].GetAllAssetNames()[spriteIndex];
		return loadedSetAssetBundles[levelMapIndex].LoadAsset<Texture2D>(actualAssetToLoad);
	}

	/// <summary>
	/// Same lookup as GetSceneTexture, but it reads the icon bundle for the level's map.
	/// </summary>
	public Texture2D GetIconTexture(int levelIndex) {
		int levelMapIndex = Mathf.FloorToInt(levelIndex / 20);
		int spriteIndex = 0;

		int tempCounter = 0;
		foreach (string assetName in loadedIconAssetBundles[levelMapIndex].GetAllAssetNames()) {
			string[] split = assetName.Split('/');
			string fileName = split[split.Length - 1];
			if (fileName == levelIndex + ".png" || fileName == levelIndex + ".jpg") {
				spriteIndex = tempCounter;
			}
			tempCounter++;
		}

		string actualAssetToLoad = loadedIconAssetBundles[levelMapIndex].GetAllAssetNames()[spriteIndex];
		return loadedIconAssetBundles[levelMapIndex].LoadAsset<Texture2D>(actualAssetToLoad);
	}

	/**********************
	 Game Analytics Wrappers
	**********************/

	public void LogLevelStart(int levelIndex) {
		// The started flag is saved per level and per mastery, so each level and mastery pair
		// sends one start event per save, even when it is replayed.
		if(!GamePersistence.current.logLevelCompletion[levelIndex].masteriesStarted[modelHiddenScenes.currentMastery-1])
		{
			LogProgression(GAProgressionStatus.Start, levelIndex, "Mastery_" + modelHiddenScenes.currentMastery);
			GamePersistence.current.logLevelCompletion[levelIndex].masteriesStarted[modelHiddenScenes.currentMastery-1] = true;
			SaveLoad.Save();
		}
	}

	/// <summary>
	/// stars is not used here; score is only attached to the event when it is above 0.
	/// </summary>
	public void LogLevelEnd(int levelIndex, int score, int stars) {
		if(!GamePersistence.current.logLevelCompletion[levelIndex].masteriesComplete[modelHiddenScenes.currentMastery-1])
		{
			LogProgression(GAProgressionStatus.Complete, levelIndex, "Mastery_" + modelHiddenScenes.currentMastery, score);
			GamePersistence.current.logLevelCompletion[levelIndex].masteriesComplete[modelHiddenScenes.currentMastery-1] = true;
			SaveLoad.Save();
		}
	}

	/// <summary>
	/// A value of 0 or less sends the design event without a value.
	/// </summary>
	public void LogCustomEvent(string eventName, int value = 0) {
		if (value > 0) {
			GameAnalytics.NewDesignEvent(eventName, value);
		} else {
			GameAnalytics.NewDesignEvent(eventName);
		}
	}

	/// <summary>
	/// The argument order is rearranged to match GameAnalytics.NewResourceEvent, which takes the
	/// currency before the amount and the item fields.
	/// </summary>
	public void LogResource(GAResourceFlowType flowType, string itemType, string itemId, int amount, string currency) {
		GameAnalytics.NewResourceEvent(flowType, currency, amount, itemType, itemId);
	}

	/// <summary>
	/// Builds "World_&lt;map&gt;" and "Level_&lt;level&gt;" names, each padded to at least two
	/// digits. For example, level 5 becomes World_00 and Level_05, and level 45 becomes World_02
	/// and Level_45; level numbers of three digits or more are not padded.
	/// </summary>
	public void LogProgression(GAProgressionStatus status, int levelIndex, string progressionType, int value = 0) {
		string map = Mathf.FloorToInt(levelIndex / 20).ToString();
		if (map.Length == 1) {
			map = "0" + map;
		}

		string level = levelIndex.ToString();
		if (level.Length == 1) {
			level = "0" + levelIndex;
		}

		if (value > 0) {
			GameAnalytics.NewProgressionEvent(status, "World_" + map, "Level_" + level, progressionType, value);
		} else {
			GameAnalytics.NewProgressionEvent(status, "World_" + map, "Level_" + level, progressionType);
		}
	}

	public void LogError(GAErrorSeverity severity, string text) {
		Debug.Log("LogError: " + severity + " : " + text);
		GameAnalytics.NewErrorEvent(severity, text);
	}

	/// <summary>
	/// The receipt and signature are passed straight to the Google Play business event.
	/// </summary>
	public void LogBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature) {
		GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, itemId, cartType, receipt, signature);
	}

	/// <summary>
	/// Removes every object tagged "LiveDG" through RemoveLiveCameras; the screen changes above
	/// call it at the end.
	/// </summary>
	public void CleanBackground() {
		RemoveLiveCameras();
	}

	/// <summary>
	/// The first call in each session shows no ad and only sets freeLevelGiven; later calls show
	/// the default interstitial unless ads were removed by buying a larger diamond pack.
	/// </summary>
	private void ShowInterstitialIfReady() {
		float nowTime = Time.time;
		
		// Give one non-watched game play without ad
        if (!GamePersistence.current.adsRemoved && freeLevelGiven) {
            lastInterstitialShown = nowTime;
            FGLEnhance.ShowInterstitialAd("default");

            LogCustomEvent("AdView:Interstitial:Complete");
        }

		freeLevelGiven = true;
	}

	public void ShowOfferwall() {
		FGLEnhance.ShowOfferwall();
		LogCustomEvent("Offers:Offerwall:Start");		
	}

	/// <summary>
	/// mapIndex is one-based, and the levels counted are those where levelIndex / 20 + 1 equals it,
	/// so map 2 covers levels 20 to 39. Each completed mastery counts as one, which differs from
	/// totalStars, where each completion adds the mastery number.
	/// </summary>
	public int GetStarCountInMap(int mapIndex) {
		int counter = 0;

		foreach (Level thisUserLevel in GamePersistence.current.levels) {
			int levelMapIndex = Mathf.FloorToInt(thisUserLevel.levelIndex / 20);
			if (levelMapIndex+1 == mapIndex) {
				for (int a = 0; a < thisUserLevel.masteries.Length; a++) {
					Mastery m = thisUserLevel.masteries[a];
					if (m.completed) {
						counter = counter + 1;
					}
				}
			}
		}

		return counter;
	}

	/// <summary>
	/// GetComponentsInChildren also returns the root's own Transform, so the root appears in the
	/// inner loop as well; Destroy is deferred until the end of the frame, so destroying it twice
	/// here does no harm.
	/// </summary>
	public void RemoveLiveCameras() {
		GameObject[] tempCameras = GameObject.FindGameObjectsWithTag("LiveDG");
		foreach (GameObject tempCameraRoot in tempCameras) {
			foreach (Transform tempCamTransform in tempCameraRoot.GetComponentsInChildren<Transform>()) {
				Destroy(tempCamTransform.gameObject);
			}
			Destroy(tempCameraRoot);
		}
	}

	/// <summary>
	/// Callback registered in InitializeCore for offerwall rewards. It adds the diamonds, saves,
	/// refreshes the diamond display and the diamond tab of the shop, and shows a message about the
	/// reward.
	/// </summary>
	private void OnCurrencyReceived(int amount) {
		Debug.Log("GameCore::OnCurrencyReceived: " + amount);
		GamePersistence.current.totalDiamonds += amount;
		SaveLoad.Save();
		
		modelMenu.UpdateDiamondDisplay(true);
		goShop.Init();
		goShop.InitPanel(true);
		modelMenu.goMessagePanel.InitMessage("You have received " + amount + " diamonds for completing an offer!");
		modelMenu.goMessagePanel.FadePanel(true);

		LogCustomEvent("Offers:Offerwall:Complete", amount);
	}

	/// <summary>
	/// Opens the shop on the page chosen by InitPanel(false); NeedDiamonds and OpenShop open it the
	/// same way with InitPanel(true).
	/// </summary>
	public void NeedCoins() {
		goShopCanvas.SetActive(true);
		goShop.Init();
		goShop.InitPanel(false);
		goShop.FadePanel(true);
		gameState = GameSettings.GAME_STATE_LEVEL_SELECT_SHOP;
	}

	public void NeedDiamonds() {
		goShopCanvas.SetActive(true);
		goShop.Init();
		goShop.InitPanel(true);
		goShop.FadePanel(true);
		gameState = GameSettings.GAME_STATE_LEVEL_SELECT_SHOP;
	}

	public void OpenShop() {
		goShopCanvas.SetActive(true);
		goShop.Init();
		goShop.InitPanel(true);
		goShop.FadePanel(true);
		gameState = GameSettings.GAME_STATE_LEVEL_SELECT_SHOP;
	}

	/// <summary>
	/// The screen under the shop is told it closed, judged by whether the map holder is active. The
	/// shop canvas is deactivated one second later through Invoke, so it stays active while its
	/// fade runs.
	/// </summary>
	public void ClickCloseShop() {
		goShop.FadePanel(false);

		if (gameConfig.goMapHolder.activeSelf) {
			modelMenu.ShopClosed();
		} else {
			modelClassicMode.ShopClosed();
		}

		Invoke("FinishShopClose", 1.0f);
	}

	private void FinishShopClose() {
		goShopCanvas.SetActive(false);
	}

	/// <summary>
	/// Purchase flow: this method records the id, then AttemptPurchase calls OnPurchaseSuccess or
	/// OnPurchaseFailed. A success consumes the product, and OnConsumeSuccess credits the diamonds.
	/// When purchases are not supported, only a warning is logged and no panel is shown.
	/// </summary>
	public void PurchaseProduct(string id) {
		currentPurchaseID = id;
		bool userIsSupported = Enhance.Purchases.IsSupported();
		if (userIsSupported)
		{
			Enhance.Purchases.AttemptPurchase(id, OnPurchaseSuccess, OnPurchaseFailed);
		}
		else {
			LogError(GAErrorSeverity.Warning, "InApp Purchase not supported: " + currentPurchaseID);
		}
	}

	/// <summary>
	/// The purchased product is consumed before the diamonds are credited.
	/// </summary>
	private void OnPurchaseSuccess() {
		Enhance.Purchases.Consume(currentPurchaseID, OnConsumeSuccess, OnConsumeFailed);
	}

	/// <summary>
	/// Reports the failure on the result panel; the last argument tells the panel whether the map
	/// was the screen underneath.
	/// </summary>
	private void OnPurchaseFailed() {
		goPurchaseResultPanel.Init(0, "Failed to Purchase", gameConfig.goMapHolder.activeSelf);
		goPurchaseResultPanel.FadePanel(true);
		goShopCanvas.SetActive(true);
		gameState = 14;

		LogError(GAErrorSeverity.Warning, "Failed to Purchase: " + currentPurchaseID);
	}

	/// <summary>
	/// Turns the product id into a diamond amount and an amount for the business event. Every pack
	/// except the 10-diamond one also removes interstitials. An unknown id is logged, and the
	/// method returns without crediting anything or showing the panel.
	/// </summary>
	private void OnConsumeSuccess() {
		int currencyPurchased = 0;
		int cost = 0;
		switch (currentPurchaseID)
		{
			case "diamonds10":
				currencyPurchased = 10;
				cost = 99;
				break;
			case "diamonds40":
				currencyPurchased = 40;
				cost = 199;
				GamePersistence.current.adsRemoved = true;
				break;
			case "diamonds120":
				currencyPurchased = 120;
				cost = 499;
				GamePersistence.current.adsRemoved = true;
				break;
			case "diamonds200":
				currencyPurchased = 200;
				cost = 999;
				GamePersistence.current.adsRemoved = true;
				break;
			default:
				LogError(GAErrorSeverity.Warning, "Unknown Consume Success: " + currentPurchaseID);
				return;
		}

		GamePersistence.current.totalDiamonds += currencyPurchased;
		SaveLoad.Save();

		modelMenu.UpdateDiamondDisplay(true);
		modelClassicMode.UpdateDiamondDisplay(true);

		goPurchaseResultPanel.Init(currencyPurchased, "Unknown", gameConfig.goMapHolder.activeSelf);
		goPurchaseResultPanel.FadePanel(true);
		goShopCanvas.SetActive(true);

		LogResource(GAResourceFlowType.Source, "purchase", "purchaseDiamonds", currencyPurchased, "diamonds");
		LogBusinessEvent("USD", cost, "DiamondPacks", currentPurchaseID, "DiamondStore", null, null);

		gameState = 14;
	}

	private void OnConsumeFailed() {
		goPurchaseResultPanel.Init(0, "Failed to Consume", gameConfig.goMapHolder.activeSelf);
		goPurchaseResultPanel.FadePanel(true);
		goShopCanvas.SetActive(true);
		gameState = 14;

		LogError(GAErrorSeverity.Warning, "Failed to Consume: " + currentPurchaseID);
	}

	/// <summary>
	/// fromMap must match the screen under the shop: the map gets its game flag and level-select
	/// state back, and classic mode is told that the shop closed.
	/// </summary>
	public void ClickClosePurchaseResult(bool fromMap) {
		PlaySound(SOUND_TAP1);
		goPurchaseResultPanel.FadePanel(false);
		goShopCanvas.SetActive(false);
		if (fromMap) {
			modelMenu.gameActive = true;
			gameState = GameSettings.GAME_STATE_LEVEL_SELECT;
		}
		else {
			modelClassicMode.ShopClosed();
		}
	}

	/// <summary>
	/// Swaps the given diamonds for coins in one save, and then refreshes the coin and diamond
	/// displays on both the map and classic screens.
	/// </summary>
	public void TransferCoins(int currentTransferDiamonds, int currentTransferCoins) {
		GamePersistence.current.totalDiamonds -= currentTransferDiamonds;
		GamePersistence.current.totalCoins += currentTransferCoins;
		SaveLoad.Save();

		modelMenu.UpdateCoinDisplay(true, true);
		modelMenu.UpdateDiamondDisplay(false);
		modelClassicMode.UpdateCoinDisplay(true, true);
		modelClassicMode.UpdateDiamondDisplay(false);

		LogCustomEvent("Transfer:CoinsForDiamonds", currentTransferCoins);
	}
}
