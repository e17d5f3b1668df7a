/*
 * Static game-wide values: score bonuses, costs, bundle load states, integer game-state codes that
 * GameMenuModel writes into gameCore.gameState, star thresholds, and analytics log indices. Two
 * helpers derive a level's goal, board size and piece range from its index, and test whether the
 * pointer is over any UI element.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class GameSettings {

    public const float LEVEL_HOLDER_SPACER = 0.005f;

    public const int FADE_STATE_IDLE = 0;
    public const int FADE_STATE_FADING_IN = 1;
    public const int FADE_STATE_FADING_OUT = 2;

    public const int BASE_BLOCK_SCORE = 10;
    public const int BASE_SWAP_SCORE = 50;
    public const int BASE_FLIP_SCORE = 100;
    public const int BASE_ROTATE_SCORE = 150;
    public const int BASE_SPEED_MATCH_SCORE = 200;
    public const int BASE_STREAK_SCORE = 100;
    public const int BONUS_NO_HINTS_USED = 1000;
    public const int BONUS_PERFECT_GAME = 3000;
    
    public const int BASE_LEVEL_COST = 0;
    public const int LEVEL_MULTIPLIER_COST = 10000;
    public const int LEVEL_MULTIPLIER_COST_CLASSIC = 1000;
    
    public const int SAVE_TO_GALLERY_COST = 5000;
    public const int UNLOCK_EXPERT_COST = 10000;

    /// <summary>
    /// GameMenuModel tests only for BUNDLE_STATE_LOADED, so NOT_LOADED and LOADING both get the
    /// greyscale map and not-loaded holders.
    /// </summary>
    public const int BUNDLE_STATE_NOT_LOADED = 0;
    public const int BUNDLE_STATE_LOADING = 1;
    public const int BUNDLE_STATE_LOADED = 2;

    public enum LayoutType { Square, Diamond, Hexagonal };

    public enum GameSize { Small, Medium, Large };

    public enum ModeType { Swap, Flip, Rotate };

    /// <summary>
    /// Plain ints rather than an enum, so the debug readout prints the number and any int can be
    /// stored as a state.
    /// </summary>
    public const int GAME_STATE_PLAYING_ENGINE = 0; //no buttons, just click pieces trying to make matches
    public const int GAME_STATE_PLAYING_PAUSED = 1;
    public const int GAME_STATE_LEVEL_SELECT = 2; //main map screen
    public const int GAME_STATE_LEVEL_SELECT_PAUSED = 3; //main map pauses
    public const int GAME_STATE_LEVEL_SELECT_LEVEL_DETAIL = 4;
    public const int GAME_STATE_LEVEL_SELECT_DAILY_CHEST = 5;
    public const int GAME_STATE_LEVEL_SELECT_SHOP = 6;
    public const int GAME_STATE_LEVEL_SELECT_GENERAL_MESSAGE = 7;
    public const int GAME_STATE_GALLERY = 8;
    public const int GAME_STATE_GALLERY_SELECT = 9; //opening gallery from level selct, so after closing it you're still on the level select 
    public const int GAME_STATE_MAIN_MENU = 10; //title screen
    public const int GAME_STATE_LEVEL_SELECT_MAP_UNLOCK = 11; //unlock maps
    public const int GAME_STATE_LEVEL_SELECT_SUPER_CHEST = 12; //unlock super chests
    public const int GAME_STATE_LEVEL_SELECT_REVIEW_REQUEST = 13;
    public const int GAME_STATE_LEVEL_SELECT_PURCHASE_RESULT = 14;
    public const int GAME_STATE_PLAYING_OUT_OF_MOVES = 15;
    public const int GAME_STATE_PLAYING_TUTORIAL = 16;
    public const int GAME_STATE_PLAYING_GENERAL_MESSAGE = 17;
    public const int GAME_STATE_CLASSIC_MODE_PAUSED = 18;
    public const int GAME_STATE_CLASSIC_MODE_STEP_1 = 19; //selecting the first piece 
    public const int GAME_STATE_CLASSIC_MODE_STEP_2 = 20; //checking second pieces as player selects 
    public const int GAME_STATE_CLASSIC_MODE_STEP_3 = 21; //checking final pieces as player selects 
        
    /// <summary>
    /// Static but not readonly, so any code can replace the array or change its elements at run
    /// time. It has six entries, and the first is 0.
    /// </summary>
    public static float[] MASTERY_MULTIPLIERS = new float[] { 0, 1.0f, 1.2f, 1.5f, 2.0f, 3.0f };
    public static float DOUBLE_TAP_TIMER = .4f;
    /// <summary>
    /// Compared with &gt;= against a map's star count: 40 or more opens a map lock directly, and 60
    /// or more opens a super chest.
    /// </summary>
    public const int GAME_STARS_PER_MAP_LOCK = 40;
    public const int GAME_STARS_PER_SUPER_CHEST = 60;

    /// <summary>
    /// The LOG_VAR_ and FIRSTPLAYFUNNEL_ values below all lie between 0 and 17, well under this
    /// count.
    /// </summary>
    public const int logVarCount = 50;


    //log var constants - these never change, and the logger scripts are a little convoluted in structure, so these guys in this form make it possible to read :) 
    public const int LOG_VAR_FIRST_MOVE = 0;

    public const int FIRSTPLAYFUNNEL_INIT_COMPLETE = 1;
    public const int FIRSTPLAYFUNNEL_CLICKPLAY_COMPLETE = 2;
    public const int FIRSTPLAYFUNNEL_TUTORIAL_SHOWN = 3;
    public const int FIRSTPLAYFUNNEL_TUTORIAL_QUIT = 5;
    public const int FIRSTPLAYFUNNEL_FIRSTPIECE_SELECT = 6;
    public const int FIRSTPLAYFUNNEL_FIRSTPIECE_SWAP = 7;
    public const int FIRSTPLAYFUNNEL_FIRST_PIECE_CORRECT = 8;
    public const int FIRSTPLAYFUNNEL_SECOND_PIECE_CORRECT = 9;
    public const int FIRSTPLAYFUNNEL_LASTPOINT_COMPLETE = 15;
    public const int FIRSTPLAYFUNNEL_CONTINUE_COMPLETE = 16;
    public const int FIRSTPLAYFUNNEL_BACKTOMAP_COMPLETE = 17;

    /// <summary>
    /// Bounds are inclusive and checked in rising order, so the first match wins. Example: index 10
    /// gives goal 10, a 9x9 board and maxPieceIndex 9. Index 5 gives goal 5 and 8x8, and index 25
    /// gives goal 20, 12x12 and 14. Boards are always square, and negative indexes fall into the
    /// smallest bucket.
    /// </summary>
    public static LevelConfig GetLevelConfig(int levelIndex)
    {
        LevelConfig config = new LevelConfig();

        if(levelIndex <= 5)
        {
            config.goal = 5;

        } else if(levelIndex <= 20)
        {
            config.goal = 10;
        } else if(levelIndex <= 40)
        {
            config.goal = 20;
        }
        else
        {
            config.goal = 25;
        }

        if (levelIndex <= 1)
        {
            config.boardHeight = 6;
            config.boardWidth = 6;

        } else if(levelIndex <= 4)
        {
            config.boardHeight = 7;
            config.boardWidth = 7;
        } else if(levelIndex <= 8)
        {
            config.boardHeight = 8;
            config.boardWidth = 8;
        } else if(levelIndex <= 12)
        {
            config.boardHeight = 9;
            config.boardWidth = 9;
        } else if(levelIndex <= 20)
        {
            config.boardHeight = 10;
            config.boardWidth = 10;
        }
        else
        {
            config.boardHeight = 12;
            config.boardWidth = 12;
        }

        if (levelIndex <= 12)
        {
            config.maxPieceIndex = 9;
        }
        else
        {
            config.maxPieceIndex = 14;
        }

        return config;
    }
        
    //touch input
    public static bool IsPointerOverUIObject()
    {
        // EventSystem.current is used directly, so the scene needs an EventSystem. A raycast at
        // the current mouse position through every UI raycaster returns true on any hit, and a new
        // list is allocated on each call.
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        List<RaycastResult> touchesOverUI = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, touchesOverUI);
        return touchesOverUI.Count > 0;
    }
}
