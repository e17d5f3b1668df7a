/// <summary>
/// Gives the puzzle's effects their GameCore SOUND_ numbers, so FX_SUCCESS shares COIN_ADD's sound
/// and FX_CLICK shares CLICK_BUTTON's.
/// </summary>
public class SoundsScenes {

	public const int FX_PLAYBUTTON		= GameCore.SOUND_TAP6;
	public const int FX_PIECEDROP		= GameCore.SOUND_WOOD1;
	public const int FX_COIN_TICK		= GameCore.SOUND_POP;
	public const int FX_SUCCESS			= GameCore.SOUND_TREASURE;
	public const int FX_SUCCESSBONUS	= GameCore.SOUND_BONUS;
	public const int FX_NEWHIGHSCORE	= GameCore.SOUND_WIN_BIG;
	public const int FX_LEVELCOMPLETE	= GameCore.SOUND_WIN;
	public const int FX_FIREWORKS		= GameCore.SOUND_FIREWORK;
	public const int FX_CLICK			= GameCore.SOUND_TAP1;
	public const int FX_TAP				= GameCore.SOUND_TAP2;
}
