/*
 * Keeps prefab lists loaded from Resources and hands out new random instances chosen by the title
 * of Vars.CurrentPackage. LoadResources must run before any getter, because the lists stay null
 * until it fills them. Each list is laid out in equal blocks, one block per package in the order
 * default, "Battle", "Kraken", "Storm": obstacles and pirates in threes, fish in twos and double
 * fish one each. A getter picks an index range inside the block for the current title, with any
 * other title falling to the first block. It then instantiates a copy and returns either the copy
 * or its Character component.
 */
using UnityEngine;
using System.Collections.Generic;

public static class PackageResourcesStorage
{
	private static List<GameObject> pirates;
	private static List<GameObject> fish;
	private static List<GameObject> doubleFish;
	private static List<GameObject> obstacles;

    /// <summary>
    /// Random.Range with ints excludes its upper bound, so for "Kraken" Random.Range(6, 9) yields
    /// 6, 7 or 8, which are the three Kraken obstacles loaded fourth through sixth in blocks of
    /// three.
    /// </summary>
    public static GameObject GetObstacle()
	{
		GameObject result;
		switch (Vars.CurrentPackage.Title)
		{
		case "Battle":
			result = obstacles[Random.Range(3, 6)];
			break;
		case "Kraken":
			result = obstacles[Random.Range(6, 9)];
			break;
		case "Storm":
			result = obstacles[Random.Range(9, 12)];
			break;
		default:
			result = obstacles[Random.Range(0, 3)];
			break;
		}
		return Object.Instantiate(result) as GameObject;
	}

	/// <summary>
	/// For the themed packages, one call in five (see isBasic) draws from the shared first pirates.
	/// The other calls draw from the package's own block of three. For "Storm", a basic draw picks
	/// from indices 0 to 8, so it can also return Battle or Kraken pirates.
	/// </summary>
	public static Character GetPirateObject()
	{
		GameObject go;
		switch (Vars.CurrentPackage.Title)
		{
		case "Battle":
			if (isBasic())
			{
				go = pirates[Random.Range(0, 3)];
			}
			else
			{
				go = pirates[Random.Range(3, 6)];
			}
			break;
		case "Kraken":
			if (isBasic())
			{
				go = pirates[Random.Range(0, 3)];
			}
			else
			{
				go = pirates[Random.Range(6, 9)];
			}
			break;
		case "Storm":
			if (isBasic())
			{
				go = pirates[Random.Range(0, 9)];
			}
			else
			{
				go = pirates[Random.Range(9, 12)];
			}
			break;
		default:
			go = pirates[Random.Range(0, 3)];
			break;
		}
		return (Object.Instantiate(go) as GameObject).GetComponent<Character>();
	}

	/// <summary>
	/// The fish list holds two prefabs per package, so "Storm" maps to indices 6 and 7.
	/// </summary>
	public static Character GetFishObject()
	{
		GameObject go;
		switch (Vars.CurrentPackage.Title)
		{
		case "Battle":
			go = fish[Random.Range(2, 4)];
			break;
		case "Kraken":
			go = fish[Random.Range(4, 6)];
			break;
		case "Storm":
			go = fish[Random.Range(6, 8)];
			break;
		default:
			go = fish[Random.Range(0, 2)];
			break;
		}
		return (Object.Instantiate(go) as GameObject).GetComponent<Character>();
	}

	/// <summary>
	/// Each package has exactly one double fish, so no random choice is made here.
	/// </summary>
	public static Character GetDoubleFishObject()
	{
		GameObject go;
		switch (Vars.CurrentPackage.Title)
		{
		case "Battle":
			go = doubleFish[1];
			break;
		case "Kraken":
			go = doubleFish[2];
			break;
		case "Storm":
			go = doubleFish[3];
			break;
		default:
			go = doubleFish[0];
			break;
		}
		return (Object.Instantiate(go) as GameObject).GetComponent<Character>();
	}

