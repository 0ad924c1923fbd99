/*
 * String extension methods that map exact, case-sensitive names to Level enum values. Any other
 * input, including null, which falls to the default branch, throws with the input appended to
 * "Invalid data ".
 */
using UnityEngine;

public static class Parser
{
	public static Level.LandType ParseLandType(this string input)
	{
		switch (input)
		{
		case "Land":
			return Level.LandType.Land;
		case "Water":
			return Level.LandType.Water;
		case "Eskimo":
			return Level.LandType.Eskimo;
        default:
            throw new System.Exception("Invalid data " + input);
        }
    }
	public static Level.ChipType ParseChipType(this string input)
	{
		switch (input)
		{
		case "Empty":
			return Level.ChipType.Empty;
		case "Bear":
			return Level.ChipType.Bear;
		case "Fish":
			return Level.ChipType.Fish;
        default:
            throw new System.Exception("Invalid data " + input);
        }
    }
}
