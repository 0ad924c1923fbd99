/*
 * Describes one puzzle piece: its grid footprint in ChipParts, its size, border extents and
 * geometric offset, and the renderers and Character objects that show its state. CacheBasicOptions
 * snapshots the unrotated geometry once. Rotate(float) always restores that snapshot before
 * applying whole quarter turns, so turns never build up across calls. SetErrorState,
 * SetNormalState and SetHintState recolour the backgrounds, swap outline textures by OutlineType
 * and pass the state to every Character. Select and Unselect set Selected and pass the same call
 * to the characters.
 */
using UnityEngine;
using System.Collections.Generic;

public class Chip : MonoBehaviour 
{
    public bool IsOnBoard = false;
    public bool IsOverTheBoard = false;
    public int BoardXCoord = 0;
    public int BoardYCoord = 0;
    public List<TouchManager> TouchManagers;
    public int Width = 0;
    public int Height = 0;
    public float LeftBorder = 0f;
    public float RightBorder = 0f;
    public float TopBorder = 0f;
    public float BottomBorder = 0f;
	public List<GameObject> Backgrounds = new List<GameObject>();
	/// <summary>
	/// Each outline renderer is mapped to its shape, so the state methods can pick the matching
	/// texture from ResourcesStorage.
	/// </summary>
	public Dictionary<GameObject, OutlineType> Outlines = new Dictionary<GameObject, OutlineType>();
    public List<GameObject> Parts;
    public List<Character> Characters;
    public Vector2 GeometricOffset;
    /// <summary>
    /// Grid cells the piece occupies, each with its type. Private Rotate replaces the whole
    /// dictionary with rotated keys rather than editing it in place.
    /// </summary>
    public Dictionary<IntPoint, Level.ChipType> ChipParts;
    public IntPoint AnswerPosition;
    /// <summary>
    /// Snapshot filled by CacheBasicOptions. RestoreBasicOptions and Rotate(float) dereference it,
    /// so CacheBasicOptions must run before either.
    /// </summary>
    private Chip basicOptions;
	
	private Color errorColor = Color.red;
	private Color normalColor = new Color(0.75f, 0.75f, 0.75f, 1f);
	private Color hintColor = new Color(0.3f, 0.5f, 0.3f, 1f);
	
    /// <summary>
    /// Read by ChipMovingManager.Init, which turns the object by RotationCount * 90 degrees about
    /// z.
    /// </summary>
    public int RotationCount = 0;

    /// <summary>
    /// Size, borders and offset are copied by value, but TouchManagers and Parts keep the same list
    /// instances. Only ChipParts gets a fresh dictionary, so later rotations, which replace the
    /// live dictionary, leave the snapshot intact.
    /// </summary>
    public void CacheBasicOptions()
    {        
        this.basicOptions = new Chip();
        this.basicOptions.Width = this.Width;
        this.basicOptions.Height = this.Height;
        this.basicOptions.LeftBorder = this.LeftBorder;
        this.basicOptions.RightBorder = this.RightBorder;
        this.basicOptions.TopBorder = this.TopBorder;
        this.basicOptions.BottomBorder = this.BottomBorder;
        this.basicOptions.GeometricOffset = this.GeometricOffset;
        this.basicOptions.TouchManagers = this.TouchManagers;
        this.basicOptions.Parts = this.Parts;
        this.basicOptions.ChipParts = new Dictionary<IntPoint, Level.ChipType>();
        foreach(KeyValuePair<IntPoint, Level.ChipType> pair in this.ChipParts)
        {
            this.basicOptions.ChipParts.Add(pair.Key, pair.Value);
        }
    }

