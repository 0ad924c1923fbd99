/*
 * Keeps a static cache of textures and prefabs. LoadResources first lets PackageResourcesStorage
 * load its own assets, then fills each field with Resources.Load by its path. Other code reads the
 * fields directly, for example ScoresBar reads the score icons. So LoadResources has to run before
 * anything reads them. GetLandTexture picks a random wood texture, and GetObstacle passes through
 * to the package storage.
 */
using UnityEngine;

public static class ResourcesStorage
{
	/// <summary>
	/// Every field stays null until LoadResources assigns it. A missing asset, or one that is not a
	/// Texture or GameObject, also leaves the field null because of the as casts.
	/// </summary>
	public static Texture BackgroundTexture;
	public static Texture RedTexture;
	public static Texture BlueTexture;
	/// <summary>
	/// Holds ten wood textures: Wood1 to Wood10 go into indices 0 to 9. GetLandTexture picks one of
	/// them at random.
	/// </summary>
	public static Texture[] LandTextures;
	public static Texture ChipBasicTexture;
	public static Texture NormalOutlineTexture;
	public static Texture NormalLineJointTexture;
	public static Texture NormalCornerJointTexture;
	public static Texture ErrorOutlineTexture;
	public static Texture ErrorLineJointTexture;
	public static Texture ErrorCornerJointTexture;
	public static Texture HintedOutlineTexture;
	public static Texture HintedLineJointTexture;
	public static Texture HintedCornerJointTexture;
	public static Texture AreaLeftTexture;
	public static Texture AreaRightTexture;
	public static Texture FieldFrameTexture;
	public static Texture FieldFrame4x3Texture;
	public static Texture FieldFrame5x4Texture;
	public static Texture PopupBG;
	public static Texture YesBtn;
	public static Texture YesBtnActive;
	public static Texture NoBtn;
	public static Texture NoBtnActive;
	public static Texture ScoresIcon;
	public static Texture ScoresIconInverted;
	
	/// <summary>
	/// These prefab templates come from the Prefabs folder and are assigned in LoadResources next
	/// to the textures.
	/// </summary>
	public static GameObject PlanePrefab;
	public static GameObject TextPrefab;
	public static GameObject PackOpened;
	public static GameObject PackLocked;
	public static GameObject PackTitle;
	public static GameObject LevelBtn;
	
	/// <summary>
	/// Calling this again reloads every field and allocates a new LandTextures array, which
	/// replaces the old one.
	/// </summary>
	public static void LoadResources()
	{
        PackageResourcesStorage.LoadResources();
        BackgroundTexture = Resources.Load("Textures/BasicBackground") as Texture;
		RedTexture = Resources.Load("Textures/RedTexture") as Texture;
		BlueTexture = Resources.Load("Textures/BlueTexture") as Texture;
		// The array size of 10 matches the ten assignments below. Adding a wood texture needs a
		// new size and a new line.
		LandTextures = new Texture[10];
		LandTextures[0] = Resources.Load("Textures/Wood/Wood1") as Texture;
		LandTextures[1] = Resources.Load("Textures/Wood/Wood2") as Texture;
		LandTextures[2] = Resources.Load("Textures/Wood/Wood3") as Texture;
		LandTextures[3] = Resources.Load("Textures/Wood/Wood4") as Texture;
		LandTextures[4] = Resources.Load("Textures/Wood/Wood5") as Texture;
		LandTextures[5] = Resources.Load("Textures/Wood/Wood6") as Texture;
		LandTextures[6] = Resources.Load("Textures/Wood/Wood7") as Texture;
		LandTextures[7] = Resources.Load("Textures/Wood/Wood8") as Texture;
		LandTextures[8] = Resources.Load("Textures/Wood/Wood9") as Texture;
		LandTextures[9] = Resources.Load("Textures/Wood/Wood10") as Texture;
		ChipBasicTexture = Resources.Load("Textures/ChipBasicTexture") as Texture;
		
		PlanePrefab = Resources.Load("Prefabs/BasicPlane") as GameObject;
		TextPrefab = Resources.Load("Prefabs/TextPrefab") as GameObject;
		
		// Chip outline pieces come in three sets: normal, error and hinted. Each set has an
		// outline, a corner joint and a line joint.
		NormalOutlineTexture = Resources.Load("Textures/ChipsOutlines/chips_outline") as Texture;
		NormalCornerJointTexture = Resources.Load("Textures/ChipsOutlines/chips_corner_joint") as Texture;
		NormalLineJointTexture = Resources.Load("Textures/ChipsOutlines/chips_line_joint") as Texture;
		ErrorOutlineTexture = Resources.Load("Textures/ChipsOutlines/error_chips_outline") as Texture;
		ErrorCornerJointTexture = Resources.Load("Textures/ChipsOutlines/error_chips_corner_joint") as Texture;
		ErrorLineJointTexture = Resources.Load("Textures/ChipsOutlines/error_chips_line_joint") as Texture;
		HintedOutlineTexture = Resources.Load("Textures/ChipsOutlines/hinted_chips_outline") as Texture;
		HintedCornerJointTexture = Resources.Load("Textures/ChipsOutlines/hinted_chips_corner_joint") as Texture;
		HintedLineJointTexture = Resources.Load("Textures/ChipsOutlines/hinted_chips_line_joint") as Texture;			
		AreaLeftTexture = Resources.Load("Textures/area_left") as Texture;
		AreaRightTexture = Resources.Load("Textures/area_right") as Texture;
		FieldFrameTexture = Resources.Load("Textures/ui_frame") as Texture;
		FieldFrame4x3Texture = Resources.Load("Textures/ui_frame4x3") as Texture;
		FieldFrame5x4Texture = Resources.Load("Textures/ui_frame5x4") as Texture;
		PopupBG = Resources.Load("Textures/PopupBG") as Texture;
		YesBtn = Resources.Load("Textures/YesBtn") as Texture;
		// The Active variants load the Outline versions of the button images.
		YesBtnActive = Resources.Load("Textures/YesBtnOutline") as Texture;
		NoBtn = Resources.Load("Textures/NoBtn") as Texture;
		NoBtnActive = Resources.Load("Textures/NoBtnOutline") as Texture;
        // ScoresBar shows ScoresIcon for earned points and the inverted icon for the remaining
        // slots.
        ScoresIcon = Resources.Load("Textures/levelComplete") as Texture;
        ScoresIconInverted = Resources.Load("Textures/levelCompleteInverted") as Texture;
		
		PackOpened = Resources.Load("Prefabs/PackButtonOpened") as GameObject;
		PackLocked = Resources.Load("Prefabs/PackButtonLocked") as GameObject;
		PackTitle = Resources.Load("Prefabs/PackTitle") as GameObject;
		LevelBtn = Resources.Load("Prefabs/LevelBtn") as GameObject;
	}
	
	/// <summary>
	/// The int overload of Random.Range excludes its upper bound, so with 10 textures the index is
	/// 0 to 9. This needs LoadResources to have run first, because LandTextures is null until then.
	/// </summary>
	public static Texture GetLandTexture()
	{
		return LandTextures[Random.Range(0, LandTextures.Length)];
	}

    /// <summary>
    /// Obstacles come from PackageResourcesStorage and not from this class.
    /// </summary>
    public static GameObject GetObstacle()
    {
        return PackageResourcesStorage.GetObstacle();
    }
}
