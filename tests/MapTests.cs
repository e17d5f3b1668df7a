using System;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.SimpleAndroidNotifications;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests : GameTest
{
	const string Down = "drag 540 1800 540 0";   // scrolls the map by 9.375 units (1800 px) towards the next map
	static readonly string[] TopOfMap1 = { Down, "drag 540 1000 540 0" };   // map 1's gate and chest both in sight
	/// <summary>
	/// Dates are kept as eight-digit yyyyMMdd numbers, the form lastDailyReward is compared in;
	/// since the digits run year, month, day, Day(-1) &lt; Day() holds across month and year ends.
	/// </summary>
	static int Day(int days = 0) => int.Parse(DateTime.Now.AddDays(days).ToString("yyyyMMdd"));
	/// <summary>
	/// Formats with the current culture's group separator, the form the game's amount texts are
	/// asserted against; 10000 gives "10,000" in an English culture.
	/// </summary>
	static string N(int v) => v.ToString("n0");
	static string Text(GameObject go) => go.GetComponent<TMP_Text>().text;
	static bool On(GameObject button) => button.GetComponent<Button>().interactable;
	/// <summary>
	/// The level art shows its state through the material's shader: in the asserts below, locked or
	/// not-loaded art uses "Unlit/GreyScale" and open art "Sprites/Default".
	/// </summary>
	static string Shader(GameObject go) => go.GetComponent<Renderer>().sharedMaterial.shader.name;
	GameMenuModel Menu => Core.modelMenu;
	GameLevelDetail Detail => Menu.goDetailPanel;
	/// <summary>
	/// Zero-based over all maps, 20 levels to a map: Holder(0) is level 1 (object
	/// "LevelHolderSprite"), Holder(1) is level 2 ("LevelHolderSprite (1)") and Holder(20) is map
	/// 2's first level.
	/// </summary>
	GameMenuLevelHolder Holder(int i) => Core.gameConfig.levelHolders[i].GetComponent<GameMenuLevelHolder>();
	/// <summary>
	/// Maps are numbered from 1 here, so LevelMap(2) is element 1 of levelMaps.
	/// </summary>
	GameObject LevelMap(int m) => Core.gameConfig.levelMaps[m - 1];
	/// <summary>
	/// The bundle cache folder these tests expect inside their data folder.
	/// </summary>
	string Cache => Path.Combine(Data, "AssetBundleCache");

	// Frames until done, for up to 10 s of real time: downloads run on their own threads.
	static bool Fetched(Func<bool> done)
	{
		// RunUntil stops on either the condition or the real-time deadline; the simulated limit of
		// 1e6 is large enough that only the 10 s deadline ends a wait that never succeeds.
		var end = DateTime.Now.AddSeconds(10);
		// done() is checked once more so that stopping on the deadline returns false.
		return Scenes.RunUntil(() => done() || DateTime.Now > end, 1e6f) && done();
	}

	// Starts on a save edited as given (first Play done, today's chest taken unless edited), then Play opens the map.
	void OpenMap(Action<GamePersistence> edit = null, string bundles = null, bool debug = false)
	{
		// The first start only produces a save to edit; SaveLoad.Save writes the edits, and the
		// second start loads them so the game sees them from its first frame.
		Start(bundles);
		Save.firstPlayClicked = true;
		Save.lastDailyReward = Day();
		edit?.Invoke(Save);
		SaveLoad.Save();
		Start(bundles, debug: debug);
		Run("press TitleModel.ClickPlay");
	}

	// Completes n masteries on a map (1-5), five to a level, unlocking those levels.
	static void Stars(GamePersistence s, int map, int n)
	{
		// Mastery i goes to level i / 5 of the map and slot i % 5: for map 2 and n = 7, levels at
		// index 20 and 21 are unlocked, all five masteries of the first done and the first two of
		// the second. Each completed mastery counts as one star.
		for (int i = 0; i < n; i++) { var l = s.levels[(map - 1) * 20 + i / 5]; l.locked = false; l.masteries[i % 5].completed = true; }
	}

	[Fact]
	public void MapShowsLevelsCountsUpOpensALevelAndScrollsToTheNextMap()
	{
		OpenMap(s => { s.levels[0].masteries[0].completed = true; s.levels[1].locked = false; s.totalCoins = 12345; s.totalDiamonds = 7; });
		Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT, Core.gameState);
		// The counters count up towards the saved amounts, so the test waits up to 3 s for the
		// zero-padded texts: ten digits of coins, three of diamonds and three of stars, where the
		// one completed mastery is one star.
		Assert.True(Scenes.RunUntil(() => (Text(Menu.textCoins), Text(Menu.textDiamonds), Text(Menu.textStars)) == ("0000012345", "007", "001"), 3));
		// level 1 done in colour with its star, level 2 open but grey with the marker, level 3 locked
		Assert.Equal((true, false, false, "Sprites/Default", false), (Holder(0).stars[0].activeSelf, Holder(0).stars[1].activeSelf, Holder(0).lockImage.activeSelf, Shader(Holder(0).levelImage), Holder(0).goCurrent.activeSelf));
		Assert.Equal((false, "Unlit/GreyScale", true), (Holder(1).lockImage.activeSelf, Shader(Holder(1).levelImage), Holder(1).goCurrent.activeSelf));
		Assert.Equal((true, false, false), (Holder(2).lockImage.activeSelf, Holder(2).levelImagePanel.activeSelf, Holder(2).goCurrent.activeSelf));
		// The current-level marker is animated, so its height after 0.3 s must differ.
		float y = Holder(1).goCurrent.transform.localPosition.y;
		Run("wait 0.3");
		Assert.NotEqual(y, Holder(1).goCurrent.transform.localPosition.y);

		// Holder index 1 is level 2, the unlocked one, so its detail opens with title "Level 2".
		Run("tap LevelHolderSprite (1)");
		Assert.Equal((GameSettings.GAME_STATE_LEVEL_SELECT_LEVEL_DETAIL, true, "Level 2"), (Core.gameState, Detail.gameObject.activeSelf, Text(Detail.goTitle)));
		Run("press GameLevelDetail.ClickBackToGame");
		Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT, Core.gameState);

		// One scroll still leaves map 1 current; the second reaches map 2, after which the music
		// crossfades from track 0 to track 1 and the star counter shows map 2's zero stars.
		Run(Down);
		Assert.Equal("Map 1:", Text(Menu.textCurrentMap));
		Run(Down);
		Assert.Equal((2, "Map 2:"), (Core.currentMap, Text(Menu.textCurrentMap)));
		var music = Core.gameConfig.bgMusics;
		Assert.True(Scenes.RunUntil(() => music[1].volume >= 0.7f && music[0].volume <= 0 && Text(Menu.textStars) == "000", 3));
		// map 2's art is not here and its gate is shut: the not-loaded panel shows it locked
		Assert.Equal((true, true, false), (Menu.goLoadingPanel.gameObject.activeSelf, Menu.goLoadingPanel.disabledPanel.activeSelf, Menu.goLoadingPanel.downloadPanel.activeSelf));
		// a level whose art is not loaded takes no tap
		Run("tap LevelHolderSprite (22)");
		Assert.Equal((GameSettings.GAME_STATE_LEVEL_SELECT, false), (Core.gameState, Detail.gameObject.activeSelf));
	}

	[Fact]
	public void LevelDetailUnlocksByCoinsSavesToGalleryAndSendsToTheShopForDiamonds()
	{
		OpenMap(s => s.totalCoins = 15000);
		Run("tap LevelHolderSprite (1)");
		Assert.Equal((true, false, false), (Detail.panelPurchase.activeSelf, Detail.panelPlay.activeSelf, Detail.panelNoCoins.activeSelf));
		Assert.Equal((N(10000), N(5000), N(1)), (Text(Detail.textUnlockCoins), Text(Detail.textUnlockVideo), Text(Detail.textUnlockDiamonds)));
		// With 15,000 coins and no diamonds, the 10,000-coin and 5,000-after-an-ad unlocks are on
		// and the one-diamond unlock is off.
		Assert.Equal((true, true, false), (On(Detail.buttonUnlockCoins), On(Detail.buttonUnlockVideo), On(Detail.buttonUnlockDiamonds)));
		Run("press GameLevelDetail.NeedDiamonds");
		Assert.Equal((GameSettings.GAME_STATE_LEVEL_SELECT_SHOP, true), (Core.gameState, Core.goShop.gameObject.activeInHierarchy));
		Run("press GameShopPanel.ClickBackToGame", "wait 1.2", "tap LevelHolderSprite (1)");

		// Paying 10,000 of the 15,000 coins leaves 5,000, and the map's lock image on level 2 goes
		// at once.
		Run("press GameLevelDetail.ClickUnlockCoins");
		Assert.Equal((5000, false, false), (Save.totalCoins, Save.levels[1].locked, Holder(1).lockImage.activeSelf));
		Assert.Equal((false, true, "1"), (Detail.panelPurchase.activeSelf, Detail.panelPlay.activeSelf, Detail.levelImage.GetComponent<RawImage>().texture.name));
		// nothing played yet: swap and large only, no stars
		Assert.Equal((true, false, false, false), (On(Detail.buttonPlayLarge), On(Detail.buttonPlayInsane), On(Detail.buttonPlayFlip), On(Detail.buttonPlayRotate)));
		Assert.DoesNotContain(new[] { Detail.star1, Detail.star2, Detail.star3, Detail.star4, Detail.star5 }, s => s.activeSelf);
		// Saving to the gallery costs 5,000 here, exactly the coins left, so the purchase below
		// ends at 0 coins with the button replaced by the in-gallery text.
		Assert.Equal((N(5000), true, false), (Text(Detail.textGallerySave), On(Detail.buttonSaveToGallery), Detail.textInGallery.activeSelf));
		Run("press GameLevelDetail.ClickSaveToGallery");
		Assert.Equal((0, true, true, false), (Save.totalCoins, Save.levels[1].savedToGallery, Detail.textInGallery.activeSelf, Detail.buttonSaveToGallery.activeSelf));
	}

	[Fact]
	public void LevelUnlocksAtHalfPriceAfterAnAdOrForADiamondElseShowsCollectCoins()
	{
		OpenMap(s => { s.totalCoins = 15000; s.totalDiamonds = 1; });
		Run("tap LevelHolderSprite (3)");   // level 4: 30,000 coins, 15,000 after an ad
		Assert.Equal((false, true, true), (On(Detail.buttonUnlockCoins), On(Detail.buttonUnlockVideo), On(Detail.buttonUnlockDiamonds)));
		Assert.Contains("resource Sink 15000 coins (continuity:unlockLevelHalf)", Run("press GameLevelDetail.ClickUnlockHalfPrice"));
		// The ad path charges half of 30,000, which is all 15,000 coins, and leaves the diamond
		// for the next level.
		Assert.Equal((0, 1, false, true), (Save.totalCoins, Save.totalDiamonds, Save.levels[3].locked, Detail.panelPlay.activeSelf));

		Run("press GameLevelDetail.ClickBackToGame", "tap LevelHolderSprite (2)");   // level 3, with only the diamond
		// At 0 coins even the half price is out of reach, so only the diamond button is on.
		Assert.Equal((true, false, false, true), (Detail.panelPurchase.activeSelf, On(Detail.buttonUnlockCoins), On(Detail.buttonUnlockVideo), On(Detail.buttonUnlockDiamonds)));
		Run("press GameLevelDetail.ClickUnlockDiamonds");
		Assert.Equal((0, false, true), (Save.totalDiamonds, Save.levels[2].locked, Detail.panelPlay.activeSelf));

		Run("press GameLevelDetail.ClickBackToGame", "tap LevelHolderSprite (4)");   // level 5, nothing to pay with
		// With neither coins nor diamonds the no-coins panel replaces the purchase panel, showing
		// level 5's 40,000 price, and the level stays locked.
		Assert.Equal((false, true, N(40000)), (Detail.panelPurchase.activeSelf, Detail.panelNoCoins.activeSelf, Text(Detail.textCostLarge)));
		Assert.True(Save.levels[4].locked);
	}

	[Fact]
	public void PlayButtonsOpenOnceMasteryOneOrTwoIsDone()
	{
		OpenMap(s => { s.levels[0].masteries[0].completed = true; s.levels[1].locked = false; s.levels[1].masteries[1].completed = true; });
		// Level 1 has mastery 1 done and level 2 mastery 2; either one opens the other modes, and
		// each shows only the star of its own finished mastery.
		foreach (var (holder, star) in new[] { ("LevelHolderSprite", 0), ("LevelHolderSprite (1)", 1) })
		{
			Run("press GameLevelDetail.ClickBackToGame", "tap " + holder);
			Assert.Equal((true, true, true), (On(Detail.buttonPlayInsane), On(Detail.buttonPlayFlip), On(Detail.buttonPlayRotate)));
			var stars = new[] { Detail.star1, Detail.star2, Detail.star3, Detail.star4, Detail.star5 };
			Assert.Equal(Enumerable.Range(0, 5).Select(i => i == star), stars.Select(s => s.activeSelf));
		}
		// The detail still open is level 2's, so the scene starts as currentScene 1, since scenes
		// count from 0, with mastery 4.
		Run("press GameLevelDetail.ClickPlay 4");
		Assert.Equal((1, 4, true), (Core.modelHiddenScenes.currentScene, Core.modelHiddenScenes.currentMastery, Core.goGameHolder.activeSelf));
	}

	[Fact]
	public void DailyChestExplainsItselfThenPaysCoinsByLevelsUnlocked()
	{
		// lastDailyReward 0 makes the chest due; with levels 2 to 5 unlocked, five levels count
		// towards the reward.
		OpenMap(s => { s.lastDailyReward = 0; for (int i = 1; i < 5; i++) s.levels[i].locked = false; });
		var chest = Menu.goDailyChest;
		Assert.Equal((true, true, false), (chest.gameObject.activeSelf, chest.panelExplanation.activeSelf, chest.panelWaiting.activeSelf));
		Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT_DAILY_CHEST, Core.gameState);
		Run("press GameDailyChest.ClickOpenChest");
		Assert.Equal((false, false, false), (chest.panelExplanation.activeSelf, On(chest.goChest), chest.panelReward.activeSelf));
		// The chest opens over time, so the reward panel is waited for for up to 4 s.
		Assert.True(Scenes.RunUntil(() => chest.panelReward.activeSelf, 4));
		Assert.InRange(Save.totalCoins, 20000, 30000 * 2);   // 10000 x (5 unlocked - 1), times 1 to 3, halved
		Assert.Equal((N(Save.totalCoins), Day()), (Text(chest.goRewardCoinsText), Save.lastDailyReward));
		// Taking the chest schedules a reminder one day ahead.
		Assert.Contains(NotificationManager.Scheduled, n => n.title == "Daily Chest" && n.delay == TimeSpan.FromDays(1));
		Run("press GameDailyChest.ClickBackToGame");
		Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT, Core.gameState);
	}

	[Theory]
	[InlineData(-1, true)]
	[InlineData(0, false)]
	public void DailyChestIsDueOnlyAfterTheDayItWasTaken(int takenDaysAgo, bool due)
	{
		OpenMap(s => s.lastDailyReward = Day(takenDaysAgo));
		var chest = Menu.goDailyChest;
		Assert.Equal(due, chest.gameObject.activeSelf);
		// A chest taken on an earlier day shows the waiting panel, not the explanation that the
		// test above sees with lastDailyReward 0.
		if (due) Assert.Equal((true, false), (chest.panelWaiting.activeSelf, chest.panelExplanation.activeSelf));
	}

	[Fact]
	public void GateOpensWithFortyStarsOnItsMap()
	{
		OpenMap(s => Stars(s, 1, 40));
		Run(TopOfMap1);
		var gate = Core.gameConfig.mapLocks[0].GetComponent<MapLock>();
		// 40 stars on map 1, eight levels of five masteries, meet the gate's target.
		Assert.Equal((true, "40 / 40"), (gate.progressPanel.activeSelf, Text(gate.lockText)));
		Run("tap MapLockSprite");
		Assert.Equal((true, false, false), (Save.mapsUnlocked[0], gate.progressPanel.activeSelf, Menu.goMapLockedPanel.gameObject.activeSelf));
		// The opened gate is already in the stored save right after the tap, not only in memory.
		Assert.True(JsonUtility.FromJson<GamePersistence>(PlayerPrefs.GetString("GameSave")).mapsUnlocked[0]);
		// The lock sprite switches to the opened one after an animation, waited for for up to 4 s.
		Assert.True(Scenes.RunUntil(() => gate.lockImage.GetComponent<SpriteRenderer>().sprite == gate.lockOpened, 4));
	}

	[Fact]
	public void SuperChestOpensWithSixtyStarsForCoinsAndDiamonds()
	{
		OpenMap(s => { Stars(s, 1, 60); s.lastDailyReward = Day(-1); });
		Run("key escape", Down);   // the daily chest left for later
		var chest = Core.gameConfig.superChests[0].GetComponent<SuperChest>();
		// 60 stars fill twelve levels of map 1, the chest's target.
		Assert.Equal("60 / 60", Text(chest.chestText));
		Run("tap SuperChestSprite");
		Assert.True(Save.superChestsUnlocked[0]);
		Assert.True(Scenes.RunUntil(() => chest.resultsPanel.activeSelf, 4));
		Assert.InRange(Save.totalCoins, 30000 * 11, 50000 * 11);   // 10000 x (12 unlocked - 1), times 3 to 5
		Assert.InRange(Save.totalDiamonds, 1, 2);
		Assert.Equal(("+" + N(Save.totalCoins), "+" + Save.totalDiamonds), (Text(chest.coinsText), Text(chest.diamondsText)));
		Assert.Equal(Day(-1), JsonUtility.FromJson<GamePersistence>(PlayerPrefs.GetString("GameSave")).lastDailyReward);   // the daily chest is still due
		// the opened chest pays once
		var paid = (Save.totalCoins, Save.totalDiamonds);
		// A tap after the chest has opened, given time to play out, must change neither amount.
		Run("wait 1", "tap SuperChestSprite", "wait 5");
		Assert.Equal(paid, (Save.totalCoins, Save.totalDiamonds));
	}

	[Fact]
	public void GatesAndChestsCountOnlyTheStarsOfTheirOwnMap()
	{
		OpenMap(s => { Stars(s, 1, 39); Stars(s, 2, 21); });
		Run(TopOfMap1);
		var gate = Core.gameConfig.mapLocks[0].GetComponent<MapLock>();
		var chest = Core.gameConfig.superChests[0].GetComponent<SuperChest>();
		// Map 2's 21 stars are not counted: both targets see only map 1's 39.
		Assert.Equal(("39 / 40", "39 / 60"), (Text(gate.lockText), Text(chest.chestText)));
		Run("tap MapLockSprite");
		var dialog = Menu.goMapLockedPanel;
		Assert.Equal((GameSettings.GAME_STATE_LEVEL_SELECT_MAP_UNLOCK, true, false), (Core.gameState, dialog.lockedPanel.activeSelf, Save.mapsUnlocked[0]));
		// The shortfall is the target less this map's stars: 40 − 39 = 1 for the gate, and below
		// 60 − 39 = 21 for the chest.
		Assert.Equal("You need to collect 1 more stars on this map to unlock the gate!", Text(dialog.textLocked));
		Run("press MapLockedPanel.ClickBackToGame", "tap SuperChestSprite");
		var chestDialog = Menu.goSuperChestPanel;
		Assert.Equal((GameSettings.GAME_STATE_LEVEL_SELECT_SUPER_CHEST, false), (Core.gameState, Save.superChestsUnlocked[0]));
		Assert.Equal("You need to collect 21 more stars on this map to unlock the chest!", Text(chestDialog.textLocked));
		Run("press SuperChestPanel.ClickBackToGame");
		Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT, Core.gameState);
	}

	[Fact]
	public void MapArtDownloadsIntoTheCacheServesTheNextStartAndIsPurged()
	{
		OpenMap(s => Stars(s, 1, 40), Cdn);
		Run(Down, Down);   // into map 2, map 1's gate still in sight
		var panel = Menu.goLoadingPanel;
		// bundleState[1] is map 2's state: it is 1 while the download runs and 2 once loaded. Here
		// the gate is still shut, so the panel shows the locked part, not the download offer.
		Assert.Equal((2, true, true, false, "Unlit/GreyScale"), (Core.currentMap, panel.gameObject.activeSelf, panel.disabledPanel.activeSelf, panel.downloadPanel.activeSelf, Shader(LevelMap(2))));
		// With 40 stars the tap opens the gate, and the same panel turns to the download offer.
		Run("tap MapLockSprite");
		Assert.Equal((false, true), (panel.disabledPanel.activeSelf, panel.downloadPanel.activeSelf));
		Run("press MapNotLoadedPanel.ClickLoadLevel");
		Assert.Equal((false, true, 1), (panel.downloadPanel.activeSelf, panel.progressPanel.activeSelf, Core.bundleState[1]));
		Assert.True(Fetched(() => Core.bundleState[1] == 2 && !panel.gameObject.activeSelf));
		Assert.Equal(1f, panel.sliderProgress.value);
		Assert.Equal(("Sprites/Default", "Sprites/Default"), (Shader(LevelMap(2)), Shader(Holder(20).gameObject)));
		// Two files: map 2's set and icon bundles, the two downloads named in the failure test's
		// log.
		Assert.Equal(2, Directory.GetFiles(Cache).Length);
		Assert.DoesNotContain("can't be loaded", Log.ToString());   // each downloaded bundle is the one kept

		// The restart finds both versions in the cache, so map 2 is loaded at once without a
		// fetch.
		Start(Cdn, debug: true);
		Assert.Equal((2, "Sprites/Default"), (Core.bundleState[1], Shader(LevelMap(2))));
		// Debug action 6 empties the bundle cache and unloads the downloaded art: map 2 goes back
		// to grey with state 0, while map 1 keeps state 2 and its colour.
		Run("press TitleModel.ClickPlay", "press GameMenuModel.DebugThing 6");
		Assert.False(Directory.Exists(Cache) && Directory.EnumerateFiles(Cache).Any());
		Assert.Equal((2, 0, "Sprites/Default", "Unlit/GreyScale"), (Core.bundleState[0], Core.bundleState[1], Shader(LevelMap(1)), Shader(LevelMap(2))));

		// a purge once both downloads have written their files, before their requests complete: the map still loads
		Run(Down, Down, "press MapNotLoadedPanel.ClickLoadLevel");
		// No frames run while spinning, so the requests cannot complete: both cache files are
		// written but their bundles are not loaded yet when the purge runs.
		Assert.True(SpinWait.SpinUntil(() => Directory.GetFiles(Cache).Count(f => !f.EndsWith(".part")) == 2, 10000));
		Run("press GameMenuModel.DebugThing 6");
		Assert.True(Fetched(() => Core.bundleState[1] == 2));
		Assert.Equal("Sprites/Default", Shader(LevelMap(2)));
		// The purge kept the files of requests still in flight, so loading them found no missing
		// archive.
		Assert.DoesNotContain("Unable to open", Log.ToString());
	}

	[Fact]
	public void MapArtDownloadThatFailsLogsTheErrorAndLeavesTheMapGrey()
	{
		OpenMap(s => { Stars(s, 1, 40); s.mapsUnlocked[0] = true; }, "file:///nonexistent-cdn/");
		Run(Down, Down, "press MapNotLoadedPanel.ClickLoadLevel");
		// Both of map 2's downloads fail, each logging its own error.
		Assert.True(Fetched(() => Log.ToString().Contains("Unable to download set[2]: Cannot connect to destination host")));
		Assert.Contains("Unable to download icon[2]: Cannot connect to destination host", Log.ToString());
		Run("wait 0.5");
		Assert.NotEqual(2, Core.bundleState[1]);
		Assert.Equal(("Unlit/GreyScale", "Unlit/GreyScale"), (Shader(LevelMap(2)), Shader(Holder(20).gameObject)));
		// A failed request writes nothing into the cache.
		Assert.False(Directory.Exists(Cache) && Directory.EnumerateFiles(Cache).Any());

		// the set arrives but not its icons: the map is marked loaded and the debug purge still clears it
		string cdn = Directory.CreateDirectory(Path.Combine(Data, "cdn")).FullName;
		// Only the set bundle is copied into a folder of its own, so the icon download fails while
		// the set succeeds.
		File.Copy(Path.Combine(new Uri(Cdn).LocalPath, "fairywonderlandset2"), Path.Combine(cdn, "fairywonderlandset2"));
		OpenMap(s => { Stars(s, 1, 40); s.mapsUnlocked[0] = true; }, "file://" + cdn + "/", debug: true);
		Run(Down, Down, "press MapNotLoadedPanel.ClickLoadLevel");
		Assert.True(Fetched(() => Core.bundleState[1] == 2));
		Run("press GameMenuModel.DebugThing 6");
		Assert.Equal(0, Core.bundleState[1]);
	}

	[Fact]
	public void ScrollStopsAtBothEndsWithTheirMapsAndADragOpensNoLevel()
	{
		OpenMap();
		var config = Core.gameConfig;
		// The press lands on level 1 and moves 25 px up, past the tap threshold: it scrolls
		// instead, and the holder stays at its top limit.
		Run("drag 540 135 540 160");   // a press on level 1 that moved past the threshold: a drag, pinned at the top
		Assert.Equal((config.mapMaxY, 1, "Map 1:", false), (config.goMapHolder.transform.position.y, Core.currentMap, Text(Menu.textCurrentMap), Detail.gameObject.activeSelf));
		// Eleven full drags down are enough to reach the bottom limit and map 5; eleven up bring
		// it back to the top.
		for (int i = 0; i < 11; i++) Run(Down);
		Assert.Equal((config.mapMinY, 5, "Map 5:"), (config.goMapHolder.transform.position.y, Core.currentMap, Text(Menu.textCurrentMap)));
		for (int i = 0; i < 11; i++) Run("drag 540 0 540 1800");
		Assert.Equal((config.mapMaxY, 1, "Map 1:"), (config.goMapHolder.transform.position.y, Core.currentMap, Text(Menu.textCurrentMap)));
		// A 15 px move counts as a tap while the 25 px one above was a drag, so the threshold lies
		// between them.
		Run("drag 540 135 540 150");   // within the threshold: still a tap
		Assert.True(Detail.gameObject.activeSelf);
	}

	[Fact]
	public void MapPauseSetsVolumesMessagesShowLikeOpensFacebookAndBackGoesToTitle()
	{
		OpenMap(s => s.buttonFacebookRevealed = true);
		Run("press GameMenuModel.ClickPause");
		Assert.Equal((GameSettings.GAME_STATE_LEVEL_SELECT_PAUSED, true), (Core.gameState, Menu.goPausePanel.gameObject.activeSelf));
		// Each slider sets its volume both in the save and on the playing sources, music track 0
		// and sound effect 5.
		Run("slide sliderBG 0.3", "slide sliderFX 0.2");
		Assert.Equal((0.3f, 0.2f, 0.3f, 0.2f), (Save.volumeBG, Save.volumeFX, Core.gameConfig.bgMusics[0].volume, Core.soundEffects[5].volume));
		Run("press GameMenuPausePanel.ClickContinue");
		Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT, Core.gameState);
		// paused again while the panel still fades out: it fades back in and stays
		Run("press GameMenuModel.ClickPause", "wait 1");
		Assert.Equal((GameSettings.GAME_STATE_LEVEL_SELECT_PAUSED, true, 1f), (Core.gameState, Menu.goPausePanel.gameObject.activeSelf, Menu.goPausePanel.GetComponent<CanvasGroup>().alpha));
		Run("press GameMenuPausePanel.ClickContinue", "wait 0.6");

		Assert.Contains("OpenURL: https://www.facebook.com/ExampleGamePage/", Run("press GameMenuModel.ClickLike"));
		// An offer completed for 3 diamonds is announced with the message panel.
		Run("offerwall 3");
		Assert.Equal((true, "You have received 3 diamonds for completing an offer!"), (Menu.goMessagePanel.gameObject.activeSelf, Text(Menu.goMessagePanel.messageText)));
		Run("press GameGeneralMessagePanel.ClickContinue", "wait 0.6");
		Assert.False(Menu.goMessagePanel.gameObject.activeSelf);

		// Leaving the map turns the map canvas and map holder off and the title canvas on.
		Run("press GameMenuModel.ClickBackToMenu", "wait 0.6");
		Assert.Equal((GameSettings.GAME_STATE_MAIN_MENU, true, false, false), (Core.gameState, Core.goTitleCanvas.activeSelf, Core.goMapCanvas.activeSelf, Core.gameConfig.goMapHolder.activeSelf));
	}

	[Theory]
	[InlineData("ClickYes")]
	[InlineData("ClickBackToGame")]
	public void ReviewRequestAfterTheTenthLevelOpensTheStoreOrRemembersNo(string answer)
	{
		// Nine completed levels and the tutorials marked as shown mean the next win is the tenth,
		// with no tutorial in between.
		OpenMap(s => { s.levelsCompleted = 9; s.backToMapTutorialShown = true; s.tutorialsShown[0] = true; }, debug: true);
		// Level 1 is played and ended through debug action 2 and the win screen, and going back to
		// the map brings up the review request.
		Run("tap LevelHolderSprite", "press GameLevelDetail.ClickPlay 1", "press HiddenScenesGameLogic.DebugThing 2", "wait 1.5",
			"press HiddenScenesGameLogic.ContinueWin", "press HiddenScenesGameLogic.BackToMap");
		Assert.Equal((GameSettings.GAME_STATE_LEVEL_SELECT_REVIEW_REQUEST, true), (Core.gameState, Menu.goReviewRequestPanel.gameObject.activeSelf));
		var said = Run("press ReviewRequestPanel." + answer);
		bool yes = answer == "ClickYes";
		Assert.Equal(yes, said.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.mivinix.hiddenscenes.fairypuzzleadventure"));
		var saved = JsonUtility.FromJson<GamePersistence>(PlayerPrefs.GetString("GameSave"));
		// Yes stores secondReviewAsked and the back button reviewRefused, each in the saved game,
		// and both return to the map.
		Assert.Equal((yes, !yes, GameSettings.GAME_STATE_LEVEL_SELECT), (saved.secondReviewAsked, saved.reviewRefused, Core.gameState));
	}
}