    /// <summary>
    /// Copies ChipParts again instead of sharing the snapshot's dictionary, so the snapshot stays
    /// usable for any number of later restores.
    /// </summary>
    public void RestoreBasicOptions()
    {
        this.Width = this.basicOptions.Width;
        this.Height = this.basicOptions.Height;
        this.LeftBorder = this.basicOptions.LeftBorder;
        this.RightBorder = this.basicOptions.RightBorder;
        this.TopBorder = this.basicOptions.TopBorder;
        this.BottomBorder = this.basicOptions.BottomBorder;
        this.GeometricOffset = this.basicOptions.GeometricOffset;
        this.TouchManagers = this.basicOptions.TouchManagers;
        this.Parts = this.basicOptions.Parts;
        this.ChipParts = new Dictionary<IntPoint, Level.ChipType>();
        foreach(KeyValuePair<IntPoint, Level.ChipType> pair in this.basicOptions.ChipParts)
        {
            this.ChipParts.Add(pair.Key, pair.Value);
        }
    }
	
	public void SetErrorState()
	{
		foreach(GameObject background in Backgrounds)
		{
			background.GetComponent<Renderer>().material.color = errorColor;
		}
		foreach(KeyValuePair<GameObject, OutlineType> outline in Outlines)
		{
			switch(outline.Value)
			{
				case OutlineType.Line:
				{
					outline.Key.GetComponent<Renderer>().material.mainTexture = ResourcesStorage.ErrorOutlineTexture;
					break;					
				}
				case OutlineType.CornerJoint:
				{
					outline.Key.GetComponent<Renderer>().material.mainTexture = ResourcesStorage.ErrorCornerJointTexture;
					break;										
				}
				case OutlineType.LineJoint:
				{
					outline.Key.GetComponent<Renderer>().material.mainTexture = ResourcesStorage.ErrorLineJointTexture;
					break;													
				}
			}
		}
		foreach(Character character in Characters)
		{
			character.Error();	
		}
	}
	
	public void SetNormalState()
	{
		foreach(GameObject background in Backgrounds)
		{
			background.GetComponent<Renderer>().material.color = normalColor;
		}
		foreach(KeyValuePair<GameObject, OutlineType> outline in Outlines)
		{
			switch(outline.Value)
			{
				case OutlineType.Line:
				{
					outline.Key.GetComponent<Renderer>().material.mainTexture = ResourcesStorage.NormalOutlineTexture;
					break;					
				}
				case OutlineType.CornerJoint:
				{
					outline.Key.GetComponent<Renderer>().material.mainTexture = ResourcesStorage.NormalCornerJointTexture;
					break;										
				}
				case OutlineType.LineJoint:
				{
					outline.Key.GetComponent<Renderer>().material.mainTexture = ResourcesStorage.NormalLineJointTexture;
					break;													
				}
			}
		}
		foreach(Character character in Characters)
		{
			character.Unselect();	
		}
		// Characters get Unselect first and then OnBoard, but OnBoard only for a piece placed on
		// the board.
		if(IsOnBoard)
		{
			foreach(Character character in Characters)
			{
				character.OnBoard();
			}
		}
	}
	
	public void SetHintState()
	{
		foreach(GameObject background in Backgrounds)
		{
			background.GetComponent<Renderer>().material.color = hintColor;
		}
		foreach(KeyValuePair<GameObject, OutlineType> outline in Outlines)
		{
			switch(outline.Value)
			{
				case OutlineType.Line:
				{
					outline.Key.GetComponent<Renderer>().material.mainTexture = ResourcesStorage.HintedOutlineTexture;
					break;					
				}
				case OutlineType.CornerJoint:
				{
					outline.Key.GetComponent<Renderer>().material.mainTexture = ResourcesStorage.HintedCornerJointTexture;
					break;										
				}
				case OutlineType.LineJoint:
				{
					outline.Key.GetComponent<Renderer>().material.mainTexture = ResourcesStorage.HintedLineJointTexture;
					break;													
				}
			}
		}
		foreach(Character character in Characters)
		{
			character.Hint();	
		}
	}
    
