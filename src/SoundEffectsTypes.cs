/// <summary>
/// Sound effects the scripts can play; None is the zero and default value.
/// </summary>
public enum SoundEffectsTypes
{
	None,
	CHIP_LOCATE,
	CLICK,
	ERROR,
	HORN,
	OPEN_CHEST,
	SHIP_BELL,
	WIN,
	WIND
}
