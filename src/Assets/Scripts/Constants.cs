/// <summary>
/// Gives shorter names to GameCore's sound numbers and GameSettings' game states, and defines the
/// classic-mode difficulty numbers 1 to 5 and a few tuning values. Every name on the right follows
/// its source constant.
/// </summary>
public class Constants {

	// sounds (GameCore.soundEffects)
	public const int CLICK_BUTTON	= GameCore.SOUND_TAP1;
	public const int LEVEL_SELECT	= GameCore.SOUND_WOOSH;
	public const int COIN_ADD		= GameCore.SOUND_TREASURE;
	public const int COIN_SPEND		= GameCore.SOUND_SPEND;
	public const int DIAMOND		= GameCore.SOUND_DIAMOND;

	// game states
	public const int STATE_GALLERY					= GameSettings.GAME_STATE_GALLERY;
	public const int STATE_GALLERY_MULTIVIEW		= GameSettings.GAME_STATE_GALLERY_SELECT;
	public const int STATE_PAUSE_MENU_CLASSIC		= GameSettings.GAME_STATE_CLASSIC_MODE_PAUSED;
	public const int STATE_CLASSIC_CHOOSE_MODE		= GameSettings.GAME_STATE_CLASSIC_MODE_STEP_1;
	public const int STATE_CLASSIC_CHOOSE_SIZE		= GameSettings.GAME_STATE_CLASSIC_MODE_STEP_2;
	public const int STATE_CLASSIC_CHOOSE_LEVEL		= GameSettings.GAME_STATE_CLASSIC_MODE_STEP_3;
	/// <summary>
	/// Same value as STATE_CLASSIC_CHOOSE_LEVEL, so the game state cannot tell these apart, and one
	/// switch cannot use both as case labels.
	/// </summary>
	public const int STATE_CLASSIC_LEVEL_SELECTED	= GameSettings.GAME_STATE_CLASSIC_MODE_STEP_3;

	// masteries the classic mode plays
	public const int DIFFICULTY_TINY_SWAP	= 1;
	public const int DIFFICULTY_SMALL_SWAP	= 2;
	public const int DIFFICULTY_MEDIUM_SWAP	= 3;
	public const int DIFFICULTY_SMALL_FLIP	= 4;
	public const int DIFFICULTY_SMALL_ROTATE	= 5;

	public const float SHAKE_SHAKE_AMOUNT_ROTATION = 16f;
	public const float COIN_UPDATE_FREQUENCY = 0.01f;
	public const int DIAMONDS_SAVE_TO_GALLERY = GameSettings.SAVE_TO_GALLERY_COST;
}
