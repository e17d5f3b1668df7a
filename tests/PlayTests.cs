// Playing a level and the rules it rests on, played through the player's commands.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test starts a game with Start, drives it only through Run command strings such as press,
/// tap, wait, slide and key, and checks Core, the in-memory Save and the stored save after the
/// steps.
/// </summary>
public class PlayTests : GameTest
{
	HiddenScenesGameLogic Game => Core.modelHiddenScenes;
	/// <summary>
	/// Only active pieces are found, so a piece that is finished and switched off, or hidden during
	/// a hint, drops out; id 0 is left out and the rest are ordered by id, so Loose[0] is the
	/// lowest unfinished piece.
	/// </summary>
	static HiddenScenesPiece[] Loose => Object.FindObjectsOfType<HiddenScenesPiece>().Where(p => p.pieceId > 0).OrderBy(p => p.pieceId).ToArray();
	static string Text(GameObject g) => g.GetComponent<TMP_Text>().text;
	/// <summary>
	/// The local date as an eight-digit yyyyMMdd number; writing it to lastDailyReward marks the
	/// daily reward as taken today, which keeps the daily chest from opening over the map.
	/// </summary>
	static int Today => int.Parse(DateTime.Now.ToString("yyyyMMdd"));
	/// <summary>
	/// A picked-up piece is moved to a negative z, so any negative z means some piece is held.
	/// </summary>
	static bool Floating => Loose.Any(p => p.transform.position.z < 0);
	/// <summary>
	/// Parses what was written to PlayerPrefs under GameSave, so asserts on it check what the game
	/// stored rather than the live Save.
	/// </summary>
	static GamePersistence Saved => JsonUtility.FromJson<GamePersistence>(PlayerPrefs.GetString("GameSave"));

	void FirstPlay() { Start(); Run("press TitleModel.ClickPlay", "wait 1.1"); }

	// From the title over the map and the level's detail, with the level open and its mastery 1 done for masteries 3-5.
	void PlayFromMap(int level, int mastery)
	{
		Start();
		// firstPlayClicked makes Play open the map instead of the first level, and a reward taken
		// today keeps the daily chest shut.
		Save.firstPlayClicked = true; Save.lastDailyReward = Today;
		Save.levels[level].locked = false; Save.levels[level].masteries[0].completed = mastery > 2;
		// Level 0's holder has the plain name and later ones carry a suffix, so level 3 taps
		// "LevelHolderSprite (3)"; the number after GameLevelDetail.ClickPlay picks the mastery.
		Run("press TitleModel.ClickPlay", "wait 1", "tap LevelHolderSprite" + (level > 0 ? $" ({level})" : ""), "wait 0.6", $"press GameLevelDetail.ClickPlay {mastery}", "wait 1.1");
		Assert.Equal((level, mastery), (Game.currentScene, Game.currentMastery));
	}

	/// <summary>
	/// Leaves the tutorial and starts the round; after the 2.2 s given for the shuffle no piece
	/// sits in its own slot.
	/// </summary>
	void Shuffle() => Run("press HiddenScenesTutorialPanel.ExitTutorial", "press HiddenScenesGameLogic.PlayClicked", "wait 2.2");

	// Swaps piece id with the piece in its slot.
	void Place(int id) => Run($"tap Piece {id}", $"tap {Loose.First(p => p.pieceSlot == id).name}", "wait 0.5");

	// Swaps two pieces so that neither lands in its slot.
	void Miss()
	{
		var a = Loose.First();
		// b must differ from a and neither may belong in the other's slot, so the swap scores
		// nothing; First throws if no such piece is loose.
		var b = Loose.First(p => p != a && p.pieceSlot != a.pieceId && a.pieceSlot != p.pieceId);
		Run($"tap {a.name}", $"tap {b.name}", "wait 0.5");
	}

	/// <summary>
	/// The count taken at the start caps the loop, so a piece that stays loose after its swap, as a
	/// turned piece does on masteries 4 and 5, cannot keep it going.
	/// </summary>
	void SolveAll() { for (int n = Loose.Length; n-- > 0 && Loose.Length > 0;) Place(Loose[0].pieceId); }

