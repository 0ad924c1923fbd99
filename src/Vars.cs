/*
 * Values shared by the scripts: the screen and camera, the packages and the one in play, and the
 * player's hints and purchases, which are kept in PlayerPrefs so they outlive a restart.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Vars
{
	public static float ScreenHeight;

	public static Camera MainCamera;

	public static bool UseTouches;

	public static List<Package> Packages;

	public static Package CurrentPackage;

	private static readonly string[] TITLES = new string[] { "Reef", "Battle", "Kraken", "Storm" };

	// Stars needed to open each package; each total can be reached in the packages before it.
	private static readonly int[] STARS_TO_OPEN = new int[] { 0, 12, 18, 24 };

	private static List<Package> openedPackages = new List<Package>();

	public static void LoadPackages()
	{
		Packages = new List<Package>();
		for (int i = 0; i < TITLES.Length; i++)
		{
			Package package = new Package("Packages/" + TITLES[i] + "/");
			package.Title = TITLES[i];
			package.StarsToOpen = STARS_TO_OPEN[i];
			Packages.Add(package);
		}
		openedPackages = Packages.FindAll(p => !p.Locked);
	}

	// Returns a package that is open now and was not when last looked, else null.
	public static Package GetNewOpenedPackages()
	{
		Package newOpened = Packages.Find(p => !p.Locked && !openedPackages.Contains(p));
		openedPackages = Packages.FindAll(p => !p.Locked);
		return newOpened;
	}

	// Stars over all packages.
	public static int Scores
	{
		get
		{
			int scores = 0;
			foreach (Package package in Packages)
			{
				scores += package.Scores;
			}
			return scores;
		}
	}

	public static int Hints
	{
		get { return PlayerPrefs.HasKey("Hints") ? PlayerPrefs.GetInt("Hints") : 3; }
		set { PlayerPrefs.SetInt("Hints", value); }
	}

	public static bool Ads
	{
		get { return !PlayerPrefs.HasKey("Ads") || PlayerPrefs.GetInt("Ads") == 1; }
		set { PlayerPrefs.SetInt("Ads", value ? 1 : 0); }
	}

	public static bool AllChests
	{
		get { return PlayerPrefs.GetInt("AllChests") == 1; }
		set { PlayerPrefs.SetInt("AllChests", value ? 1 : 0); }
	}

	public static bool FBPosted
	{
		get { return PlayerPrefs.GetInt("FBPosted") == 1; }
		set { PlayerPrefs.SetInt("FBPosted", value ? 1 : 0); }
	}

	public static bool AskForFB
	{
		get { return !PlayerPrefs.HasKey("AskForFB") || PlayerPrefs.GetInt("AskForFB") == 1; }
		set { PlayerPrefs.SetInt("AskForFB", value ? 1 : 0); }
	}
}
