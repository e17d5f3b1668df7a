/*
 * Drives the game end to end through Run commands (press, tap, wait, key, drag, slide, show, save,
 * draw, offerwall) and checks Core.gameState, Save fields, active UI objects and the log text that
 * Run returns. Every test calls Start first. Some set Save flags, call SaveLoad.Save and Start
 * again, so the flags come back from the saved game. ToMap or the classic-mode presses then bring
 * the game to the screen under test. Solve wins a level by swapping pieces and is shared by the
 * tests that need a completed level before returning to the map or classic grid.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class ModesTests : GameTest
{
	/// <summary>
	/// Reads the TMP_Text on the object, so assertions compare the exact string shown, including
	/// thousands separators such as "2,000".
	/// </summary>
	static string Text(GameObject go) => go.GetComponent<TMP_Text>().text;
	ClassicModeModel Classic => Core.modelClassicMode;
	HiddenScenesGameLogic Game => Core.modelHiddenScenes;
	/// <summary>
	/// Evaluated anew on each access, so it sees the positions after every swap. Objects with
	/// pieceId 0 or below are left out of both the solving loop and the per-row count.
	/// </summary>
	HiddenScenesPiece[] Pieces => Object.FindObjectsOfType<HiddenScenesPiece>().Where(p => p.pieceId > 0).ToArray();

	// Play pressed, then each piece out of place tapped and swapped with the one in its slot, as a player would.
	void Solve()
	{
		Run("press HiddenScenesGameLogic.PlayClicked", "wait 2.5");
		// Each pass finds the first misplaced piece p, then taps the piece sitting in p's home
		// slot (pieceSlot == p.pieceId), which swaps them. Example: p has id 3 and sits in slot 5,
		// so the piece in slot 3 is tapped and p ends in slot 3. Every swap places one piece for
		// good, so the loop ends once none are misplaced. The limit of 100 stops it if taps don't
		// swap.
		for (int i = 0; i < 100 && Pieces.FirstOrDefault(x => x.pieceSlot != x.pieceId) is var p && p != null; i++)
			Run("tap " + p.name, "tap " + Pieces.First(x => x.pieceSlot == p.pieceId).name, "wait 0.6");
	}

	[Fact]
	public void ClassicStepsPlayPauseAndBackToTitle()
	{
		Start();
		// Marks all five tutorials as seen, so no tutorial panel opens over the classic screens.
		Save.tutorialsShown = new[] { true, true, true, true, true };
		Run("press GameCore.ClickClassicMode", "wait 1");
		Assert.Equal(GameSettings.GAME_STATE_CLASSIC_MODE_STEP_1, Core.gameState);
		Assert.Equal("Step 1: Choose your gameplay", Text(Classic.textStep));
		Run("press ClassicModeModel.ClickChooseMode 0");
		Assert.Equal("Step 2: Choose your puzzle size", Text(Classic.textStep));
		Assert.True(Classic.panelSizeSelection.activeSelf);
		Run("press ClassicModeModel.ClickReset");
		Assert.True(Classic.panelModeSelection.activeSelf);
		Run("press ClassicModeModel.ClickChooseMode 0", "press ClassicModeModel.ClickChooseSize 0");
		Assert.Equal(GameSettings.GAME_STATE_CLASSIC_MODE_STEP_3, Core.gameState);
		Assert.True(Core.gameConfig.goClassicModeLevelHolder.activeInHierarchy);
		// Before any win, level 1 is reported with no stars and a grey picture. After the solve
		// below, the same holder must show one star and a picture without "grey".
		Assert.Contains(": level 1, stars 0, picture grey", Run("show"));

		Run("tap ClassicModeLevelHolder(Clone)#1", "wait 1");
		Assert.True(Classic.goDetailPanel.panelPlay.activeInHierarchy);
		Run("press ClassicModeLevelDetail.ClickPlay", "wait 1.2");
		// Mode 0 with size 0 opens scene 0 at mastery 1, matching the first row of the mastery
		// table in the next test.
		Assert.Equal((0, 1, true), (Game.currentScene, Game.currentMastery, Core.goGameHolder.activeSelf));
		Solve();
		Run("wait 3", "press HiddenScenesGameLogic.ContinueWin", "wait 1", "press HiddenScenesGameLogic.BackToMap", "wait 1");
		Assert.True(Save.levels[0].masteries[0].completed);
		Assert.True(Core.goClassicCanvas.activeSelf);
		Assert.Equal(GameSettings.GAME_STATE_CLASSIC_MODE_STEP_3, Core.gameState);
		// The negative lookahead (?! grey) fails if the picture is still reported grey after
		// completion.
		Assert.Matches("ClassicModeLevelHolder.*: level 1, stars 1, picture(?! grey)", Run("show"));

		Run("press ClassicModeModel.ClickPause");
		Assert.Equal((GameSettings.GAME_STATE_CLASSIC_MODE_PAUSED, true), (Core.gameState, Classic.goPausePanel.gameObject.activeSelf));
		Run("press ClassicPausePanel.ClickContinue", "wait 1");
		// ClickContinue must restore step 3 and hide the pause panel together.
		Assert.Equal((GameSettings.GAME_STATE_CLASSIC_MODE_STEP_3, false), (Core.gameState, Classic.goPausePanel.gameObject.activeSelf));
		Run("press ClassicModeModel.ClickBackToMenu", "wait 1");
		Assert.Equal((GameSettings.GAME_STATE_MAIN_MENU, true, false), (Core.gameState, Core.goTitleCanvas.activeSelf, Core.goClassicCanvas.activeSelf));
	}

	// swap tiny/small/medium -> masteries 1/2/3 with 4/6/8 pieces a row; flip -> 4, rotate -> 5, with no size step
	[Fact]
	public void ClassicModeAndSizeChooseTheMastery()
	{
		Start();
		Save.tutorialsShown = new[] { true, true, true, true, true };
		Run("press GameCore.ClickClassicMode", "wait 1");
		// Each tuple is (mode, size, expected mastery, pieces per row). A size of -1 marks modes
		// that skip the size step and go straight to step 3.
		foreach (var (mode, size, mastery, perRow) in new[] { (0, 0, 1, 4), (0, 1, 2, 6), (0, 2, 3, 8), (1, -1, 4, 6), (2, -1, 5, 6) })
		{
			Run("press ClassicModeModel.ClickChooseMode " + mode);
			Assert.Equal(size < 0 ? GameSettings.GAME_STATE_CLASSIC_MODE_STEP_3 : GameSettings.GAME_STATE_CLASSIC_MODE_STEP_2, Core.gameState);
			if (size >= 0) Run("press ClassicModeModel.ClickChooseSize " + size);
			Run("tap ClassicModeLevelHolder(Clone)#1", "press ClassicModeLevelDetail.ClickPlay", "wait 1.2");
			Assert.Equal(mastery, Game.currentMastery);
			// Pieces in one column share an x position, so counting distinct x values (rounded to
			// hundredths) gives the number of pieces in a row, e.g. 4 for mastery 1.
			Assert.Equal(perRow, Pieces.Select(p => Mathf.Round(p.transform.position.x * 100)).Distinct().Count());
			// Ending the game from its pause menu returns to step 1, so the next tuple starts
			// again from the mode choice.
			Run("press HiddenScenesGameLogic.PlayClicked", "wait 2.5", "press HiddenScenesGameLogic.ClickPause", "press HiddenScenesGameLogic.ClickEndGame", "wait 1");
			Assert.Equal(GameSettings.GAME_STATE_CLASSIC_MODE_STEP_1, Core.gameState);
		}
	}

	// a locked classic scene costs 1000 x index coins, half after a rewarded ad, or 1 diamond; with too little, the "not enough" panel
	[Fact]
	public void ClassicUnlockByCoinsAdDiamondOrNotEnough()
	{
		Start();
		Run("press GameCore.ClickClassicMode", "press ClassicModeModel.ClickChooseMode 1");
		var d = Classic.goDetailPanel;
		bool On(GameObject b) => b.GetComponent<UnityEngine.UI.Button>().interactable;
		// Holder #3 is Save.levels[2], costing 1000 × 2 = 2000. With 999 coins even the half price
		// of 1000 can't be paid, so only the not-enough panel shows.
		Save.totalCoins = 999;
		Run("tap ClassicModeLevelHolder(Clone)#3");
		Assert.Equal((true, false, "2,000"), (d.panelNoCoins.activeSelf, d.panelPurchase.activeSelf, Text(d.textCostLarge)));
		Run("press ClassicModeLevelDetail.ClickBackToGame", "wait 1");

		Save.totalCoins = 1000;
		Run("tap ClassicModeLevelHolder(Clone)#3");
		// With exactly 1000 coins, only the half-price video button is usable. The 2000 coin price
		// is out of reach, and no diamonds are held.
		Assert.Equal((true, false, true, false), (d.panelPurchase.activeSelf, On(d.buttonUnlockCoins), On(d.buttonUnlockVideo), On(d.buttonUnlockDiamonds)));
		Assert.Equal(("2,000", "1,000"), (Text(d.textUnlockCoins), Text(d.textUnlockVideo)));
		// Paying half after the ad takes the 1000 coins down to 0 and opens the play panel
		// straight away.
		Assert.Contains("resource Sink 1000 coins (continuity:unlockLevelHalf)", Run("press ClassicModeLevelDetail.ClickUnlockHalfPrice"));
		Assert.Equal((0, false, true), (Save.totalCoins, Save.levels[2].locked, d.panelPlay.activeSelf));
		Run("press ClassicModeLevelDetail.ClickBackToGame", "wait 1");

		Save.totalCoins = 3000;
		// Holder #4 is Save.levels[3] at 1000 × 3 = 3000, so exactly 3000 coins unlocks it and
		// leaves 0.
		Run("tap ClassicModeLevelHolder(Clone)#4", "press ClassicModeLevelDetail.ClickUnlockCoins");
		Assert.Equal((0, false), (Save.totalCoins, Save.levels[3].locked));
		Run("press ClassicModeLevelDetail.ClickBackToGame", "wait 1");

		Save.totalDiamonds = 1;
		Run("tap ClassicModeLevelHolder(Clone)#5");
		// Holder #5 would cost 4000 coins or 2000 after the ad. With 0 coins only the
		// single-diamond button stays usable.
		Assert.Equal((false, false, true), (On(d.buttonUnlockCoins), On(d.buttonUnlockVideo), On(d.buttonUnlockDiamonds)));
		Run("press ClassicModeLevelDetail.ClickUnlockDiamonds");
		Assert.Equal((0, 0, false), (Save.totalDiamonds, Save.totalCoins, Save.levels[4].locked));
		// Unlocking does not complete the level, so it still shows no stars and a grey picture.
		Assert.Contains(": level 5, stars 0, picture grey", Run("show"));
	}

	[Fact]
	public void GalleryBrowseSaveGridAndBack()
	{
		Start();
		var g = Core.modelGallery;
		// 5000 is exactly the gallery save price, so after saving the coins must be 0.
		Save.totalCoins = 5000;
		Run("press GameCore.ClickClassicMode", "press ClassicModeModel.ClickGallery", "wait 1");
		// The gallery opens on image 1 of 100 with no left button, since there is nothing before
		// it.
		Assert.Equal((GameSettings.GAME_STATE_GALLERY, "1 of 100", false), (Core.gameState, Text(g.textCurrentImage), g.buttonLeft.activeSelf));
		Assert.True(g.goNotSavedPanel.activeSelf && g.buttonSaveToGallery.GetComponent<UnityEngine.UI.Button>().interactable);
		Run("press GalleryModel.ClickRight");
		// Image 2 belongs to a level that is still locked, so it shows the locked panel instead of
		// the not-saved panel.
		Assert.Equal(("2 of 100", true, false), (Text(g.textCurrentImage), g.goLockedPanel.activeSelf, g.goNotSavedPanel.activeSelf));
		Run("press GalleryModel.ClickLeft", "press GalleryModel.ClickSaveToGallery", "wait 1.5");
		Assert.Equal((0, true), (Save.totalCoins, Save.levels[0].savedToGallery));
		Assert.Equal((false, false, false), (g.goNotSavedPanel.activeSelf, g.goLockedPanel.activeSelf, g.fadePanel.activeSelf));
		// Saving makes picture 0 the shown background.
		Assert.Contains("background picture 0, live effects: ", Run("show"));

		Run("press GalleryModel.ClickGallery", "wait 1");
		Assert.Equal((GameSettings.GAME_STATE_GALLERY_SELECT, true), (Core.gameState, g.galleryPanel.gameObject.activeSelf));
		Run("tap GalleryItemHolder(Clone)#2", "wait 1");
		// Picking the second grid item opens image 2 in the single view, closes the grid and keeps
		// the locked state.
		Assert.Equal(("2 of 100", true, false), (Text(g.textCurrentImage), g.goLockedPanel.activeSelf, g.galleryPanel.gameObject.activeSelf));
		Run("press GalleryModel.ClickBackToMap", "wait 1");
		Assert.Equal((GameSettings.GAME_STATE_CLASSIC_MODE_STEP_1, true, false), (Core.gameState, Core.goClassicCanvas.activeSelf, Core.goGalleryCanvas.activeSelf));
	}

	// saving a scene to the gallery costs 5000 coins: below that its button is off, in the gallery and in the classic detail
	[Fact]
	public void GallerySaveRefusedWithoutEnoughCoins()
	{
		Start();
		// One coin short of the 5000 price.
		Save.totalCoins = 4999;
		Run("press GameCore.ClickClassicMode", "press ClassicModeModel.ClickChooseMode 1", "tap ClassicModeLevelHolder(Clone)#1");
		Assert.False(Classic.goDetailPanel.buttonSaveToGallery.GetComponent<UnityEngine.UI.Button>().interactable);
		// pressed as its button, the disabled save is refused and the coins stay
		Assert.Contains("buttonSaveToGallery is disabled", Run("press ClassicModeLevelDetail.ClickSaveToGallery"));
		Assert.Equal((4999, false), (Save.totalCoins, Save.levels[0].savedToGallery));
		Run("press ClassicModeModel.ClickGallery", "wait 1");
		// The gallery also shows image 1 as unsaved with a disabled save button, matching the
		// classic detail.
		Assert.True(Core.modelGallery.goNotSavedPanel.activeSelf);
		Assert.False(Core.modelGallery.buttonSaveToGallery.GetComponent<UnityEngine.UI.Button>().interactable);
	}

	void ToMap()
	{
		// With first play already clicked and today's yyyyMMdd as the last daily reward, ClickPlay
		// lands on the map instead of the daily chest.
		Save.firstPlayClicked = true;
		Save.lastDailyReward = int.Parse(System.DateTime.Now.ToString("yyyyMMdd"));
		Run("press TitleModel.ClickPlay", "wait 1");
		Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT, Core.gameState);
	}

	[Fact]
	public void ShopUnpaidPurchaseTransferOfferwallAndClose()
	{
		Start();
		Save.buttonShopRevealed = true;   // a save where the shop button was revealed
		SaveLoad.Save();
		// The second Start loads the save written just above, so the shop button comes back
		// revealed.
		Start();
		ToMap();
		Save.totalDiamonds = 3;
		Run("press GameMenuModel.ClickOpenShop", "wait 1");
		Assert.Equal((GameSettings.GAME_STATE_LEVEL_SELECT_SHOP, true, "Purchase Diamonds"), (Core.gameState, Core.goShopCanvas.activeSelf, Text(Core.goShop.textTitle)));
		// Without a paid purchase the product fails. The warning is logged, the fail panel opens
		// and the 3 diamonds stay.
		Assert.Contains("error Warning Failed to Purchase: diamonds10", Run("press GameShopPanel.PurchaseProduct diamonds10", "wait 1"));
		var r = Core.goPurchaseResultPanel;
		Assert.Equal((GameSettings.GAME_STATE_LEVEL_SELECT_PURCHASE_RESULT, true, false, 3), (Core.gameState, r.failPanel.activeInHierarchy, r.successPanel.activeSelf, Save.totalDiamonds));
		// The support link is a mailto URL whose body carries the failure text, URL-escaped with
		// %20. Following it also closes the shop and returns to the map.
		Assert.Matches("OpenURL: mailto:support@gamestudio.example.*Failed%20to%20Purchase", Run("press PurchaseResultPanel.ClickEmailUs", "wait 1"));
		Assert.Equal((GameSettings.GAME_STATE_LEVEL_SELECT, false), (Core.gameState, Core.goShopCanvas.activeSelf));

		// one level open: the n-th diamond is worth 10000 x (open levels + n - 1) coins
		Run("press GameCore.NeedCoins", "slide sliderDiamonds 2");
		// Moving 2 diamonds: 10000 × (1 + 1 − 1) + 10000 × (1 + 2 − 1) = 10000 + 20000 = 30000
		// coins.
		Assert.Equal(("Purchase Coins", "2", "30000"), (Text(Core.goShop.textTitle), Text(Core.goShop.textDiamonds), Text(Core.goShop.textCoins)));
		Run("press GameShopPanel.DoTransfer");
		// The transfer leaves 3 − 2 = 1 diamond and credits the 30000 coins.
		Assert.Equal((1, 30000), (Save.totalDiamonds, Save.totalCoins));
		Assert.Contains("design Offers:Offerwall:Start", Run("press GameShopPanel.ClickOffer"));
		Run("offerwall 5");
		// The offerwall reward of 5 adds to the 1 left: 6.
		Assert.Equal(6, Save.totalDiamonds);
		Assert.Equal("You have received 5 diamonds for completing an offer!", Text(Core.modelMenu.goMessagePanel.messageText));
		Run("press GameShopPanel.ClickBackToGame", "wait 1.5");
		Assert.Equal((GameSettings.GAME_STATE_LEVEL_SELECT, false), (Core.gameState, Core.goShopCanvas.activeSelf));

		// from classic, the result returns to the classic grid, which takes taps again
		Run("press GameMenuModel.ClickBackToMenu", "wait 1", "press GameCore.ClickClassicMode", "press ClassicModeModel.ClickChooseMode 1", "press ClassicModeModel.ClickOpenShop",
			"press GameShopPanel.PurchaseProduct diamonds10", "press PurchaseResultPanel.ClickBackToGame", "wait 1", "tap ClassicModeLevelHolder(Clone)#1");
		// After the failed purchase from classic mode, state step 3 and an open detail panel show
		// the grid took the tap.
		Assert.Equal((GameSettings.GAME_STATE_CLASSIC_MODE_STEP_3, true), (Core.gameState, Classic.goDetailPanel.gameObject.activeSelf));
	}

	// paid (only a test can make it so): diamonds added, the bigger packs remove ads, the business event logged
	[Fact]
	public void PaidPurchaseAddsDiamondsAndRemovesAds()
	{
		Start();
		Save.buttonShopRevealed = true;   // a save where the shop button was revealed
		SaveLoad.Save();
		Start();
		ToMap();
		Enhance.Purchases.TestPaid = true;
		Run("press GameMenuModel.ClickOpenShop", "press GameShopPanel.PurchaseProduct diamonds10");
		// diamonds10 adds 10 diamonds but doesn't remove ads.
		Assert.Equal((10, false), (Save.totalDiamonds, Save.adsRemoved));
		Assert.Equal("10 diamonds have been added to your stash!", Text(Core.goPurchaseResultPanel.goResultText));
		Run("press PurchaseResultPanel.ClickBackToGame", "press GameMenuModel.ClickOpenShop");
		Assert.Contains("business 199 USD (DiamondPacks:diamonds40, cart DiamondStore)", Run("press GameShopPanel.PurchaseProduct diamonds40"));
		// diamonds40 adds 40 to the 10 already held, for 50, and this pack removes ads.
		Assert.Equal((50, true, true), (Save.totalDiamonds, Save.adsRemoved, Core.goPurchaseResultPanel.successPanel.activeSelf));
	}

	[Fact]
	public void BackKeyInEachState()
	{
		Start();
		Save.tutorialsShown = new[] { true, true, true, true, true };
		(Save.firstPlayClicked, Save.lastDailyReward, Save.levelsCompleted, Save.backToMapTutorialShown) = (true, 20200101, 9, true);
		(Save.buttonGalleryRevealed, Save.buttonShopRevealed) = (true, true);
		SaveLoad.Save();
		Start();
		var m = Core.modelMenu;
		// Back checks the state before escape, presses escape, waits 1.5 seconds for transitions,
		// then checks the new state and, if given, that a panel or canvas closed.
		void Back(int from, int to, GameObject closed = null)
		{
			Assert.Equal(from, Core.gameState);
			Run("key escape", "wait 1.5");
			Assert.Equal(to, Core.gameState);
			if (closed != null) Assert.False(closed.activeSelf, closed.name + " still open");
		}
		// Escape on the title screen leaves the state unchanged.
		Back(10, 10);
		Run("press TitleModel.ClickPlay", "wait 1");
		// After ClickPlay the game sits in state 5 with the daily chest open; escape closes it and
		// goes to the map state 2.
		Back(5, 2, m.goDailyChest.gameObject);
		Run("press GameMenuModel.ClickPause");
		Back(3, 2, m.goPausePanel.gameObject);
		Run("tap LevelHolderSprite");
		Back(4, 2, m.goDetailPanel.gameObject);
		Run("press GameMenuModel.ClickOpenShop");
		Back(6, 2, Core.goShopCanvas);
		Run("press GameMenuModel.ClickGallery", "press GalleryModel.ClickGallery");
		// Escape steps back one level at a time: from the gallery grid to the single-image view,
		// then from there to the map.
		Back(9, 8, Core.modelGallery.galleryPanel.gameObject);
		Back(8, 2, Core.goGalleryCanvas);
		Run("drag 540 1700 540 100", "tap SuperChestSprite");
		Back(12, 2, m.goSuperChestPanel.gameObject);
		Run("drag 540 1000 540 600", "tap MapLockSprite");
		Back(11, 2, m.goMapLockedPanel.gameObject);

		Run("drag 540 100 540 1800", "drag 540 100 540 1800", "tap LevelHolderSprite", "press GameLevelDetail.ClickPlay 1", "wait 1.2", "press HiddenScenesGameLogic.PlayClicked", "wait 2.5");
		// Escape during play pauses, and a second escape resumes with the pause panel closed.
		Back(0, 1);
		Assert.True(Game.goPausePanel.gameObject.activeSelf);
		Back(1, 0, Game.goPausePanel.gameObject);
		// a back key held over several frames acts once
		Input.SetKey(KeyCode.Escape, true);
		Run("wait 0.2");
		Input.SetKey(KeyCode.Escape, false);
		// After a press held for 0.2 seconds the game must end paused, in state 1.
		Assert.Equal(1, Core.gameState);
		Back(1, 0, Game.goPausePanel.gameObject);
		Run("press HiddenScenesGameLogic.ClickHelp");
		// Escape in help changes nothing. Help is left only through QuitHelp.
		Back(16, 16);
		Run("press HiddenScenesGameLogic.QuitHelp");
		Solve();
		Run("wait 3", "press HiddenScenesGameLogic.ContinueWin", "wait 1", "press HiddenScenesGameLogic.BackToMap", "wait 1");
		// The first return to the map after a win opens the review request, and escape closes it
		// to the map.
		Back(13, 2, m.goReviewRequestPanel.gameObject);
		Back(2, 10, Core.goMapCanvas);
		Run("press GameCore.ClickClassicMode", "wait 1", "press ClassicModeModel.ClickGallery", "wait 1");
		// Opened from classic mode, the gallery closes to state 19 with the classic canvas still
		// shown. A second escape reaches the title, and the wood background is hidden there.
		Back(8, 19, Core.goGalleryCanvas);
		Assert.True(Core.goClassicCanvas.activeSelf);
		Back(19, 10, Core.goClassicCanvas);
		Assert.Equal((true, false), (Core.goTitleCanvas.activeSelf, Core.gameConfig.goWoodBackground.activeSelf));
	}

	[Fact]
	public void SavedProgressRestoredAtRestartAndDebugReset()
	{
		Start();
		Run("press TitleModel.ClickPlay", "wait 1.2", "press HiddenScenesTutorialPanel.ExitTutorial");
		Solve();
		Run("wait 3", "press HiddenScenesGameLogic.ContinueWin", "wait 1", "press HiddenScenesGameLogic.BackToMap", "wait 1");
		// Lowers the background music to 0.3 before restarting, to check that volume is saved and
		// applied.
		Run("press GameMenuModel.ClickPause", "slide sliderBG 0.3", "press GameMenuModel.ClosePauseMenu");
		var (coins, best) = (Save.totalCoins, Save.levels[0].masteries[0].bestScore);
		// A completed level must have left both coins and a best score to compare after the
		// restart.
		Assert.True(coins > 0 && best > 0);

		Start(debug: true);
		// The debug restart reloads the save: the coins, the one star and completed level, the
		// best score, the 0.3 volume and the first-play flag all come back.
		Assert.Equal((coins, 1, 1, best, 0.3f, true), (Save.totalCoins, Save.totalStars, Save.levelsCompleted, Save.levels[0].masteries[0].bestScore, Save.volumeBG, Save.firstPlayClicked));
		// The loaded volume is also applied to the first background track, not only stored.
		Assert.Equal(0.3f, Core.gameConfig.bgMusics[0].volume);
		Run("press TitleModel.ClickPlay", "wait 1");
		Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT_DAILY_CHEST, Core.gameState);
		Assert.Matches(@"LevelHolderSprite at \d+ \d+: level 1, stars 1, picture(?! grey)", Run("show"));

		// Debug action 3 wipes progress: coins, stars, the level's completion and the first-play
		// flag. The save command confirms coins are 0.
		Run("press GameMenuModel.DebugThing 3");
		Assert.Equal((0, 0, false, false), (Save.totalCoins, Save.totalStars, Save.levels[0].masteries[0].completed, Save.firstPlayClicked));
		Assert.Contains("totalCoins 0, ", Run("save"));
	}

	[Fact]
	public void NotificationsFourDayReplacedAtStartAndDailyChest()
	{
		Start();
		var id = Save.longTermNotificationId;
		// The first Start schedules a notification four days out, keeping its id in Save.
		Assert.Contains(Assets.SimpleAndroidNotifications.NotificationManager.Scheduled, n => n.id == id && n.delay.TotalDays == 4);
		Start();
		// The second Start cancels the earlier four-day notification by id and schedules a
		// replacement. Only one four-day entry remains, and its id is the newly saved one.
		Assert.Contains("Notification " + id + " cancelled", Log.ToString());
		var four = Assets.SimpleAndroidNotifications.NotificationManager.Scheduled.Where(n => n.delay.TotalDays == 4).ToList();
		Assert.Equal(Save.longTermNotificationId, Assert.Single(four).id);

		Save.firstPlayClicked = true;
		Save.lastDailyReward = 20200101;
		Run("press TitleModel.ClickPlay", "wait 1", "press GameDailyChest.ClickOpenChest", "wait 4");
		// Opening the chest stores today as a yyyyMMdd integer and schedules the next Daily Chest
		// notification one day out.
		Assert.Equal(int.Parse(System.DateTime.Now.ToString("yyyyMMdd")), Save.lastDailyReward);
		Assert.Contains(Assets.SimpleAndroidNotifications.NotificationManager.Scheduled, n => n.delay.TotalDays == 1 && n.title == "Daily Chest");
	}

	[Fact]
	public void AnalyticsEventsThroughTheWrappers()
	{
		Start();
		Assert.Contains("GameAnalytics: design FirstPlayFunnel:Init:Complete", Log.ToString());
		Assert.Contains("GameAnalytics: design Offers:Offerwall:Complete = 5", Run("offerwall 5"));
		Save.totalCoins = 2000;
		Run("press GameCore.ClickClassicMode", "press ClassicModeModel.ClickChooseMode 1", "tap ClassicModeLevelHolder(Clone)#3");
		var unlock = Run("press ClassicModeLevelDetail.ClickUnlockCoins");
		Assert.Contains("GameAnalytics: resource Sink 2000 coins (continuity:unlockLevel)", unlock);
		// Holder #3 is Save.levels[2], which shows up as Level_02 in the progression event.
		// Playing it in mode 1 starts mastery 4.
		Assert.Contains("GameAnalytics: progression Complete World_00:Level_02:LevelUnlock", unlock);
		Assert.Contains("GameAnalytics: progression Start World_00:Level_02:Mastery_4", Run("press ClassicModeLevelDetail.ClickPlay"));
		Run("press ClassicModeModel.ClickOpenShop");
		Assert.Contains("GameAnalytics: error Warning Failed to Purchase: diamonds10", Run("press GameShopPanel.PurchaseProduct diamonds10"));
		int mark = Log.Length;
		Start();
		// Only the part of the log written after mark is searched, so the init event from the
		// first Start doesn't count. A second Start must not log it again.
		Assert.DoesNotContain("FirstPlayFunnel:Init", Log.ToString(mark, Log.Length - mark));
	}

	[Fact]
	public void DebugPanelsMapLevelAndClassic()
	{
		Start(debug: true);
		ToMap();
		var m = Core.modelMenu;
		Run("press GameMenuModel.DebugThing 0", "press GameMenuModel.DebugThing 1", "press GameMenuModel.DebugThing 2", "press GameMenuModel.DebugThing 8", "wait 1.1");
		// Debug actions 0, 1, 2 and 8 leave 15000 coins, 1 diamond and 2 stars, with masteries 0
		// and 1 completed only on unlocked level 0.
		Assert.Equal((10000 + 5000, 1, 2), (Save.totalCoins, Save.totalDiamonds, Save.totalStars));
		Assert.Equal(new[] { 0 }, Enumerable.Range(0, 100).Where(i => Save.levels[i].masteries[0].completed && Save.levels[i].masteries[1].completed && !Save.levels[i].locked));
		Assert.True(m.buttonGallery.activeSelf && m.buttonShop.activeSelf && m.buttonFacebook.activeSelf);
		// The debug panel shows the state number, 2 on the map, and a positive FPS reading.
		Assert.Equal(("2", true), (Text(m.textGameState), int.Parse(Text(m.textFPS)) > 0));
		Run("press GameMenuModel.DebugThing 4");
		Assert.False(m.goDebugPanel.activeSelf);

		Run("tap LevelHolderSprite", "press GameLevelDetail.ClickPlay 1", "wait 1.2", "press HiddenScenesGameLogic.DebugThing 7", "wait 1.2", "press HiddenScenesGameLogic.DebugThing 4", "wait 1.2");
		// In-game debug actions 7 and 4 move play to scene 1 at mastery 2.
		Assert.Equal((1, 2), (Game.currentScene, Game.currentMastery));
		Run("press HiddenScenesGameLogic.DebugThing 0", "press HiddenScenesGameLogic.DebugThing 2", "wait 3");
		// Debug actions 0 and 2 give a score of 1000 and bring up the continue panel within 3
		// seconds.
		Assert.Equal((1000, true), (Game.score, Game.goContinuePanel.activeSelf));
		Run("press HiddenScenesGameLogic.ContinueWin", "wait 1", "press HiddenScenesGameLogic.BackToMap", "wait 1");
		Assert.Equal(6000, Save.levels[0].masteries[1].bestScore);   // the win counts for the level opened from the map

		int coins = Save.totalCoins;
		Run("press GameMenuModel.CloseMessagePanel", "press GameMenuModel.ClickBackToMenu", "wait 1", "press GameCore.ClickClassicMode", "press ClassicModeModel.DebugThing 0");
		// Classic debug action 0 adds 10000 coins to whatever was held.
		Assert.Equal(coins + 10000, Save.totalCoins);
		Run("press ClassicModeModel.DebugThing 3");
		// Classic debug action 3 resets coins and stars and leaves exactly one level unlocked.
		Assert.Equal((0, 0, 1), (Save.totalCoins, Save.totalStars, Save.levels.Count(l => !l.locked)));
	}

	[Fact]
	public void JigsawSceneBuildsItsPieces()
	{
		Start(scene: "jigsaw");
		var logic = Object.FindObjectOfType<JigsawGameLogic>();
		var pieces = logic.GetComponentsInChildren<MeshFilter>();
		// The jigsaw scene makes 25 meshes named Piece 0 to Piece 24, in child order.
		Assert.Equal(Enumerable.Range(0, 25).Select(i => "Piece " + i), pieces.Select(p => p.name));
		Assert.All(pieces, p => Assert.True(p.sharedMesh.GetTriangles(0).Length > 0));
		// No two pieces share a rounded position, so the pieces are laid out apart rather than
		// stacked.
		Assert.Equal(25, pieces.Select(p => (Mathf.Round(p.transform.position.x), Mathf.Round(p.transform.position.y))).Distinct().Count());
		Assert.True(Debug.LinesDrawn > 0);
		Assert.Contains("Add components to Piece 24", Log.ToString());
		var random = new SeededRandom();   // Park-Miller: the third value overflows 32 bits on the way
		// From seed 1 each value is the previous one × 16807 mod 2^31 − 1. The third is 282475249
		// × 16807 = 4,747,561,509,943 reduced to 1622650073.
		Assert.Equal(new uint[] { 16807, 282475249, 1622650073 }, new[] { random.nextInt(), random.nextInt(), random.nextInt() });
	}

	[Fact]
	public void JigsawDrawingAndLevelConfig()
	{
		Start(scene: "jigsaw");
		var draw = System.Text.RegularExpressions.Regex.Match(Run("draw 12"), @"piece 12 drawn into a (\d+)x(\d+) texture \((\d+) pixels darkened\) and as (\d+) debug lines");
		// Groups are width, height, darkened pixel count and debug line count. Drawing piece 12
		// must darken some pixels and emit some lines.
		Assert.True(draw.Success && int.Parse(draw.Groups[3].Value) > 0 && int.Parse(draw.Groups[4].Value) > 0);

		var l = Object.FindObjectOfType<JigsawGameLogic>();
		var piece = new JigsawGrid(l.PiecesH, l.PiecesV, l.ImageWidth, l.ImageHeight, l.JigsawPieceRotation, l.JigsawPieceSkew, l.JigsawSeed).Pieces[12];
		var tex = new Texture2D(int.Parse(draw.Groups[1].Value), int.Parse(draw.Groups[2].Value));
		// Starting from all white, any red channel below 1 afterwards comes from DrawPiece.
		for (int y = 0; y < tex.height; y++) for (int x = 0; x < tex.width; x++) tex.SetPixel(x, y, Color.white);
		JigsawDrawing.DrawPiece(tex, piece, 0.5f);
		var corners = new[] { piece.topLeft, piece.topRight, piece.bottomLeft, piece.bottomRight };
		Assert.All(corners, c => Assert.True(tex.GetPixel((int)(c.x * 102.25f), (int)(c.y * 127.9f)).r < 1f));
		// Corner pixels are darkened, but the point at the average of the four corners stays pure
		// white, so the piece is outlined, not filled.
		Assert.Equal(1f, tex.GetPixel((int)(corners.Average(c => c.x) * 102.25f), (int)(corners.Average(c => c.y) * 127.9f)).r);
		Debug.Lines.Clear();
		JigsawDebugHelpers.DrawPiece(piece, Color.green);
		// Every corner must be the start or end of some debug line, within 0.001.
		Assert.All(corners, c => Assert.Contains(Debug.Lines, d => (d.start - new Vector3(c.x, c.y)).magnitude < 1e-3f || (d.end - new Vector3(c.x, c.y)).magnitude < 1e-3f));

		// Expected GetLevelConfig output for sample levels. Goal, board size and maxPieceIndex
		// step up between levels 12 and 13 and again by level 21.
		foreach (var (level, config) in new[] { (1, "goal 5, boardWidth 6, boardHeight 6, maxPieceIndex 9"), (5, "goal 5, boardWidth 8, boardHeight 8, maxPieceIndex 9"),
			(12, "goal 10, boardWidth 9, boardHeight 9, maxPieceIndex 9"), (13, "goal 10, boardWidth 10, boardHeight 10, maxPieceIndex 14"), (21, "goal 20, boardWidth 12, boardHeight 12, maxPieceIndex 14"), (41, "goal 25, boardWidth 12, boardHeight 12, maxPieceIndex 14") })
			Assert.Equal(config, Run("press GameSettings.GetLevelConfig " + level).Trim());
	}
}