	void Win() { SolveAll(); Run("wait 2", "press HiddenScenesGameLogic.ContinueWin", "wait 5"); }

	[Fact]
	public void FirstPlayGoesIntoLevelOneLaterPlaysOpenTheMap()
	{
		FirstPlay();
		Assert.Equal(GameSettings.GAME_STATE_PLAYING_TUTORIAL, Core.gameState);
		// The first Play goes straight into the tutorial of level 0 on mastery 1, and the click is
		// already written to the stored save.
		Assert.Equal((0, 1), (Game.currentScene, Game.currentMastery));
		Assert.True(Core.goGameHolder.activeSelf && Game.goTutorialPanel.activeSelf && Saved.firstPlayClicked);
		// A second Start reloads the saved firstPlayClicked, so Play now opens the map, and since
		// lastDailyReward is not today the daily chest opens over it.
		Start();
		Run("press TitleModel.ClickPlay", "wait 1");
		Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT_DAILY_CHEST, Core.gameState);
		Assert.True(Core.goMapCanvas.activeSelf && Core.modelMenu.goDailyChest.gameObject.activeSelf);
		Assert.False(Core.goGameHolder.activeSelf);
		// After closing the chest and going back to the title, marking today's reward as taken
		// makes the next Play open the plain map.
		Run("press GameMenuModel.CloseDailyChest", "press GameMenuModel.ClickBackToMenu", "wait 1");
		Save.lastDailyReward = Today;
		Run("press TitleModel.ClickPlay", "wait 1");
		Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT, Core.gameState);
		Assert.False(Core.modelMenu.goDailyChest.gameObject.activeSelf);
	}

	[Fact]
	public void SwapPuzzle()
	{
		FirstPlay();
		Assert.Equal(24, Loose.Length);
		Shuffle();
		// After the shuffle no piece is home and the slots are exactly 1 to 24, each held once.
		Assert.All(Loose, p => Assert.NotEqual(p.pieceId, p.pieceSlot));
		Assert.Equal(Enumerable.Range(1, 24), Loose.Select(p => p.pieceSlot).OrderBy(s => s));
		Run("tap Piece 1");
		Assert.True(Loose[0].transform.position.z < 0);
		// Tapping the held piece puts it down; tapping piece 2 then leaves only that one held.
		Run("tap Piece 1", "wait 0.5", "tap Piece 2", "wait 0.5");
		Assert.Equal(new[] { 2 }, Loose.Where(p => p.transform.position.z < 0).Select(p => p.pieceId));
		Run("tap Piece 2", "wait 0.5");
		Assert.False(Floating);
		// Place(1) puts piece 1 home, so it leaves Loose; on mastery 1 this match is worth 50,
		// shown as coins padded to seven digits.
		Place(1);
		Run("wait 0.2");
		Assert.Equal(2, Loose[0].pieceId);
		Assert.Equal((50, "0000050"), (Game.score, Text(Game.coinsText)));
		// A finished piece no longer reacts to taps.
		Run("tap Piece 1");
		Assert.False(Floating);
		SolveAll();
		Assert.True(Game.goCongratsPanel.activeSelf);
	}

	[Theory, InlineData(4), InlineData(5)]
	public void FlipAndRotateMasteries(int mastery)
	{
		PlayFromMap(0, mastery);
		Shuffle();
		// A piece counts as turned when flipped on mastery 4, or at a rotation index other than 0
		// on mastery 5; the shuffle must leave both kinds.
		bool Turned(HiddenScenesPiece p) => mastery == 4 ? p.flipped : p.targetRotationIndex != 0;
		Assert.Contains(Loose, Turned);
		Assert.Contains(Loose, p => !Turned(p));
		var piece = Loose.First(Turned);
		// A turned piece in its slot is not finished: it stays active and the score stays 0.
		Place(piece.pieceId);
		Assert.True(piece.gameObject.activeSelf && piece.pieceSlot == piece.pieceId);
		Assert.Equal(0, Game.score);
		// Two taps on the same piece turn it; up to three rounds are allowed, ending once the
		// piece is switched off.
		for (int i = 0; i < 3 && piece.gameObject.activeSelf; i++) Run($"tap {piece.name}", $"tap {piece.name}", "wait 1");
		Assert.False(piece.gameObject.activeSelf);
		// Finishing the turned piece pays 100 on mastery 4 and 150 on mastery 5.
		Assert.Equal(mastery == 4 ? 100 : 150, Game.score);
	}

	[Fact]
	public void HintsShowThePictureThenRunOut()
	{
		FirstPlay();
		Shuffle();
		Assert.Equal("Hint (3)", Text(Game.hintText));
		// A hint takes one from the three of mastery 1 and hides every piece while the picture
		// shows.
		Run("press HiddenScenesGameLogic.ClickHint", "wait 0.7");
		Assert.Equal("Hint (2)", Text(Game.hintText));
		Assert.Empty(Loose);
		// Pieces are still hidden at 3.7 s and back by 5.2 s, when piece 1 can be picked up again.
		Run("wait 3");
		Assert.Empty(Loose);
		Run("wait 1.5", "tap Piece 1");
		Assert.Equal(24, Loose.Length);
		Assert.True(Floating);
		// Piece 1 is put down and two more hints are used, each given 5.5 s to finish.
		Run("tap Piece 1", "press HiddenScenesGameLogic.ClickHint", "wait 5.5", "press HiddenScenesGameLogic.ClickHint", "wait 5.5");
		Assert.Equal("Free Hints!", Text(Game.hintText));
		Assert.Equal(3, Game.totalHintsUsed);
		// With all three used the next click opens the out-of-hints panel.
		Run("press HiddenScenesGameLogic.ClickHint", "wait 0.6");
		Assert.True(Game.goHintsPanel.gameObject.activeSelf);
		// Continue closes it without hints; Get Hints closes it and grants 10, with all 24 pieces
		// still on the board.
		Run("press GameOutOfHintsPanel.ClickContinue", "wait 0.6", "press HiddenScenesGameLogic.ClickHint", "wait 0.6");
		Assert.Equal("Free Hints!", Text(Game.hintText));
		Run("press GameOutOfHintsPanel.ClickGetHints", "wait 0.6");
		Assert.False(Game.goHintsPanel.gameObject.activeSelf);
		Assert.Equal("Hint (10)", Text(Game.hintText));
		Assert.Equal(24, Loose.Length);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void PauseThenEndEarly(bool classic)
	{
		// The classic run reaches a level through the classic menus with mode 0, size 0 and the
		// first level holder.
		if (classic)
		{
			Start();
			Run("press GameCore.ClickClassicMode", "press ClassicModeModel.ClickChooseMode 0", "press ClassicModeModel.ClickChooseSize 0",
				"tap ClassicModeLevelHolder(Clone)#1", "press ClassicModeLevelDetail.ClickPlay", "wait 1.1");
		}
		else FirstPlay();
		Shuffle();
		// One object tagged LiveDG exists while playing, and none once the game has ended.
		Assert.Single(GameObject.FindGameObjectsWithTag("LiveDG"));
		// While paused, taps on pieces pick nothing up.
		Run("press HiddenScenesGameLogic.ClickPause", "wait 0.6", "tap Piece 1");
		Assert.True(Game.goPausePanel.gameObject.activeSelf);
		Assert.False(Floating);
		// Slider values go into the stored save at once and onto the first music track and first
		// sound effect.
		Run("slide sliderBG 0.3", "slide sliderFX 0.4");
		Assert.Equal((0.3f, 0.4f), (Saved.volumeBG, Saved.volumeFX));
		Assert.Equal((0.3f, 0.4f), (Core.gameConfig.bgMusics[0].volume, Core.soundEffects[0].volume));
		Run("press HiddenScenesGameLogic.ClickClosePauseMenu", "wait 0.6", "tap Piece 1");
		Assert.False(Game.goPausePanel.gameObject.activeSelf);
		Assert.True(Floating);
		// Ending early returns to where the level was started: the classic canvas at its first
		// step, or the map with the level's detail panel.
		Run("press HiddenScenesGameLogic.ClickPause", "press HiddenScenesGameLogic.ClickEndGame", "wait 0.6");
		Assert.False(Core.goGameHolder.activeSelf || Core.goGameCanvas.activeSelf);
		Assert.Equal(classic, Core.goClassicCanvas.activeSelf);
		Assert.Equal(!classic, Core.goMapCanvas.activeSelf && Core.modelMenu.goDetailPanel.gameObject.activeSelf);
		Assert.Equal(classic ? GameSettings.GAME_STATE_CLASSIC_MODE_STEP_1 : GameSettings.GAME_STATE_LEVEL_SELECT, Core.gameState);
		Assert.Empty(GameObject.FindGameObjectsWithTag("LiveDG"));
		// An early end records no completion, no levels completed and no coins.
		Assert.False(Saved.levels[0].masteries[0].completed);
		Assert.Equal(0, Saved.levelsCompleted + Saved.totalCoins);
	}

	[Fact]
	public void TutorialOnFirstPlayOfEachMasteryAndFromHelp()
	{
		FirstPlay();
		var panels = Game.goTutorialPanel.GetComponent<HiddenScenesTutorialPanel>().panels;
		// The index of the first active tutorial page, or -1 when none is active.
		int Shown() => Array.FindIndex(panels, p => p.activeSelf);
		Assert.Equal(0, Shown());
		Run("press HiddenScenesTutorialPanel.NextStep");
		Assert.Equal(1, Shown());
		// FinalStep jumps from page 1 to page 5.
		Run("press HiddenScenesTutorialPanel.FinalStep");
		Assert.Equal(5, Shown());
		// Exiting stores the mastery 1 tutorial as shown and brings up the Play button.
		Run("press HiddenScenesTutorialPanel.ExitTutorial", "wait 0.6");
		Assert.False(Game.goTutorialPanel.activeSelf);
		Assert.True(Game.buttonPlay.activeSelf && Saved.tutorialsShown[0]);
		Assert.Equal(GameSettings.GAME_STATE_PLAYING_ENGINE, Core.gameState);
		// Help replays the tutorial from page 0 though it was already shown.
		Run("press HiddenScenesGameLogic.ClickHelp");
		Assert.Equal(GameSettings.GAME_STATE_PLAYING_TUTORIAL, Core.gameState);
		Assert.Equal(0, Shown());
		// Starting and then ending through pause leads back to the level detail, where another
		// mastery can be picked.
		Run("press HiddenScenesTutorialPanel.ExitTutorial", "press HiddenScenesGameLogic.PlayClicked", "wait 2.2", "press HiddenScenesGameLogic.ClickPause", "press HiddenScenesGameLogic.ClickEndGame", "wait 0.6");
		// The first play of mastery 2 shows its own tutorial from page 6.
		Run("press GameLevelDetail.ClickPlay 2", "wait 1.1");
		Assert.Equal(GameSettings.GAME_STATE_PLAYING_TUTORIAL, Core.gameState);
		Assert.Equal(6, Shown());
		Run("press HiddenScenesTutorialPanel.ExitTutorial", "press HiddenScenesGameLogic.PlayClicked", "wait 2.2", "press HiddenScenesGameLogic.ClickPause", "press HiddenScenesGameLogic.ClickEndGame", "wait 0.6");
		// Mastery 1's tutorial is already stored as shown, so its replay goes straight to play.
		Run("press GameLevelDetail.ClickPlay 1", "wait 1.1");
		Assert.Equal(GameSettings.GAME_STATE_PLAYING_ENGINE, Core.gameState);
		Assert.False(Game.goTutorialPanel.activeSelf);
	}

	[Fact]
	public void WinPaysAndShowsOnTheMap()
	{
		FirstPlay();
		Shuffle();
		SolveAll();
		Assert.True(Game.goCongratsPanel.activeSelf && Game.goContinuePanel.activeSelf);
		// The play score before bonuses, kept for the sums below.
		int score = Game.score;
		Run("wait 0.5", "press HiddenScenesGameLogic.ContinueWin", "wait 1.6");   // continue taken before its panel has faded in
		Assert.True(Game.firework1.isPlaying && Game.firework4.isPlaying);
		Run("wait 5");
		Assert.False(Game.goContinuePanel.activeSelf);
		var w = Game.goWinPanel;
		Assert.Equal("You have completed the\n level on mastery rank 1!", Text(w.goSubtitle));
		// Base, no-hints bonus, perfect-game bonus, star multiplier and total, numbers in n0 form
		// with the culture's group separator; with no hint and no miss both bonuses apply, so a
		// base of 1500 totals 5,500 under a comma culture.
		Assert.Equal(new[] { score.ToString("n0"), "1000", "3000", "1x", (score + 4000).ToString("n0") },
			new[] { w.goBaseValue, w.goNoHintsBonusValue, w.goPerfectGameBonusValue, w.goStarBonusValue, w.goTotalValue }.Select(Text));
		Assert.True(w.goButtonBackToMenu.activeSelf && w.goButtonDouble.activeSelf);
		// Going back to the map pays the total into coins and best score, marks mastery 1 done
		// with one star and one level, and shows a tip over the map.
		Run("press HiddenScenesGameLogic.BackToMap", "wait 1");
		Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT_GENERAL_MESSAGE, Core.gameState);
		var s = Saved;
		Assert.Equal((score + 4000, score + 4000, true, 1, 1), (s.totalCoins, s.levels[0].masteries[0].bestScore, s.levels[0].masteries[0].completed, s.totalStars, s.levelsCompleted));
		Assert.StartsWith("Nice work!", Text(Core.modelMenu.goMessagePanel.messageText));
		Assert.True(s.backToMapTutorialShown && Core.goMapCanvas.activeSelf && Core.modelMenu.goMessagePanel.gameObject.activeSelf);
		// The first level's holder lights one of its five stars.
		Assert.Equal(new[] { true, false, false, false, false }, GameObject.Find("LevelHolderSprite").GetComponent<GameMenuLevelHolder>().stars.Select(g => g.activeSelf));
		Assert.Empty(GameObject.FindGameObjectsWithTag("LiveDG"));
		Run("key escape", "wait 1");   // the back key closes the tip
		Assert.Equal((GameSettings.GAME_STATE_LEVEL_SELECT, false), (Core.gameState, Core.modelMenu.goMessagePanel.gameObject.activeSelf));
	}

	// ---- the rules the level rests on ----

	[Fact]
	public void AnOlderSaveIsWidenedOnLoad()
	{
		// A fresh set of five masteries for each level.
		Mastery[] M() => Enumerable.Range(0, 5).Select(_ => new Mastery()).ToArray();
		// A save with smaller arrays: 40 levels and log items, one map, two super chests and 20
		// log vars, with a few set values to check they survive.
		var old = new GamePersistence
		{
			totalCoins = 1234, firstPlayClicked = true, lastDailyReward = Today, mapsUnlocked = new[] { true }, classicMapsUnlocked = new bool[4],
			superChestsUnlocked = new[] { true, false }, tutorialsShown = new bool[5], logVars = new bool[20],
			levels = Enumerable.Range(0, 40).Select(i => new Level { levelIndex = i, locked = i > 1, masteries = M() }).ToArray(),
			logLevelCompletion = Enumerable.Range(0, 40).Select(i => new LevelCompletionLogItem { levelUnlocked = i < 2, masteriesStarted = new bool[5], masteriesComplete = new bool[5] }).ToArray(),
		};
		old.levels[1].masteries[0] = new Mastery { completed = true, bestScore = 777 };
		old.logVars[7] = true;
		Application.persistentDataPath = Data;
		PlayerPrefs.SetString("GameSave", JsonUtility.ToJson(old));
		// Loading logs the repair and widens the arrays to 100 levels, 4 maps, 5 super chests, 50
		// log vars and 100 log items, keeping earlier values.
		Start();
		Assert.Contains("Game was Fixed", Log.ToString());
		var s = Saved;
		Assert.Equal((100, 4, 5, 50, 100), (s.levels.Length, s.mapsUnlocked.Length, s.superChestsUnlocked.Length, s.logVars.Length, s.logLevelCompletion.Length));
		Assert.Equal((1234, true, 777, true, true, true), (s.totalCoins, s.levels[1].masteries[0].completed, s.levels[1].masteries[0].bestScore, s.mapsUnlocked[0], s.superChestsUnlocked[0], s.logLevelCompletion[1].levelUnlocked));
		Assert.Equal(Enumerable.Range(0, 100), s.levels.Select(l => l.levelIndex));
		// Added levels come locked with five untouched masteries, and added flags and log items
		// are false or empty.
		Assert.All(s.levels.Skip(40), l => Assert.True(l.locked && l.masteries.Length == 5 && !l.masteries.Any(m => m.completed)));
		Assert.True(s.logVars[7] && !s.logVars.Skip(20).Any(v => v));
		Assert.False(s.mapsUnlocked.Skip(1).Any(u => u) || s.superChestsUnlocked.Skip(1).Any(u => u));
		Assert.All(s.logLevelCompletion.Skip(40), c => Assert.True(c.masteriesStarted.Length == 5 && c.masteriesComplete.Length == 5 && !c.levelUnlocked));
		// firstPlayClicked and today's reward send Play to the plain map.
		Run("press TitleModel.ClickPlay", "wait 1");
		Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT, Core.gameState);
	}

	/// <summary>
	/// tenths is the star multiplier in tenths: 10 gives 1x on mastery 1, 12 gives 1.2x on mastery
	/// 2.
	/// </summary>
	[Theory, InlineData(1, 10, false, false), InlineData(2, 12, true, true)]
	public void WinBonusesTimesTheMasteryThenTheAd(int mastery, int tenths, bool hintAndMiss, bool doubled)
	{
		PlayFromMap(0, mastery);
		Shuffle();
		// One hint, given 5.5 s, and one miss cost both bonuses and the fireworks.
		if (hintAndMiss) { Run("press HiddenScenesGameLogic.ClickHint", "wait 5.5"); Miss(); }
		SolveAll();
		int score = Game.score, bonus = hintAndMiss ? 0 : 4000;
		Run("wait 2.1");
		Assert.Equal(!hintAndMiss, Game.firework1.isPlaying);
		Run("press HiddenScenesGameLogic.ContinueWin", "wait 5");
		if (doubled) Run("press HiddenScenesWinPanel.DoubleIt");
		// Integer math with the multiplier before the ad: a score of 1000 with no bonuses, 1.2x
		// and doubling gives 1000 * 12 / 10 = 1200, then 2400.
		int total = (score + bonus) * tenths / 10 * (doubled ? 2 : 1);
		var w = Game.goWinPanel;
		// The video value reads TBD until DoubleIt is pressed, then 2x, and the button is gone
		// once used.
		Assert.Equal(new[] { hintAndMiss ? "0" : "1000", hintAndMiss ? "0" : "3000", tenths / 10f + "x", doubled ? "2x" : "TBD", total.ToString("n0") },
			new[] { w.goNoHintsBonusValue, w.goPerfectGameBonusValue, w.goStarBonusValue, w.goDoubleVideoValue, w.goTotalValue }.Select(Text));
		Assert.Equal(!doubled, w.goButtonDouble.activeSelf);
		Run("press HiddenScenesGameLogic.BackToMap", "wait 1");
		// Coins and this mastery's best score equal the total, and totalStars equals the mastery
		// number.
		Assert.Equal((total, total, mastery), (Saved.totalCoins, Saved.levels[0].masteries[mastery - 1].bestScore, Saved.totalStars));
	}

	[Fact]
	public void QuickMatchesAndStreaksScoreTimesTheMastery()
	{
		PlayFromMap(0, 2);
		Shuffle();
		var scores = new List<int>();
		var texts = new List<string>();
		var known = new HashSet<GameTextObject>();
		// Records the score after each step and, for each text popup not seen before, the score
		// with its text; known keeps a popup still on screen from being counted twice.
		void Note()
		{
			scores.Add(Game.score);
			foreach (var g in Object.FindObjectsOfType<GameTextObject>()) if (known.Add(g)) texts.Add(Game.score + " " + Text(g.actionText));
		}
		for (int i = 0; i < 5; i++) { Place(Loose[0].pieceId); Note(); }
		Miss(); Note();
		Run("wait 2.5");
		for (int i = 0; i < 3; i++) { Place(Loose[0].pieceId); Note(); }
		// The first two matches of a run add 50 each, the third 290 with Quick Matcher!, the
		// fourth 530 with 4 in a row!, the fifth 650 with 5 in a row!; the miss and pause restart
		// the run, so 1570 grows by 50, 50, then 290.
		Assert.Equal(new[] { 50, 100, 390, 920, 1570, 1570, 1620, 1670, 1960 }, scores);
		Assert.Equal(new[] { "390 Quick Matcher!", "920 4 in a row!", "1570 5 in a row!", "1960 Quick Matcher!" }, texts);
	}

	[Theory, InlineData(2, 5), InlineData(3, 10), InlineData(5, 3)]
	public void HintsByMastery(int mastery, int hints)
	{
		PlayFromMap(0, mastery);
		// The hint stock differs by mastery and shows before the shuffle: 5 on mastery 2, 10 on
		// mastery 3, 3 on mastery 5; one use takes one.
		Assert.Equal($"Hint ({hints})", Text(Game.hintText));
		Shuffle();
		Run("press HiddenScenesGameLogic.ClickHint", "wait 0.6");
		Assert.Equal($"Hint ({hints - 1})", Text(Game.hintText));
	}

	// Rows a half (diamond), three quarters (hexagon) or a whole (square) piece apart; odd rows one short but for squares.
	[Theory]
	[InlineData(0, 1, 4, 4, 1.0)]
	[InlineData(0, 3, 8, 8, 1.0)]
	[InlineData(1, 2, 6, 5, 0.5)]
	[InlineData(2, 1, 3, 2, 0.75)]
	[InlineData(2, 3, 6, 5, 0.75)]
	[InlineData(2, 5, 6, 5, 0.5)]
	public void LayoutByLevelAndMastery(int level, int mastery, int row0, int row1, double step)
	{
		PlayFromMap(level, mastery);
		// Pieces are grouped by height rounded to two decimals, lowest row first.
		var rows = Loose.GroupBy(p => Math.Round(p.transform.position.y, 2)).OrderBy(g => g.Key).ToArray();
		Assert.Equal((row0, row1), (rows[0].Count(), rows[1].Count()));
		// Row spacing in piece heights: level 2 on mastery 1 expects rows of 3 and 2 about 0.75
		// apart.
		Assert.InRange((rows[1].Key - rows[0].Key) / Loose[0].GetComponent<Renderer>().bounds.size.y, step - 0.1, step + 0.1);
	}

	[Theory]
	[InlineData(2, "buttonGallery", "You have unlocked the gallery!")]
	[InlineData(9, null, null)]
	[InlineData(14, "buttonShop", "You have unlocked the shop!")]
	[InlineData(19, "buttonFacebook", "Click the Facebook icon")]
	[InlineData(29, null, null)]
	public void RevealsAfterAWin(int completed, string button, string message)
	{
		FirstPlay();
		// The flags mark every reveal due below this count as done, so only the one for this count
		// can show after the win.
		Save.backToMapTutorialShown = true; Save.levelsCompleted = completed;
		Save.buttonGalleryRevealed = completed > 2; Save.reviewAsked = completed > 9; Save.buttonShopRevealed = completed > 14; Save.buttonFacebookRevealed = completed > 19;
		Shuffle();
		Win();
		Run("press HiddenScenesGameLogic.BackToMap", "wait 1");
		var menu = Core.modelMenu;
		if (message == null)
		{
			Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT_REVIEW_REQUEST, Core.gameState);
			// At 9 the win sets reviewAsked; at 29, with reviewAsked already true, it sets
			// secondReviewAsked.
			Assert.True(menu.goReviewRequestPanel.gameObject.activeSelf && (completed > 9 ? Saved.secondReviewAsked : Saved.reviewAsked));
		}
		else
		{
			Assert.Equal(GameSettings.GAME_STATE_LEVEL_SELECT_GENERAL_MESSAGE, Core.gameState);
			Assert.StartsWith(message, Text(menu.goMessagePanel.messageText));
			// The button is read by field name through reflection, so the "buttonShop" case checks
			// that GameMenuModel.buttonShop is switched on.
			Assert.True(menu.goMessagePanel.gameObject.activeSelf && ((GameObject)typeof(GameMenuModel).GetField(button).GetValue(menu)).activeSelf);
		}
	}
}