    /// <summary>
    /// Converts an absolute angle into a count of single steps, each worth -90 degrees. For 90, the
    /// angle becomes 89.9 and (360 - 89.9)/90 truncates to 3 steps. For 270 it gives 1 step, and 0
    /// takes the else branch and gives 0.
    /// </summary>
    public void Rotate(float angle)
    {
        RestoreBasicOptions();
        if(Mathf.Abs(angle) > 0.1f)
        {
            // Subtracting 0.1 keeps a value just above a multiple of 90 from truncating one step
            // short: 90.00001 gives 3 steps, not 2. A negative angle gives extra steps, so -90
            // gives 5. For size and borders that matches the single step of 270, since they repeat
            // every four steps.
            angle -= 0.1f;
            Rotate((int)((360 - angle)/90));
        }
        else
        {
            Rotate((int)(- angle/90));
        }
    }
    
    /// <summary>
    /// A zero or negative count does nothing.
    /// </summary>
    public void Rotate(int count)
    {
        for(int i = 0; i < count; ++i)
        {
            Rotate();
        }
    }

    /// <summary>
    /// One quarter turn. Every new value is computed from the old ones before any field is written,
    /// because each new border reads an old one. Left takes the old bottom, right the old top, top
    /// the negated old left and bottom the negated old right.
    /// </summary>
    private void Rotate()
    {
        int newWidth = this.Height;
        int newHeight = this.Width;
        float newLeftBorder = this.BottomBorder;
        float newRightBorder = this.TopBorder;
        float newTopBorder = -this.LeftBorder;
        float newBottomBorder = -this.RightBorder;
        // Each axis of the offset moves by the change in the border box's centre. With left -1,
        // right 2, top 1 and bottom -3, the new borders are -3, 1, 1, -2. The x centre goes from
        // 0.5 to -1, a shift of -1.5, and the y centre from -1 to -0.5, a shift of +0.5.
        Vector2 newGeometricOffset = new Vector2(
            this.GeometricOffset.x - (this.RightBorder + this.LeftBorder)/2 + (newRightBorder + newLeftBorder)/2,
            this.GeometricOffset.y - (this.TopBorder + this.BottomBorder)/2 + (newTopBorder + newBottomBorder)/2);
        Dictionary<IntPoint, Level.ChipType> newChipParts = new Dictionary<IntPoint, Level.ChipType>();
        foreach(KeyValuePair<IntPoint, Level.ChipType> pair in this.ChipParts)
        {
            // Dictionary.Add throws if two rotated keys coincide, so IntPoint.Rotate has to map
            // distinct cells to distinct cells.
            newChipParts.Add(pair.Key.Rotate(), pair.Value);
        }
        
        this.Width = newWidth;
        this.Height = newHeight;
        this.LeftBorder = newLeftBorder;
        this.RightBorder = newRightBorder;
        this.TopBorder = newTopBorder;
        this.BottomBorder = newBottomBorder;
        this.GeometricOffset = newGeometricOffset;
        this.ChipParts = newChipParts;
    }
    

    public bool Selected = false;
    
    public void Select()
    {
        this.Selected = true;
        foreach(Character character in Characters)
        {
            character.Select();
        }
    }
    
    public void Unselect()
    {
        this.Selected = false;
        foreach(Character character in Characters)
        {
            character.Unselect();
        }
    }
    
    /// <summary>
    /// Debug text listing size, borders, offset and every grid cell with its type.
    /// </summary>
    public override string ToString()
    {
        string result = string.Format("!!! CHIP !!! Width = {0}, Height ={1}, LeftBorder = {2}, RightBorder = {3}, TopBorder = {4}, BottomBorder = {5}, GeometricOffset = {6}, ",
                                      Width, Height, LeftBorder, RightBorder, TopBorder, BottomBorder, GeometricOffset);
        foreach(KeyValuePair<IntPoint, Level.ChipType> pair in ChipParts)
        {
            result += string.Format("[{0}, {1}]", pair.Key, pair.Value);
        }
        return result;
    }
	
    /// <summary>
    /// Chooses which of the three ResourcesStorage textures an outline renderer gets in each state
    /// method.
    /// </summary>
    public enum OutlineType
	{
		Line,
		CornerJoint,
		LineJoint
	}
}
