/*
 * Serializable save data for the whole game, held in the static current instance and written out
 * by SaveLoad.Save after changes. Each level stores per-mastery best scores and completion flags.
 * The arrays here have no initializer, so they stay null until they are assigned or loaded.
 */
using System;
using UnityEngine;

[Serializable]
public class GamePersistence
{
	/// <summary>
	/// Every screen reads this shared instance, so it must be set before any of them runs.
	/// </summary>
	public static GamePersistence current;

    public int totalCoins;
    public int totalDiamonds;
    public int totalStars;

    public float coinMultiplier = 1f;
    public bool adsRemoved;

    public bool firstSession = true;
    public float volumeBG = .7f;
    public float volumeFX = .7f;


    public bool reviewAsked;
    public bool reviewRefused;

    public bool secondReviewAsked;
    public bool likeAsked;

    public bool notificationAsked;

    public int lastDailyReward;

    public bool firstOutOfCoinsLogged;

    //funnel tutorial items - very first time playing the game
    public bool doubleTutorialShown;
    public bool levelDetailExplained;
    public bool buttonGalleryRevealed;
    public bool buttonShopRevealed;
    public bool buttonFacebookRevealed;
    public bool firstPlayClicked;
    public bool backToMapTutorialShown;

    public int levelsCompleted;

    /// <summary>
    /// A value of 0 or less means no four-day reminder is pending.
    /// </summary>
    public int longTermNotificationId;
	public Level[] levels;
    public bool[] mapsUnlocked;
    public bool[] classicMapsUnlocked;
    public bool[] superChestsUnlocked;
    public bool[] tutorialsShown;
    /// <summary>
    /// Indexed by flag constants such as the tutorial-quit funnel flag, so its length must cover
    /// every constant used.
    /// </summary>
    public bool[] logVars;
    public LevelCompletionLogItem[] logLevelCompletion;
}

[Serializable]
public class Level
{
	public int levelIndex;
    public Mastery[] masteries;
    public bool locked;
    public bool expertModeUnlocked;
    public bool savedToGallery;
}

[Serializable]
public class LevelCompletionLogItem
{
    public bool levelUnlocked;
    public bool[] masteriesStarted;
    public bool[] masteriesComplete;
}

[Serializable]
public class Mastery
{
    public int bestScore;
    public bool completed;
}
