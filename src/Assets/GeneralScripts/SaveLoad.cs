using UnityEngine;

/// <summary>
/// GamePersistence.current is saved to PlayerPrefs as JSON under "GameSave", and Commands.Save
/// reads the same key.
/// </summary>
public static class SaveLoad
{
    public static GamePersistence savedGame;

    public static void Save()
    {
        // savedGame takes whatever current holds at save time.
        savedGame = GamePersistence.current;
        string json = JsonUtility.ToJson(savedGame);
        PlayerPrefs.SetString("GameSave", json);
        // Forces the write to storage instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    public static void Load(GameCore gameCore)
    {
        if (PlayerPrefs.HasKey("GameSave"))
        {
            string save = PlayerPrefs.GetString("GameSave");
            // A key that exists but holds text JsonUtility can't read is not caught here.
            GamePersistence.current = JsonUtility.FromJson<GamePersistence>(save);
            // A loaded game is never a first session.
            GamePersistence.current.firstSession = false;

            // This runs after firstSession is set, so if it has to save, the stored save also
            // holds firstSession false.
            CheckMapsAddedFix(gameCore);
        }
        else
        {
            CreateNewGame(gameCore);
        }
    }

    /// <summary>
    /// This overwrites the stored save right away, because CreateNewGame ends by saving.
    /// </summary>
    public static void Reset(GameCore gameCore)
    {
        CreateNewGame(gameCore);
    }


    private static void CreateNewGame(GameCore gameCore)
    {
        GamePersistence.current = new GamePersistence();
        GamePersistence.current.coinMultiplier = 1.0f;
        GamePersistence.current.volumeBG = 0.7f;
        GamePersistence.current.volumeFX = 0.7f;
        GamePersistence.current.firstSession = true;

        // There are 20 levels per art set; 5 art sets give 100 levels, 4 mapsUnlocked entries and
        // 5 superChestsUnlocked entries.
        GamePersistence.current.levels = new Level[gameCore.gameConfig.TOTAL_ART_SETS * 20];
        for (int i = 0; i < gameCore.gameConfig.TOTAL_ART_SETS * 20; i++)
        {
            Level newLevel = new Level();
            newLevel.levelIndex = i;
            newLevel.locked = true;

            // Only the first level starts unlocked.
            if (i == 0)
                newLevel.locked = false;

            newLevel.masteries = new Mastery[5];
            for (int j = 0; j < 5; j++)
            {
                newLevel.masteries[j] = new Mastery();
            }

            GamePersistence.current.levels[i] = newLevel;
        }

        GamePersistence.current.mapsUnlocked = new bool[gameCore.gameConfig.TOTAL_ART_SETS - 1];
        for (int i = 0; i < gameCore.gameConfig.TOTAL_ART_SETS - 1; i++)
        {
            GamePersistence.current.mapsUnlocked[i] = false;
        }

        GamePersistence.current.classicMapsUnlocked = new bool[gameCore.gameConfig.TOTAL_ART_SETS-1];
        for (int i = 0; i < gameCore.gameConfig.TOTAL_ART_SETS - 1; i++)
        {
            GamePersistence.current.classicMapsUnlocked[i] = false;
        }

        GamePersistence.current.superChestsUnlocked = new bool[gameCore.gameConfig.TOTAL_ART_SETS];
        for (int i = 0; i < gameCore.gameConfig.TOTAL_ART_SETS; i++)
        {
            GamePersistence.current.superChestsUnlocked[i] = false;
        }

        GamePersistence.current.tutorialsShown = new bool[5];
        for (int i = 0; i < 5; i++)
        {
            GamePersistence.current.tutorialsShown[i] = false;
        }

        GamePersistence.current.logVars = new bool[GameSettings.logVarCount];
        for (int i = 0; i < GameSettings.logVarCount; i++)
        {
            GamePersistence.current.logVars[i] = false;
        }

        GamePersistence.current.logLevelCompletion = new LevelCompletionLogItem[gameCore.gameConfig.TOTAL_ART_SETS * 20];
        for (int i = 0; i < gameCore.gameConfig.TOTAL_ART_SETS * 20; i++)
        {
            LevelCompletionLogItem newItem = new LevelCompletionLogItem();
            newItem.masteriesStarted = new bool[5];
            newItem.masteriesComplete = new bool[5];
            GamePersistence.current.logLevelCompletion[i] = newItem;
        }

        // Saving here means the "GameSave" key exists from the first session on, so later Loads
        // take the loaded-game path.
        Save();        
    }

    /// <summary>
    /// This only grows arrays, keeping existing entries at the same index, when the config has more
    /// art sets than the save; longer saved arrays stay as they are.
    /// </summary>
    private static void CheckMapsAddedFix(GameCore gameCore)
    {
        bool wasFixed = false;

        // levels, mapsUnlocked and superChestsUnlocked must be present in the save; their Length
        // is read without a null check.
        if (gameCore.gameConfig.TOTAL_ART_SETS * 20 > GamePersistence.current.levels.Length)
        {
            Level[] tempLevels = new Level[gameCore.gameConfig.TOTAL_ART_SETS * 20];
            for (int i = 0; i < gameCore.gameConfig.TOTAL_ART_SETS * 20; i++)
            {
                Level tempLevel;
                // New levels are built as in CreateNewGame: locked, with 5 empty masteries.
                if (i < GamePersistence.current.levels.Length)
                {
                    tempLevel = GamePersistence.current.levels[i];
                }
                else
                {
                    tempLevel = new Level();
                    tempLevel.levelIndex = i;
                    tempLevel.locked = true;

                    if (i == 0)
                        tempLevel.locked = false;

                    tempLevel.masteries = new Mastery[5];
                    for (int j = 0; j < 5; j++)
                    {
                        tempLevel.masteries[j] = new Mastery();
                    }
                }
                tempLevels[i] = tempLevel;
            }
            GamePersistence.current.levels = tempLevels;
            wasFixed = true;
        }

        if (gameCore.gameConfig.TOTAL_ART_SETS - 1 > GamePersistence.current.mapsUnlocked.Length)
        {
            bool[] mapsUnlocked = new bool[gameCore.gameConfig.TOTAL_ART_SETS - 1];
            for (int i = 0; i < gameCore.gameConfig.TOTAL_ART_SETS - 1; i++)
            {
                bool rUnlock;
                if (i < GamePersistence.current.mapsUnlocked.Length)
                {
                    rUnlock = GamePersistence.current.mapsUnlocked[i];
                }
                else
                {
                    rUnlock = false;
                }
                mapsUnlocked[i] = rUnlock;
            }
            GamePersistence.current.mapsUnlocked = mapsUnlocked;
            wasFixed = true;
        }

        if (gameCore.gameConfig.TOTAL_ART_SETS > GamePersistence.current.superChestsUnlocked.Length)
        {

            bool[] chestsUnlocked = new bool[gameCore.gameConfig.TOTAL_ART_SETS];
            for (int i = 0; i < gameCore.gameConfig.TOTAL_ART_SETS; i++)
            {
                bool rUnlock;
                if (i < GamePersistence.current.superChestsUnlocked.Length)
                {
                    rUnlock = GamePersistence.current.superChestsUnlocked[i];
                }
                else
                {
                    rUnlock = false;
                }
                chestsUnlocked[i] = rUnlock;
            }
            GamePersistence.current.superChestsUnlocked = chestsUnlocked;
            wasFixed = true;
        }

        // logVars and logLevelCompletion may be missing from older saves; then they are built
        // fresh, all false.
        if (GamePersistence.current.logVars != null)
        {
            if (GameSettings.logVarCount > GamePersistence.current.logVars.Length)
            {
                bool[] tempLogVars = new bool[GameSettings.logVarCount];
                for (int i = 0; i < GameSettings.logVarCount; i++)
                {
                    bool isTrue;
                    if (i < GamePersistence.current.logVars.Length)
                    {
                        isTrue = GamePersistence.current.logVars[i];
                    }
                    else
                    {
                        isTrue = false;
                    }
                    tempLogVars[i] = isTrue;
                }
                GamePersistence.current.logVars = tempLogVars;
                wasFixed = true;
            }
        }
        else
        {
            GamePersistence.current.logVars = new bool[GameSettings.logVarCount];
            for (int i = 0; i < GameSettings.logVarCount; i++)
            {
                GamePersistence.current.logVars[i] = false;
            }
            wasFixed = true;
        }

        if (GamePersistence.current.logLevelCompletion != null)
        {
            if (gameCore.gameConfig.TOTAL_ART_SETS * 20 > GamePersistence.current.logLevelCompletion.Length)
            {
                LevelCompletionLogItem[] tempLvlComp = new LevelCompletionLogItem[gameCore.gameConfig.TOTAL_ART_SETS * 20];
                for (int i = 0; i < gameCore.gameConfig.TOTAL_ART_SETS * 20; i++)
                {
                    LevelCompletionLogItem tempCompletionItem;
                    if (i < GamePersistence.current.logLevelCompletion.Length)
                    {
                        tempCompletionItem = GamePersistence.current.logLevelCompletion[i];
                    }
                    else
                    {
                        tempCompletionItem = new LevelCompletionLogItem();
                        tempCompletionItem.masteriesStarted = new bool[5];
                        tempCompletionItem.masteriesComplete = new bool[5];
                    }
                    tempLvlComp[i] = tempCompletionItem;
                }
                GamePersistence.current.logLevelCompletion = tempLvlComp;
                wasFixed = true;
            }
        }
        else
        {
            GamePersistence.current.logLevelCompletion = new LevelCompletionLogItem[gameCore.gameConfig.TOTAL_ART_SETS * 20];
            for (int i = 0; i < gameCore.gameConfig.TOTAL_ART_SETS * 20; i++)
            {
                LevelCompletionLogItem newItem = new LevelCompletionLogItem();
                newItem.masteriesStarted = new bool[5];
                newItem.masteriesComplete = new bool[5];
                GamePersistence.current.logLevelCompletion[i] = newItem;
            }
            wasFixed = true;
        }

        // The save is rewritten only when something grew or was created.
        if (wasFixed)
        {
            Debug.Log("Game was Fixed");
            Save();
        }
    }

        
}
