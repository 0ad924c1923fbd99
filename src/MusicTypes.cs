/// <summary>
/// Music that can be chosen; NONE is the zero and default value.
/// </summary>
public enum MusicTypes
{
	NONE,
	MENU,
	PLAY_IN_GAME
}
