/*
 * Models one puzzle level as a grid with a land type and a chip type per cell, plus an answer made
 * of point groups, each group being one chip's cells in the solved layout. Scores and PassedTime
 * are stored in PlayerPrefs under keys built from the package title and this level's index in the
 * package, so Package must be set before they are read or written. UpdateHardness rates the level
 * by counting where each answer shape could fit. GetChips turns every answer group into a Chip
 * game object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Level
{
	public string Name;
	public int Width;
	public int Height;

	public float Stars3;
	public float Stars2;
	public float Stars1;

	public LandType[,] Land;
	public ChipType[,] Chips;
	/// <summary>
	/// Cells one chip covers in the solution, plus the rotation count that GetChip copies onto the
	/// built Chip.
	/// </summary>
	public class AnswerChip : List<IntPoint>
	{
		public int RotationCount;
	}
	public List<AnswerChip> Answer;

	public int HintsCount;

	public int Hardness;
	
    public Level(string name, int width, int height)
    {
	    Name = name;
	    Width = width;
	    Height = height;

	    Land = new LandType[width, height];
	    Chips = new ChipType[width, height];
	    Answer = new List<AnswerChip>();
    }

	/// <summary>
	/// Key is title + index + "Scores", e.g. title "A" and index 2 give "A2Scores"; a missing key
	/// reads as 0.
	/// </summary>
	public int Scores
	{
		get
		{
			if (PlayerPrefs.HasKey(Package.Title + Package.Levels.IndexOf(this) + "Scores"))
			{
				return PlayerPrefs.GetInt(Package.Title + Package.Levels.IndexOf(this) + "Scores");
			}
			return 0;
		}
		set
		{
			PlayerPrefs.SetInt(Package.Title + Package.Levels.IndexOf(this) + "Scores", value);
		}
	}

	public float PassedTime
	{
		get
		{
			if (PlayerPrefs.HasKey(Package.Title + Package.Levels.IndexOf(this) + "PassedTime"))
			{
				return PlayerPrefs.GetFloat(Package.Title + Package.Levels.IndexOf(this) + "PassedTime");
			}
			return 0;
		}
		set
		{
			PlayerPrefs.SetFloat(Package.Title + Package.Levels.IndexOf(this) + "PassedTime", value);
		}
	}

	public Package Package;

	public enum ChipType { Empty, Bear, Fish, None }
	public enum LandType { Land, Water, Eskimo }

	/// <summary>
	/// Drops the first five characters, and if one character is left, rebuilds the name with a
	/// leading zero: "Level7" becomes "Level07", while "Level12" is returned unchanged. Names
	/// shorter than five characters make Remove throw.
	/// </summary>
	public string SameLengthName
	{
		get
		{
			var sub = Name.Remove(0, 5);
			if (sub.Length == 1) return "Level0" + sub;
			return Name;
		}
	}

	/// <summary>
	/// Hardness is the sum, over all answer chips, of how many placements each shape has; it needs
	/// Answer, Land and Chips to be filled first.
	/// </summary>
	public void UpdateHardness()
	{
		Hardness = 0;
		foreach (var item in Answer)
		{
			Hardness += GetPositionsCount(item);
		}
	}

	/// <summary>
	/// Slides the shape so its first point lands on every grid cell in turn. For example, points
	/// (2,3),(3,3) tried at (0,0) map to (0,0),(1,0). A placement counts only if every point stays
	/// inside the grid, bears land on Land and fish on Water; other chip types need only bounds.
	/// Rotations are not tried, and an empty group throws at index 0.
	/// </summary>
	private int GetPositionsCount(AnswerChip answerChip)
	{
		var startX = answerChip[0].X;
		var startY = answerChip[0].Y;
		var positionsCount = 0;

		for (int x = 0; x < Width; x++)
		{
			for (int y = 0; y < Height; y++)
			{
				var success = true;
				foreach (var point in answerChip)
				{
					int xPoint = point.X - startX + x;
					int yPoint = point.Y - startY + y;
					if (xPoint < 0 || xPoint >= Width || yPoint <0 || yPoint >= Height
						|| (Chips[point.X, point.Y] == ChipType.Bear && Land[xPoint, yPoint] != LandType.Land)
						|| (Chips[point.X, point.Y] == ChipType.Fish && Land[xPoint, yPoint] != LandType.Water))
					{
						success = false;
						break;
					}
				}

				if (success) positionsCount++;
			}
		}

		return positionsCount;
	}
	
	/// <summary>
	/// Eskimo cells get an obstacle, Water an empty object, and everything else the rendered land
	/// texture.
	/// </summary>
	public GameObject GetLandPart(int x, int y)
	{
		switch (Land[x, y])
		{
			case LandType.Eskimo:
				return ResourcesStorage.GetObstacle();
			case LandType.Water:
				return new GameObject();
			default: 
				return RenderHelper.RenderPicture("Land", ResourcesStorage.GetLandTexture(), 1.7f);
		}
	}

	public Character GetChipPartCharacter(int x, int y)
	{
		switch (Chips[x, y])
		{
			case ChipType.Bear:
				return PackageResourcesStorage.GetPirateObject();
			case ChipType.Fish:
				return PackageResourcesStorage.GetFishObject();
			default: return null;
		}
	}

	public List<Chip> GetChips()
	{
		var chips = new List<Chip>();
		foreach (var answerChip in Answer)
		{
			chips.Add(GetChip(answerChip));
		}
		return chips;
	}

	/// <summary>
	/// Parts are laid out around the shape's bounding box. For width 3, LeftBorder is -0.5 - 2 + 1
	/// = -1.5, RightBorder is 1.5 and xOffset is -1, so the columns sit at -1, 0 and 1.
	/// </summary>
	Chip GetChip(AnswerChip answerChip)
	{
		var chip = new GameObject("chip").AddComponent<Chip>();

		chip.RotationCount = answerChip.RotationCount;
		
		int minX = int.MaxValue;
		int minY = int.MaxValue;
		int maxX = int.MinValue;
		int maxY = int.MinValue;

		foreach (var point in answerChip)
		{
			if (point.X > maxX)
			{
				maxX = point.X;
			}
			if (point.X < minX)
			{
				minX = point.X;
			}
			if (point.Y > maxY)
			{
				maxY = point.Y;
			}
			if (point.Y < minY)
			{
				minY = point.Y;
			}
		}

		chip.AnswerPosition = new IntPoint(minX, minY);

		chip.Width = maxX - minX + 1;
		chip.Height = maxY - minY + 1;

		
		chip.LeftBorder = -0.5f - (chip.Width + 1) / 2 + 1f;
		chip.RightBorder = chip.LeftBorder + chip.Width;
		chip.BottomBorder = -0.5f - (chip.Height + 1) / 2 + 1f;
		chip.TopBorder = chip.BottomBorder + chip.Height;
		
		var xOffset = (-(chip.Width + 1) / 2 + 1);
		var yOffset = -(chip.Height + 1) / 2 + 1;

		chip.TouchManagers = new List<TouchManager>();
		chip.Parts = new List<GameObject>();
		chip.Characters = new List<Character>();
		chip.ChipParts = new  Dictionary<IntPoint, ChipType>();
		// When a fish cell is followed in list order by another fish, the first cell gets no
		// character. The next iteration then places one double-fish object halfway between the two
		// parts, turned 90 degrees when they differ in y.
		var doubleFish = false;

		for (int i = 0; i < answerChip.Count; i++)
		{
			var chipPart = RenderHelper.RenderBackgroundPicture("ChipPartBackground", ResourcesStorage.ChipBasicTexture);
			chip.Backgrounds.Add(chipPart.transform.GetChild(0).gameObject);
            chip.TouchManagers.Add(chipPart.AddComponent<TouchManager>());
			chip.Parts.Add(chipPart);
			chipPart.transform.parent = chip.gameObject.transform;
			var x = xOffset - minX + answerChip[i].X;
			var y = yOffset - minY + answerChip[i].Y;
			chipPart.transform.localPosition = new Vector3(x, y, -0.01f);

			// Keys are local cell positions, so a duplicate point in one group would make Add
			// throw.
			chip.ChipParts.Add(new IntPoint(x, y), Chips[answerChip[i].X, answerChip[i].Y]);

			if (doubleFish)
			{
				var fish = PackageResourcesStorage.GetDoubleFishObject();
				doubleFish = false;
				fish.transform.parent = chipPart.transform;
				fish.transform.localPosition = new Vector3((-chipPart.transform.position.x + chip.Parts[i - 1].transform.position.x) / 2f, 
					(-chipPart.transform.position.y + chip.Parts[i - 1].transform.position.y) / 2f, -0.05f);
				chip.Characters.Add(fish);
				if (chipPart.transform.position.y != chip.Parts[i - 1].transform.position.y)
				{
					fish.transform.Rotate(Vector3.forward, 90);
				}
			}
			else
			{
				if (i < answerChip.Count - 1 &&
				    Chips[answerChip[i].X, answerChip[i].Y] == ChipType.Fish &&
				    Chips[answerChip[i + 1].X, answerChip[i + 1].Y] == ChipType.Fish)
				{
					doubleFish = true;
					continue;
				}

				var character = GetChipPartCharacter(answerChip[i].X, answerChip[i].Y);
				if (character != null)
				{
					character.transform.parent = chipPart.transform;
					character.transform.localPosition = new Vector3(0, 0, -0.05f);
					chip.Characters.Add(character);
				}
			}
		}

		var outline = new OutlineHelper(answerChip).GetOutline(chip.Outlines);
		outline.transform.parent = chip.transform;
		// Uses the same offset as the parts, so the outline lines up with them.
		outline.transform.localPosition = new Vector3(xOffset - minX, yOffset - minY, -0.02f);

		// Centre of the borders relative to the chip's current local position.
		chip.GeometricOffset = new Vector2((chip.RightBorder + chip.LeftBorder) / 2f - chip.gameObject.transform.localPosition.x,
			(chip.TopBorder + chip.BottomBorder) / 2f - chip.gameObject.transform.localPosition.y);

		chip.CacheBasicOptions();

		return chip;
	}

	/// <summary>
	/// Empty fits any land, a bear fits only Land and a fish only Water; every other pair,
	/// including None, is rejected.
	/// </summary>
	public static bool ChipLandPossible(LandType landType, ChipType chipType)
	{
		if (chipType == ChipType.Empty) return true;
		if (chipType == ChipType.Bear && landType == LandType.Land) return true;
		if (chipType == ChipType.Fish && landType == LandType.Water) return true;
		return false;
	}
}
