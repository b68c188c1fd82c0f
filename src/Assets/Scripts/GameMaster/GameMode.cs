/// <summary>
/// The kinds of game; N5GameMaster.gameMode holds one, and CHALLENGE makes a wave clear go to
/// BREAK_ONESHOT instead of BREAK.
/// </summary>
public enum GameMode
{
	NORMAL = 0,
	CHALLENGE,
	CLASSIC,
	FIELD,
}
