/*
 * Runs one puzzle level: it lays out the board tiles and the chips in two side columns, tracks
 * which board cells each dropped chip covers, and detects when every cell is filled. Init builds
 * the board, the chips and an all-None gameField, then applies the level's preset hints.
 * ChipMovingManager events drive drag start, move, rotate and drop, and a drop flows through
 * SetChipPosition into UpdateGameField and CheckGameField. A full board stops the timer, records
 * the score and runs EndLevel, whose victory screen callbacks restart, advance or leave. Chip draw
 * order is kept in chipsZDictionary, keyed by z depth, and reshuffled by MoveChipToTheTop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    private const string CONFIRM_SHOP = "Not enough hints!\nWonna visit shop?";

    private const string CONFIRM_EXIT = "Do you want\nto exit level?";

    private const string CONFIRM_RESET = "Do you want\nto restart level?"; 

	public TouchManager HintButton;

	public TouchManager MenuButton;

    public TouchManager RestartButton;

	public TouchManager TutorialButton;

    public UILabel hasHints;

    public GameObject levelNumberObject;

    public UILabel levelNumber;

    public GameObject water;

    public GameObject kraken;

	public GameObject tutorial;

    public static Level CurrentLevel;

	public LevelTimer levelTimer;

	public VictoryScreen victoryScreen;

    public CompletePackageScreen completePackageScreen;

    public List<Level.ChipType> testGameField = new List<Level.ChipType>();

    private const float OFFSET = 0.01f;

    private const float LEFT_VERTICAL_LINE_X = -0.245f;

    private const float RIGHT_VERTICAL_LINE_X = 0.245f;

    private const float LEFT_RIGHT_AREA_SCALE = 0.23f;

    private const float FIELD_FRAME_OFFSET_SCALE = 0.03f;

    private const float START_GRID_POSITION = -0.235f;

    private const float GRID_LINE_LENGTH = 0.47f;

    private const float CHIP_WIDTH = 0.225f;

    private const float LEFT_CHIP_POSITION = -0.3725f;

    private const float RIGHT_CHIP_POSITION = 0.3725f;

    private const float VERTICAL_OBJECTS_OFFSET = 0.012f;

    private const float LEFT_RIGHT_OUT_OFFSET = 0.02f;

    private const float DELTA_CHIPS_Z = 0.04f;

    private const float START_CHIPS_Z = -0.1f;

    private const float LEFT_LIMIT_OUT = -0.49f;

    private const float LEFT_LIMIT_IN =  -0.255f;

    private const float RIGHT_LIMIT_OUT = 0.49f;

    private const float RIGHT_LIMIT_IN = 0.255f;

    /// <summary>
    /// Number of hints applied since Init. It is also the index in renderedChips of the next chip a
    /// hint will place, so hints solve chips in list order.
    /// </summary>
    private int hintCount;

    /// <summary>
    /// Lowest z handed out by RenderChips, one DELTA_CHIPS_Z step per chip. MoveChipToTheTop treats
    /// this slot as the top.
    /// </summary>
    private float lastChipsZ;

    /// <summary>
    /// Maps each z slot to the chip in it. The keys are START_CHIPS_Z minus whole multiples of
    /// DELTA_CHIPS_Z, for example -0.14, -0.18 and -0.22 for three chips. Lookups in
    /// MoveChipToTheTop depend on recomputing those same float values.
    /// </summary>
    private Dictionary<float, GameObject> chipsZDictionary;

    private GameObject grid;

    private GameObject chipsHolder;

    private List<Chip> renderedChips;

    /// <summary>
    /// Width of one board cell, GRID_LINE_LENGTH divided by the level width. It is also the scale
    /// of a chip sitting on the board, so one chip unit spans one cell.
    /// </summary>
    private float gridScaleValue;

    /// <summary>
    /// Scale for chips off the board, set so the largest chip side spans CHIP_WIDTH.
    /// </summary>
    private float chipScaleValue;

    /// <summary>
    /// Cell occupancy indexed [x, y]. None means empty; any other value is the type of the chip
    /// part covering that cell.
    /// </summary>
    private Level.ChipType[,] gameField;

    private float levelTime;

    private const float DELTA_SCALE_VALUE = 0.01f;

    /// <summary>
    /// Set once the board is full, which freezes the timer in Update until Init clears it.
    /// </summary>
    private bool victory;

    void Start()
    {
        HintButton.transform.localScale = Vector3.one * InterfaceManager.BUTTONS_SCALE;
        HintButton.transform.localPosition = new Vector3(-0.35f, -(Vars.ScreenHeight - 0.1f) / 2f, START_CHIPS_Z);
        // Once every chip has been hinted the click does nothing, and no hint is spent. With no
        // hints left, it offers the shop instead.
        HintButton.Click += () =>
        {
            if (hintCount >= renderedChips.Count)
            {
                return;
            }
            if (Vars.Hints > 0)
            {
                SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.HORN);
                --Vars.Hints;
                hasHints.text = Vars.Hints.ToString();
                Hint();
            }
            else
            {
                ShowShopPopup();
            }
        };

        levelNumberObject.transform.localPosition = new Vector3(-0.48f, Vars.ScreenHeight / 2f - 0.04f, START_CHIPS_Z);

        MenuButton.transform.localScale = Vector3.one * InterfaceManager.BUTTONS_SCALE;
        MenuButton.transform.localPosition = new Vector3(0.45f, -(Vars.ScreenHeight - 0.1f) / 2f, START_CHIPS_Z);
        MenuButton.Click += () =>
        {
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CLICK);
            ShowExitPopup();
        };

        RestartButton.transform.localScale = Vector3.one * InterfaceManager.BUTTONS_SCALE;
        RestartButton.transform.localPosition = new Vector3(0.35f, -(Vars.ScreenHeight - 0.1f) / 2f, START_CHIPS_Z);
        RestartButton.Click += () =>
        {
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CLICK);
            InterfaceManager.Instance.popupManager.ShowConfirmationDialog(CONFIRM_RESET, RestartWithAnalytics, null);
        };

		TutorialButton.transform.localScale = new Vector3(0.05f, 0.1f, 0.075f);
		TutorialButton.transform.localPosition = new Vector3(0.45f, (Vars.ScreenHeight - 0.1f) / 2f, START_CHIPS_Z);
		TutorialButton.Click += () =>
		{
		    SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CLICK);
		    tutorial.SetActive(true);
		};
		// Tapping the tutorial overlay hides it again.
		tutorial.GetComponent<TouchManager>().Click += () => tutorial.SetActive(false);

		// The victory screen's restart goes straight to Restart, so unlike the confirmation path
		// it logs no restart analytics.
		victoryScreen.onNextLevel += LoadNextLevel;
		victoryScreen.onRestart += Restart;
		victoryScreen.onExit += ReturnToMenu;

		victoryScreen.gameObject.SetActive(false);

		// The tutorial opens automatically only while the "Tutorial" PlayerPrefs key is absent,
		// and setting the key prevents it from opening again.
		if (!PlayerPrefs.HasKey ("Tutorial")) 
		{
			tutorial.gameObject.SetActive(true);
			PlayerPrefs.SetInt("Tutorial", 1);
		}
    }

    void OnEnable()
    {
        // Refreshes the label whenever the object becomes active, so it always matches Vars.Hints.
        hasHints.text = Vars.Hints.ToString();
    }

    void Update()
    {
        // Time accumulates only until the board is full. The timer receives the running total, not
        // the frame delta.
        if (!victory)
        {
            levelTime += Time.deltaTime;
            levelTimer.UpdateTime(levelTime);
        }
    }

    public void ShowShopPopup()
    {
        InterfaceManager.Instance.popupManager.ShowConfirmationDialog(CONFIRM_SHOP, GoToTheShop, null);
    }

    private void GoToTheShop()
    {
        InterfaceManager.Instance.OpenShop();
    }

    public void ShowExitPopup()
    {
        InterfaceManager.Instance.popupManager.ShowConfirmationDialog(CONFIRM_EXIT, ReturnToMenuWithAnalytics, null);
    }

    /// <summary>
    /// Rebuilds everything for CurrentLevel, which must be set first. Restart and LoadNextLevel
    /// reuse this method. The order matters: RenderChips fills renderedChips and gameField is reset
    /// before the preset hints run, because Hint moves chips and writes cells.
    /// </summary>
    public void Init()
    {
        // The shown number is the 1-based position of CurrentLevel in the package's level list.
        levelNumber.text = "Level: " + (Vars.CurrentPackage.Levels.IndexOf(CurrentLevel) + 1);
        hasHints.text = Vars.Hints.ToString();
        water.GetComponent<Renderer>().material.mainTexture = Vars.CurrentPackage.Water;
        water.GetComponent<FlexibleBackground>().FitToScreen();
        RenderLand();
        RenderChips();
        gameField = new Level.ChipType[CurrentLevel.Width, CurrentLevel.Height];
        for (int i = 0; i < CurrentLevel.Width; ++i)
        {
            for (int j = 0; j < CurrentLevel.Height; ++j)
            {
                gameField[i, j] = Level.ChipType.None;
            }
        }
        // The level's preset hints are applied for free here, placing the first HintsCount chips.
        // Vars.Hints is not touched.
        hintCount = 0;
        for (int i = 0; i < CurrentLevel.HintsCount; ++i)
        {
            Hint();
        }

        levelTime = 0;
        levelTimer.Init(CurrentLevel);
        victory = false;

        // The kraken object is shown only for the package titled "Kraken".
        kraken.gameObject.SetActive(Vars.CurrentPackage.Title == "Kraken");

        Analytics.Instance.StartLevel(CurrentLevel);
    }

    /// <summary>
    /// Destroys any previous grid and builds a new one holding the side panels, the frame and one
    /// land tile per cell.
    /// </summary>
    private void RenderLand()
    {
        if (grid != null)
        {
            Destroy(grid);
        }
        grid = new GameObject("Grid");

        // For example, width 4 gives a cell of 0.1175. Tiles are then 0.1075 wide, which leaves an
        // OFFSET gap between them. Column 0 is centred at -0.235 + 0.05875 = -0.17625.
        gridScaleValue = GRID_LINE_LENGTH / CurrentLevel.Width;

        float delta = gridScaleValue - OFFSET;
        float pos = START_GRID_POSITION + gridScaleValue / 2f;

        // Areas
        float area;
        var LeftArea = RenderHelper.RenderPicturePerfect("LeftArea", ResourcesStorage.AreaLeftTexture, out area, LEFT_RIGHT_AREA_SCALE);
        LeftArea.transform.parent = grid.transform;
        LeftArea.transform.localPosition = new Vector3(-0.385f, -(area - Vars.ScreenHeight) / 2, 0);
        var RightArea = RenderHelper.RenderPicturePerfect("RightArea", ResourcesStorage.AreaRightTexture, out area, LEFT_RIGHT_AREA_SCALE);
        RightArea.transform.parent = grid.transform;
        RightArea.transform.localPosition = new Vector3(0.385f, -(area - Vars.ScreenHeight) / 2, 0);

        // Field Frame
        Texture fieldFrameTexture = ResourcesStorage.FieldFrameTexture;
        // Boards of 4x3 and 5x4 get their own frame textures, and every other size uses the
        // default frame.
        if (CurrentLevel.Width == 4 && CurrentLevel.Height == 3)
        {
            fieldFrameTexture = ResourcesStorage.FieldFrame4x3Texture;
        } 
        else if (CurrentLevel.Width == 5 && CurrentLevel.Height == 4)
        {
            fieldFrameTexture = ResourcesStorage.FieldFrame5x4Texture;
        }
        var FieldFrame = RenderHelper.RenderPicturePerfect("FieldFrame", fieldFrameTexture, out area, 0.53f);
        FieldFrame.transform.parent = grid.transform;
        FieldFrame.transform.localPosition = new Vector3(0, (area - 0.5f) / 2, -0.03f);

        grid.transform.parent = transform;
        grid.transform.localPosition = new Vector3(0, 0, -0.01f);

        for (int i = 0; i < CurrentLevel.Width; ++i)
        {
            for (int j = 0; j < CurrentLevel.Height; ++j)
            {
                GameObject go = CurrentLevel.GetLandPart(i, j);
                go.transform.parent = grid.transform;
                go.transform.localScale = new Vector3(delta, delta, 1);
                // Land tiles sit at z -0.02 and all other tiles at -0.01. Rows are raised by
                // VERTICAL_OBJECTS_OFFSET, the same offset SetChipPositionOnGrid adds, so placed
                // chips line up with the tiles.
                go.transform.localPosition = new Vector3(pos + i * gridScaleValue, pos + j * gridScaleValue + VERTICAL_OBJECTS_OFFSET, CurrentLevel.Land[i, j] == Level.LandType.Land ? -0.02f : -0.01f);
            }
        }
    }

    /// <summary>
    /// Destroys the old holder, takes fresh chips from the level, sizes them for the side columns,
    /// attaches drag handling and stacks them down the two columns.
    /// </summary>
    private void RenderChips()
    {
        if (chipsHolder != null)
        {
            Destroy(chipsHolder);
        }
        chipsHolder = new GameObject("ChipsHolder");

        renderedChips = CurrentLevel.GetChips();
        bool leftFlag = false;
        float leftY = Vars.ScreenHeight / 2f;
        float rightY = Vars.ScreenHeight / 2f;

        // size is the largest width or height over all chips. For example, a largest side of 3
        // gives a chipScaleValue of 0.075.
        int size = 0;
        foreach (Chip chip in renderedChips)
        {
            if (chip.Width > size)
            {
                size = chip.Width;
            }
            if (chip.Height > size)
            {
                size = chip.Height;
            }
        }

        chipScaleValue = CHIP_WIDTH / size;

        lastChipsZ = START_CHIPS_Z;
        chipsZDictionary = new Dictionary<float, GameObject>();
        // leftFlag starts false, so the first chip goes to the right column and the columns
        // alternate from there. Each column stacks downward from the top of the screen.
        foreach (Chip chip in renderedChips)
        {
            chip.gameObject.transform.parent = chipsHolder.transform;
            chip.gameObject.transform.localScale = new Vector3(chipScaleValue, chipScaleValue, 1);
            // Each chip takes the next z slot 0.04 lower, and the slot is recorded in
            // chipsZDictionary at the end of the loop.
            lastChipsZ = lastChipsZ - DELTA_CHIPS_Z;
            ChipMovingManager chipMovingManager = chip.gameObject.AddComponent<ChipMovingManager>();
            chipMovingManager.MovingStarted += OnChipStartMoving;
            chipMovingManager.MovingFinished += OnChipFinishedMoving;
            chipMovingManager.Moving += OnChipMoving;
            chipMovingManager.Rotate += OnChipRotated;
            chipMovingManager.Init(chip);
            if (leftFlag)
            {
                leftY = leftY - chipScaleValue * chip.TopBorder - OFFSET;
                chip.gameObject.transform.localPosition = new Vector3(LEFT_CHIP_POSITION - chip.GeometricOffset.x * chipScaleValue - LEFT_RIGHT_OUT_OFFSET, leftY, lastChipsZ);
                leftY = leftY + chipScaleValue * chip.BottomBorder;
                float yPos = chip.gameObject.transform.localPosition.y + chipScaleValue * chip.BottomBorder;
                // A chip reaching below the bottom strip is pushed up so its bottom edge sits 0.1
                // + OFFSET above the screen bottom. The column cursor is then reset near the top
                // edge, so later chips in that column start from the top again.
                if (yPos < -Vars.ScreenHeight / 2 + OFFSET + 0.1f)
                {
                    chip.gameObject.transform.localPosition += new Vector3(0, -Vars.ScreenHeight / 2 + OFFSET + 0.1f - yPos);
                    leftY = Vars.ScreenHeight / 2 + chipScaleValue * chip.BottomBorder * 1.5f;
                }
            }
            else
            {
                rightY = rightY - chipScaleValue * chip.TopBorder - OFFSET;
                chip.gameObject.transform.localPosition = new Vector3(RIGHT_CHIP_POSITION - chip.GeometricOffset.x * chipScaleValue + LEFT_RIGHT_OUT_OFFSET, rightY, lastChipsZ);
                rightY = rightY + chipScaleValue * chip.BottomBorder;
                float yPos = chip.gameObject.transform.localPosition.y + chipScaleValue * chip.BottomBorder;
                if (yPos < -Vars.ScreenHeight / 2 + OFFSET + 0.1f)
                {
                    chip.gameObject.transform.localPosition += new Vector3(0, -Vars.ScreenHeight / 2 + OFFSET + 0.1f - yPos);
                    rightY = Vars.ScreenHeight / 2 + chipScaleValue * chip.BottomBorder * 1.5f;
                }
            }
            chipsZDictionary.Add(lastChipsZ, chip.gameObject);
            leftFlag = !leftFlag;
        }

        chipsHolder.transform.parent = transform;
        chipsHolder.transform.localPosition = new Vector3(0, 0, -0.01f);
    }

    private void OnChipRotated(GameObject go, float angle)
    {
        Chip chip = go.GetComponent<Chip>();
        chip.Rotate(angle);
    }

    /// <summary>
    /// While a chip is dragged, its horizontal extent is measured at board scale. If it lies within
    /// ±0.25, the chip takes board size and is flagged over the board; otherwise it takes
    /// side-column size. DELTA_SCALE_VALUE enlarges the held chip slightly, and the flag set here
    /// decides where SetChipPosition drops it.
    /// </summary>
    private void OnChipMoving(GameObject go)
    {
        Chip chip = go.GetComponent<Chip>();
        if (go.transform.localPosition.x + chip.RightBorder * gridScaleValue - gridScaleValue/2 < 0.25f 
            && go.transform.localPosition.x + chip.LeftBorder * gridScaleValue + gridScaleValue/2 > -0.25f)
        {
            go.transform.localScale = new Vector3(gridScaleValue + DELTA_SCALE_VALUE, gridScaleValue + DELTA_SCALE_VALUE, 1);
            chip.IsOverTheBoard = true;
        }
        else
        {
            go.transform.localScale = new Vector3(chipScaleValue + DELTA_SCALE_VALUE, chipScaleValue + DELTA_SCALE_VALUE, 1);
            chip.IsOverTheBoard = false;
        }
    }

    /// <summary>
    /// Every chip between go's slot and lastChipsZ moves one slot back, then go takes lastChipsZ
    /// and all z values are reapplied. Example: with slots -0.14 A, -0.18 B and -0.22 C, moving A
    /// gives -0.14 B, -0.18 C, -0.22 A. go's current z must be an exact dictionary key.
    /// </summary>
    private void MoveChipToTheTop(GameObject go)
    {
        for (float i = go.transform.localPosition.z; i > lastChipsZ; i -= DELTA_CHIPS_Z)
        {
            chipsZDictionary[i] = chipsZDictionary[i - DELTA_CHIPS_Z];
        }
        chipsZDictionary[lastChipsZ] = go;
        foreach (var order in chipsZDictionary)
        {
            order.Value.transform.localPosition = new Vector3(order.Value.transform.localPosition.x, order.Value.transform.localPosition.y, order.Key);
        }
    }

    /// <summary>
    /// The dragged chip frees its cells first. Any other chip left over the board but unplaced
    /// because of a conflict, and not selected, is then retried at its stored coordinates, since it
    /// may fit now.
    /// </summary>
    private void OnChipStartMoving(GameObject go)
    {
        MoveChipToTheTop(go);

        Chip chip = go.GetComponent<Chip>();
        chip.SetNormalState();
        chip.Select();
        RemoveChipFromGameField(chip);

        // Если пересеклись другие фишки - обновляем их
        foreach (var otherChip in renderedChips)
        {
            if (otherChip != chip && otherChip.IsOverTheBoard && !otherChip.IsOnBoard && !otherChip.Selected)
            {
                UpdateGameField(otherChip, otherChip.BoardXCoord, otherChip.BoardYCoord);
            }
        }
    }

    /// <summary>
    /// On release the chip snaps onto the grid or is clamped into a side column, depending on the
    /// IsOverTheBoard flag set while it was dragged. The locate sound plays only for a chip dropped
    /// over the board.
    /// </summary>
    private void OnChipFinishedMoving(GameObject go)
    {
        Chip chip = go.GetComponent<Chip>();
        chip.Unselect();
        SetChipPosition(chip, isHint: false);
        if (chip.IsOverTheBoard)
        {
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CHIP_LOCATE);
        }
    }

    private void SetChipPosition(Chip chip, bool isHint)
    {
        if (chip.IsOverTheBoard)
        {
            SetChipPositionOnGrid(chip);
        }
        else 
        {
            SetChipPositionOutsideGrid(chip);
        }
    }

    /// <summary>
    /// Restores side-column scale, then clamps the chip into the column on its side of x = 0.
    /// Vertically it keeps the chip below the top edge and above the bottom strip of 0.1 + OFFSET
    /// where the buttons sit.
    /// </summary>
    private void SetChipPositionOutsideGrid(Chip chip)
    {
        var chipGO = chip.gameObject;
        chipGO.transform.localScale = new Vector3(chipScaleValue, chipScaleValue, 1);
        float leftEdge = chipGO.transform.localPosition.x + chipScaleValue * chip.LeftBorder;
        float rightEdge = chipGO.transform.localPosition.x + chipScaleValue * chip.RightBorder;
        if (chipGO.transform.localPosition.x > 0)
        {
            // Right column: a left edge inside 0.275 is pushed out to RIGHT_LIMIT_IN +
            // LEFT_RIGHT_OUT_OFFSET. For example, a left edge at 0.2 moves by 0.055 + 0.02 and
            // ends at 0.275.
            if (leftEdge < 0.275f)
            {
                chipGO.transform.localPosition = new Vector3(chipGO.transform.localPosition.x + (RIGHT_LIMIT_IN - leftEdge) + LEFT_RIGHT_OUT_OFFSET, chipGO.transform.localPosition.y, chipGO.transform.localPosition.z);
            }
            if (rightEdge > RIGHT_LIMIT_OUT)
            {
                chipGO.transform.localPosition = new Vector3(chipGO.transform.localPosition.x - (rightEdge - RIGHT_LIMIT_OUT), chipGO.transform.localPosition.y, chipGO.transform.localPosition.z);
            }
        }
        else
        {
            if (leftEdge < LEFT_LIMIT_OUT)
            {
                chipGO.transform.localPosition = new Vector3(chipGO.transform.localPosition.x + (LEFT_LIMIT_OUT - leftEdge), chipGO.transform.localPosition.y, chipGO.transform.localPosition.z);
            }
            // Left column mirror: a right edge past -0.275 is pulled back to LEFT_LIMIT_IN -
            // LEFT_RIGHT_OUT_OFFSET.
            if (rightEdge > -0.275f)
            {
                chipGO.transform.localPosition = new Vector3(chipGO.transform.localPosition.x - (rightEdge - LEFT_LIMIT_IN) - LEFT_RIGHT_OUT_OFFSET, chipGO.transform.localPosition.y, chipGO.transform.localPosition.z);
            }
        }
        float topEdge = chipGO.transform.localPosition.y + chipScaleValue * chip.TopBorder;
        float bottomEdge = chipGO.transform.localPosition.y + chipScaleValue * chip.BottomBorder;
        if (topEdge > Vars.ScreenHeight / 2 - OFFSET)
        {
            chipGO.transform.localPosition = new Vector3(chipGO.transform.localPosition.x, chipGO.transform.localPosition.y - (topEdge - Vars.ScreenHeight / 2 + OFFSET), chipGO.transform.localPosition.z);
        }
        if (bottomEdge < -Vars.ScreenHeight / 2 + OFFSET + 0.1f)
        {
            chipGO.transform.localPosition = new Vector3(chipGO.transform.localPosition.x, chipGO.transform.localPosition.y + (-Vars.ScreenHeight / 2 - bottomEdge + OFFSET + 0.1f), chipGO.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Snaps the chip to the nearest column and row centre, then steps the index until the chip's
    /// borders fit inside the board. Here j is the column and i the row. Borders are in cell units
    /// around the anchor cell's centre, so borders of -0.5 and 0.5 allow j from 0 to Width - 1.
    /// </summary>
    private void SetChipPositionOnGrid(Chip chip)
    {
        chip.transform.localScale = new Vector3(gridScaleValue, gridScaleValue, 1);

        // Horizontal centering
        int i = 0, j = 0;
        float minDiff = float.MaxValue;
        for (int k = 0; k < CurrentLevel.Width; ++k)
        {
            float diff = Mathf.Abs(START_GRID_POSITION + k * gridScaleValue + gridScaleValue / 2 - chip.gameObject.transform.localPosition.x);
            if (diff < minDiff)
            {
                minDiff = diff;
                j = k;
            }
        }

        // Horizontal boarders
        for (; j + chip.LeftBorder + 0.5f < 0; j++) { }
        // For example, on a board of width 4 a RightBorder of 1.5 limits j to at most 2.
        for (; j + chip.RightBorder + 0.5f > CurrentLevel.Width; j--) { }

        chip.gameObject.transform.localPosition = new Vector3(START_GRID_POSITION + j * gridScaleValue + gridScaleValue / 2, chip.gameObject.transform.localPosition.y, chip.gameObject.transform.localPosition.z);

        // Vertical centering
        minDiff = float.MaxValue;
        for (int k = 0; k < CurrentLevel.Height; ++k)
        {
            float diff = Mathf.Abs(START_GRID_POSITION + k * gridScaleValue + gridScaleValue / 2 - chip.gameObject.transform.localPosition.y);
            if (diff < minDiff)
            {
                minDiff = diff;
                i = k;
            }
        }

        // Vertical boarders
        for (; i + chip.BottomBorder + 0.5f < 0; i++) { }
        for (; i + chip.TopBorder + 0.5f > CurrentLevel.Height; i--) { }

        chip.gameObject.transform.localPosition = new Vector3(chip.gameObject.transform.localPosition.x, START_GRID_POSITION + i * gridScaleValue + gridScaleValue / 2 + VERTICAL_OBJECTS_OFFSET, chip.gameObject.transform.localPosition.z);

        // The column is passed first and the row second, matching gameField's [x, y] order.
        UpdateGameField(chip, j, i);
    }

    /// <summary>
    /// Stores the coordinates even if placement fails, so OnChipStartMoving can retry the chip
    /// later. Parts are written one at a time. The first part that lands off the board, on a filled
    /// cell, or on land that ChipLandPossible rejects undoes the cells written so far, shows the
    /// error state and returns before the victory check.
    /// </summary>
    private void UpdateGameField(Chip chip, int horizontalIndex, int verticalIndex)
    {
        chip.BoardXCoord = horizontalIndex;
        chip.BoardYCoord = verticalIndex;

        List<IntPoint> occupiedTiles = new List<IntPoint>();
        foreach (var chipPart in chip.ChipParts)
        {
            int i = chipPart.Key.X + horizontalIndex;
            int j = chipPart.Key.Y + verticalIndex;
            if (i < 0 || i >= CurrentLevel.Width || j < 0 || j >= CurrentLevel.Height || gameField[i, j] != Level.ChipType.None || !Level.ChipLandPossible(CurrentLevel.Land[i, j], chipPart.Value))
            {
                foreach (IntPoint ip in occupiedTiles)
                {
                    gameField[ip.X, ip.Y] = Level.ChipType.None;
                }
                chip.IsOnBoard = false;
                chip.SetErrorState();
                return;
            }
            else
            {
                gameField[i, j] = chipPart.Value;
                occupiedTiles.Add(new IntPoint(i, j));
                chip.IsOnBoard = true;
                chip.SetNormalState();
            }
        }
        UpdateTestGamefield();
        CheckGameField();
    }

    /// <summary>
    /// Copies gameField into the public list. A foreach over a 2D array runs the last index
    /// fastest, so the order is [0,0], [0,1] and so on, column by column.
    /// </summary>
    private void UpdateTestGamefield()
    {
        testGameField.Clear();

        foreach (var item in gameField)
        {
            testGameField.Add(item);
        }
    }

    /// <summary>
    /// Returns at the first empty cell, so only a fully covered board wins. A win freezes the
    /// timer, records the score from levelTime and starts the end sequence.
    /// </summary>
    private void CheckGameField()
    {
        for (int i = 0; i < CurrentLevel.Width; ++i)
        {
            for (int j = 0; j < CurrentLevel.Height; ++j)
            {
                if (gameField[i, j] == Level.ChipType.None)
                {
                    return;
                }
            }
        }

        SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.WIN);
        int currentScores = Vars.CurrentPackage.CompleteLevel(CurrentLevel, levelTime);
        victory = true;
        Analytics.Instance.CompleteLevel(CurrentLevel);
        StartCoroutine(EndLevel(currentScores));
    }

    /// <summary>
    /// Runs in sequence. It first plays the animation for a newly opened package, if any. Next
    /// comes the package-complete screen if this was the package's last level, and finally the
    /// victory screen with the score.
    /// </summary>
    private IEnumerator EndLevel(int currentScores)
    {
        Package newOpenedPackage = Vars.GetNewOpenedPackages();
        if (newOpenedPackage != null)
        {
            yield return StartCoroutine(OpenPackage(newOpenedPackage));
        }

        if (Vars.CurrentPackage.Levels.IndexOf(CurrentLevel) == Vars.CurrentPackage.Levels.Count - 1)
        {
            yield return StartCoroutine(completePackageScreen.Show());
        }

        victoryScreen.Show(currentScores);

    }

    /// <summary>
    /// Loads and plays the opening animation, holds it for half a second and destroys it. It then
    /// picks an image path by package title, with a default for other titles, and passes it with a
    /// message naming the package to FB.Post.
    /// </summary>
    private IEnumerator OpenPackage(Package package)
    {
        var packAnimation = (Instantiate(Resources.Load("Prefabs/PackageOpenAnimation")) as GameObject).GetComponent<PackageOpenAnimation>();
        packAnimation.transform.localPosition = new Vector3(0, 0, -1.0f);
        yield return StartCoroutine(packAnimation.Play(package.OpenAnimationFrames));
        yield return new WaitForSeconds(0.5f);
        Destroy(packAnimation.gameObject);

        string picturePath = "https://media.example/default_icon.png";
        switch (package.Title)
        {
            case "Kraken":
                picturePath = "https://media.example/KrakenOpen.png";
                break;
            case "Battle":
                picturePath = "https://media.example/BattleOpen.png";
                break;
            case "Storm":
                picturePath = "https://media.example/StormOpen.png";
                break;
        }
            
        FB.Post(string.Format("Caramba! {0} chest is opened now! New adventures are waiting for me! #ShipwreckedShambles", package.Title), picturePath);
    }

    /// <summary>
    /// Advances to the level after the current one in the package list and rebuilds the scene; the
    /// victory screen's next-level callback calls it.
    /// </summary>
    private void LoadNextLevel()
    {
        CurrentLevel = Vars.CurrentPackage.Levels[Vars.CurrentPackage.Levels.IndexOf(CurrentLevel) + 1];
        Init();
    }

    /// <summary>
    /// Does nothing for a chip not on the board, because a failed placement has already cleared its
    /// own cells. Otherwise it clears the cells at the stored coordinates. No victory check
    /// follows, since removal cannot fill the board.
    /// </summary>
    private void RemoveChipFromGameField(Chip chip)
    {
        if (!chip.IsOnBoard)
        {
            return;
        }

        foreach (var chipPart in chip.ChipParts)
        {
            int i = chipPart.Key.X + chip.BoardXCoord;
            int j = chipPart.Key.Y + chip.BoardYCoord;
            gameField[i, j] = Level.ChipType.None;
        }
        chip.IsOnBoard = false;
        UpdateTestGamefield();
    }

    /// <summary>
    /// Places renderedChips[hintCount] at its answer. First it clears that chip and every later
    /// chip over the board from gameField, so the answer cells are free. Chips before hintCount are
    /// earlier hints and are left alone.
    /// </summary>
    private void Hint()
    {
        if (hintCount >= renderedChips.Count)
        {
            return;
        }
        Analytics.Instance.Hint();
        Chip chip = renderedChips[hintCount];

        // Обновляем поле
        for (int i = hintCount; i < renderedChips.Count; ++i)
        {
            if (i == hintCount || renderedChips[i].IsOverTheBoard)
            {
                RemoveChipFromGameField(renderedChips[i]);
            }
        }

        // Сбрасываем вращение
        chip.transform.rotation = Quaternion.identity;
        ChipMovingManager chipMovingManager = chip.GetComponent<ChipMovingManager>();
        chipMovingManager.RotateCharacters(0);
        chip.RestoreBasicOptions();

        // Ставим фишку в ответ
        chip.transform.position = new Vector3(
            START_GRID_POSITION + (chip.AnswerPosition.X - chip.LeftBorder) * gridScaleValue,
            START_GRID_POSITION + (chip.AnswerPosition.Y - chip.BottomBorder) * gridScaleValue,
            chip.transform.position.z);

        // Forced true so that SetChipPosition snaps the chip onto the grid.
        chip.IsOverTheBoard = true;

        // The hinted chip is snapped first, then the later chips are re-snapped around it and any
        // that now conflict show the error state. Each is raised to the top z in loop order.
        for (int i = hintCount; i < renderedChips.Count; ++i)
        {
            if (i == hintCount || renderedChips[i].IsOverTheBoard)
            {
                SetChipPosition(renderedChips[i], true);
                MoveChipToTheTop(renderedChips[i].gameObject);
            }
        }

        chip.SetHintState();
        chipMovingManager.Hold();
        ++hintCount;
    }

    /// <summary>
    /// The exit confirmation path logs the exit, while the victory screen's exit goes straight to
    /// ReturnToMenu.
    /// </summary>
    private void ReturnToMenuWithAnalytics()
    {
        Analytics.Instance.ExitLevel(CurrentLevel);
        ReturnToMenu();
    }

    private void ReturnToMenu()
    {
        InterfaceManager.Instance.SetState(InterfaceManager.GameState.SelectLevelMenu);
    }

    private void RestartWithAnalytics()
    {
        Analytics.Instance.RestartLevel(CurrentLevel);
        Restart();
    }

    /// <summary>
    /// A restart rebuilds the level through Init. That resets hintCount and reapplies only the
    /// level's preset hints, and any Vars.Hints already spent stay spent.
    /// </summary>
    private void Restart()
    {
        Init();
    }
}