	/// <summary>
	/// The order of the Add calls defines the index blocks that the getters rely on, so a new
	/// prefab must be inserted in its package's block and the getter ranges shifted to match. A
	/// path that fails to load still adds a null entry, so the indices keep their positions.
	/// </summary>
	public static void LoadResources()
	{
		obstacles = new List<GameObject>();
		obstacles.Add(Resources.Load("Prefabs/Obstacles/Reef01") as GameObject);
		obstacles.Add(Resources.Load("Prefabs/Obstacles/Reef02") as GameObject);
		obstacles.Add(Resources.Load("Prefabs/Obstacles/Reef03") as GameObject);
		obstacles.Add(Resources.Load("Prefabs/Obstacles/Battle01") as GameObject);
		obstacles.Add(Resources.Load("Prefabs/Obstacles/Battle02") as GameObject);
		obstacles.Add(Resources.Load("Prefabs/Obstacles/Battle03") as GameObject);
		obstacles.Add(Resources.Load("Prefabs/Obstacles/Kraken01") as GameObject);
		obstacles.Add(Resources.Load("Prefabs/Obstacles/Kraken02") as GameObject);
		obstacles.Add(Resources.Load("Prefabs/Obstacles/Kraken03") as GameObject);
		obstacles.Add(Resources.Load("Prefabs/Obstacles/Storm01") as GameObject);
		obstacles.Add(Resources.Load("Prefabs/Obstacles/Storm02") as GameObject);
		obstacles.Add(Resources.Load("Prefabs/Obstacles/Storm03") as GameObject);
		pirates = new List<GameObject>();
		pirates.Add(Resources.Load("Prefabs/Characters/Pirates/Pirate01") as GameObject);
		pirates.Add(Resources.Load("Prefabs/Characters/Pirates/Pirate02") as GameObject);
		pirates.Add(Resources.Load("Prefabs/Characters/Pirates/Pirate03") as GameObject);
		pirates.Add(Resources.Load("Prefabs/Characters/Pirates/Pirate04") as GameObject);
		pirates.Add(Resources.Load("Prefabs/Characters/Pirates/Pirate05") as GameObject);
		pirates.Add(Resources.Load("Prefabs/Characters/Pirates/Pirate06") as GameObject);
		pirates.Add(Resources.Load("Prefabs/Characters/Pirates/Pirate07") as GameObject);
		pirates.Add(Resources.Load("Prefabs/Characters/Pirates/Pirate08") as GameObject);
		pirates.Add(Resources.Load("Prefabs/Characters/Pirates/Pirate09") as GameObject);
		pirates.Add(Resources.Load("Prefabs/Characters/Pirates/Pirate10") as GameObject);
		pirates.Add(Resources.Load("Prefabs/Characters/Pirates/Pirate11") as GameObject);
		pirates.Add(Resources.Load("Prefabs/Characters/Pirates/Pirate12") as GameObject);
		// Fish prefabs are split between this list and doubleFish by file number; the double fish
		// are loaded below.
		fish = new List<GameObject>();
		fish.Add(Resources.Load("Prefabs/Characters/Fish/Fish02") as GameObject);
		fish.Add(Resources.Load("Prefabs/Characters/Fish/Fish03") as GameObject);
		fish.Add(Resources.Load("Prefabs/Characters/Fish/Fish05") as GameObject);
		fish.Add(Resources.Load("Prefabs/Characters/Fish/Fish06") as GameObject);
		fish.Add(Resources.Load("Prefabs/Characters/Fish/Fish08") as GameObject);
		fish.Add(Resources.Load("Prefabs/Characters/Fish/Fish09") as GameObject);
		fish.Add(Resources.Load("Prefabs/Characters/Fish/Fish11") as GameObject);
		fish.Add(Resources.Load("Prefabs/Characters/Fish/Fish12") as GameObject);
		doubleFish = new List<GameObject>();
		doubleFish.Add(Resources.Load("Prefabs/Characters/Fish/Fish01") as GameObject);
		doubleFish.Add(Resources.Load("Prefabs/Characters/Fish/Fish04") as GameObject);
		doubleFish.Add(Resources.Load("Prefabs/Characters/Fish/Fish07") as GameObject);
		doubleFish.Add(Resources.Load("Prefabs/Characters/Fish/Fish10") as GameObject);
	}

	/// <summary>
	/// Random.Range(0, 5) returns 0 to 4, so this is true with a probability of one in five.
	/// </summary>
	private static bool isBasic()
	{
		if (Random.Range(0, 5) == 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Groups a basic, a selected and an error texture for one character.
	/// </summary>
	private class CharacterTextureSet
	{
		public Texture basic;
		public Texture selected;
		public Texture error;
	}
}
