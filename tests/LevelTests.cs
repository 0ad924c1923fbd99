/*
 * Drives the game through its level screen and checks what the player sees and what gets saved:
 * placing and turning chips, winning, the package-complete and chest-opening sequences, hints,
 * restart and tutorial prompts, and the skull timer bars. Each test starts with StartToMenu, opens
 * the first chest and starts a level before acting. Most tests end with NoErrors, so a logged
 * error fails them. The two helpers read the level manager's field, so chip placement can be
 * checked by how many cells are filled.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>
    /// Counts the cells that hold any chip type other than None, so an empty field gives 0.
    /// </summary>
    private static int Filled(Level.ChipType[] field) { return field.Count(c => c != Level.ChipType.None); }

    /// <summary>
    /// The manager is looked up on each read, and ToArray copies the list, so a value a test holds
    /// is a snapshot that later moves do not change.
    /// </summary>
    private static Level.ChipType[] Field { get { return Find("LevelManager").GetComponent<LevelManager>().testGameField.ToArray(); } }

    [Fact]
    public void ChipsSnapFillOrShowTheirErrorStayInTheSideAreasAndTurnWithTheirCells()
    {
        StartToMenu();
        OpenChest();
        StartLevel(1);
        Assert.Equal("3", Text("HintsCount"));
        // Level 1 is expected to have 3 + 9 = 12 children under Grid, and three chips.
        Assert.Equal(3 + 9, Find("Grid").transform.childCount);
        Assert.Equal(ResourcesStorage.FieldFrameTexture, Find("FieldFramePicture").GetComponent<Renderer>().material.mainTexture);
        Chip[] chips = Chips;
        Assert.Equal(3, chips.Length);

        // Dropping the third chip at cell (0, 1) is refused: the chip stays off the board, its
        // first background turns red, and no field cell is filled.
        DragChip(chips[2], 0, 1);
        Assert.False(chips[2].IsOnBoard);
        Assert.Equal(Color.red, chips[2].Backgrounds[0].GetComponent<Renderer>().material.color);
        Assert.Equal(0, Filled(Field));

        // PlaceChip puts the chip where it fits, which fills 2 cells. Dragging the second chip to
        // (1, 1) is then refused, and the count stays at 2.
        PlaceChip(chips[2]);
        Assert.True(chips[2].IsOnBoard);
        Assert.Equal(2, Filled(Field));
        DragChip(chips[1], 1, 1);
        Assert.False(chips[1].IsOnBoard);
        Assert.Equal(2, Filled(Field));

        // The cell keys are saved before the tap, so the turned set can be compared with each
        // saved cell passed through IntPoint.Rotate.
        var cells = chips[0].ChipParts.Keys.ToList();
        TapChip(chips[0]);
        float angle;
        Vector3 axis;
        chips[0].transform.rotation.ToAngleAxis(out angle, out axis);
        // Multiplying angle by axis.z folds the axis sign into the angle, so a clockwise quarter
        // turn about z reads as -90 whichever sign ToAngleAxis gives the axis.
        Assert.Equal(-90f, angle * axis.z, 2);
        // Both sides are sorted by X and then by Y, because the order of the dictionary keys is
        // not part of what is checked.
        Assert.Equal(cells.Select(c => c.Rotate()).OrderBy(c => c.X).ThenBy(c => c.Y), chips[0].ChipParts.Keys.OrderBy(c => c.X).ThenBy(c => c.Y));
        Vector3 p = Camera.main.WorldToScreenPoint(chips[1].Parts[0].transform.position);
        // The second chip is dragged to 5 pixels from the right screen edge. Its right border,
        // scaled into local space, must then lie between 0.25 and about 0.49, and the chip must be
        // off the board.
        Driver.Drag(p.x, p.y, Screen.width - 5, p.y);
        Driver.Frames(2);
        Assert.InRange(chips[1].transform.localPosition.x + chips[1].transform.localScale.x * chips[1].RightBorder, 0.25f, 0.49f + 1e-4f);
        Assert.False(chips[1].IsOverTheBoard);

        NoErrors();
    }

    [Fact]
    public void WinGivesStarsSavesProgressAndShowsTheVictoryScreen()
    {
        StartToMenu();
        OpenChest();
        StartLevel(1);
        // Level 1 is solved at once, well inside Stars3, so it scores 3 stars and moves progress
        // to 1.
        SolveLevel();
        Assert.Equal(3, PlayerPrefs.GetInt("Reef0Scores"));
        Assert.Equal(1, PlayerPrefs.GetInt("ReefProgress"));
        // No object named win_sound exists; the win is heard through the WIN effect source.
        Assert.True(Find("win_sound") == null);
        Assert.True(Engine.Objects.First(go => go.name == "WIN").GetComponent<AudioSource>().isPlaying);
        Assert.Equal(new[] { "Textures/levelComplete" }, Enumerable.Range(1, 3).Select(i => Get<Renderer>("VictoryStar" + i).material.mainTexture.name).Distinct());
        // A hint tap on the victory screen spends nothing: the count stays 3, and only one
        // CompleteLevel event is logged.
        Tap("HintButton");
        Assert.Equal(3, Vars.Hints);
        Assert.Single(Regex.Matches(Output, "TrackEvent: CompleteLevel"));
        Tap("VictoryNextBtn");
        Assert.Equal("Level: 2", Text("LevelNumber"));
        Assert.Null(Find("VictoryScreen"));
        // Waiting one second past Stars3 before solving level 2 drops it to 2 stars, so the third
        // star shows the inverted texture.
        Driver.Wait(LevelManager.CurrentLevel.Stars3 + 1);
        SolveLevel();
        Assert.Equal(2, PlayerPrefs.GetInt("Reef1Scores"));
        Assert.Equal("Textures/levelCompleteInverted", Get<Renderer>("VictoryStar3").material.mainTexture.name);
        Tap("VictoryExitBtn");
        Assert.True(Find("SelectLevelMenu") != null);
        NoErrors();
    }

    [Fact]
    public void LastLevelShowsThePackageCompleteScreenFirstWithNoNext()
    {
        // Progress 9 unlocks the tenth level, the last one in the package.
        PlayerPrefs.SetInt("ReefProgress", 9);
        StartToMenu();
        OpenChest();
        Assert.Null(Find("NextPageBtn"));
        StartLevel(10);
        SolveLevel();
        Assert.True(Find("CompletePackageFade") != null);
        // While the package-complete fade shows, hint and restart taps are ignored: hints stay at
        // 3 and no confirm popup opens.
        Tap("HintButton");
        Tap("RestartButton");
        Assert.Equal(3, Vars.Hints);
        Assert.Null(Find("Popup"));
        // The background appears after 3 seconds. The victory screen waits for a tap on it and
        // then offers no next button.
        Driver.Wait(3);
        Assert.True(Find("CompletePackageBackground") != null);
        Assert.Null(Find("VictoryScreen"));
        Tap("CompletePackageBackground");
        Driver.Frames(2);
        Assert.True(Find("VictoryScreen") != null);
        Assert.Null(Find("VictoryNextBtn"));
        Assert.Single(Regex.Matches(Output, "TrackEvent: CompleteLevel"));
        NoErrors();
    }

    [Fact]
    public void AWinThatOpensALockedChestPlaysItsAnimationAndPostsAboutIt()
    {
        // Levels 2 to 4 already hold 3 stars each, so solving level 1 opens a chest and starts its
        // animation.
        for (int i = 1; i < 4; i++) PlayerPrefs.SetInt("Reef" + i + "Scores", 3);
        StartToMenu();
        OpenChest();
        StartLevel(1);
        SolveLevel();
        Assert.True(Find("PackageOpenAnimation(Clone)") != null);
        Chip chip = Chips[0];
        Vector3 before = chip.transform.position, p = Camera.main.WorldToScreenPoint(chip.Parts[0].transform.position);
        // Drags are ignored while the animation plays, so the chip stays where it was.
        Driver.Drag(p.x, p.y, 50, 50);
        Assert.Equal(before, chip.transform.position);
        // After 7 seconds the post has been made, the animation is gone and the victory screen is
        // up.
        Driver.Wait(7);
        Assert.Contains("FB.Post: Caramba! Battle chest is opened now!", Output);
        Assert.Null(Find("PackageOpenAnimation(Clone)"));
        Assert.True(Find("VictoryScreen") != null);
        NoErrors();
    }

    [Fact]
    public void HintsPlaceTheNextChipOrOfferTheShopAndALevelsHintsComeFree()
    {
        StartToMenu();
        OpenChest();
        StartLevel(1);
        // One hint spends one of the 3 held, plays HORN and puts the first chip on the board. A
        // chip placed this way can no longer be dragged.
        Tap("HintButton");
        Assert.Equal(2, Vars.Hints);
        Assert.Equal("2", Text("HintsCount"));
        Assert.True(Engine.Objects.First(go => go.name == "HORN").GetComponent<AudioSource>().isPlaying);
        Chip chip = Chips[0];
        Assert.True(chip.IsOnBoard);
        Vector3 before = chip.transform.position;
        DragChip(chip, 0, 0);
        Assert.Equal(before, chip.transform.position);
        // Two more hints place the other chips and win the level, which reports hints=3.
        Tap("HintButton");
        Tap("HintButton");
        Assert.Contains("TrackEvent: CompleteLevelReefLevel01[time=20][hints=3]", Output);
        Tap("VictoryNextBtn");

        // With no hints left, the hint button opens a popup whose Yes button leads to the shop.
        Assert.Equal(0, Vars.Hints);
        Tap("HintButton");
        Assert.StartsWith("Not enough hints", Text("PopupText"));
        Tap("YesBtn");
        Assert.True(Find("ShopScreen") != null);
        Tap("ShopMenuBtn");

        // Level 4 has a HintsCount of 1: it starts with its first chip already placed, and
        // Vars.Hints stays at 0.
        PlayerPrefs.SetInt("ReefProgress", 3);
        Tap("LevelMenuButton");
        Tap("YesBtn");
        StartLevel(4);
        Assert.Equal(1, LevelManager.CurrentLevel.HintsCount);
        Assert.True(Chips[0].IsOnBoard);
        Assert.Equal(0, Vars.Hints);
        NoErrors();
    }

    [Fact]
    public void RestartAndMenuAskFirstAndTheTutorialShowsOnceAndFromItsButton()
    {
        StartToMenu();
        OpenChest();
        Driver.Frames(1);
        StartLevel(1);
        Assert.Null(Find("Tutorial"));
        Chip first = Chips[0];
        // No keeps the same chip objects. Yes rebuilds them, so after two frames a different
        // instance comes first.
        Tap("RestartButton");
        Assert.StartsWith("Do you want\nto restart", Text("PopupText"));
        Tap("NoBtn");
        Assert.Same(first, Chips[0]);
        Tap("RestartButton");
        Tap("YesBtn");
        Driver.Frames(2);
        Assert.NotSame(first, Chips[0]);
        Assert.Contains("TrackEvent: RestartLevelReefLevel01[time=0][hints=0]", Output);
        // The tutorial opens from its button and closes on a tap. It does not come back when level
        // 1 is started again.
        Tap("TutorialButton");
        Assert.True(Find("Tutorial") != null);
        Tap("Tutorial");
        Assert.Null(Find("Tutorial"));
        // Leaving the level asks first. Yes logs the exit to both trackers and returns to level
        // select.
        Tap("LevelMenuButton");
        Tap("YesBtn");
        Assert.Contains("TrackEvent: ExitFromLevelReefLevel01", Output);
        Assert.Contains("GA: Design.NewEvent(ExitFromLevel:Reef:Level01", Output);
        Assert.True(Find("SelectLevelMenu") != null);
        StartLevel(1);
        Assert.Null(Find("Tutorial"));
        NoErrors();
    }

    [Fact]
    public void SkullBarsShrinkInTurnAsTheLevelTimePasses()
    {
        StartToMenu();
        OpenChest();
        StartLevel(1);
        Level level = LevelManager.CurrentLevel;
        // After half of Stars3 has passed, Skull3 is at about 0.5 when rounded to one decimal.
        Driver.Wait(level.Stars3 / 2);
        Assert.Equal(0.5f, Find("Skull3").transform.localScale.z, 1);
        // Elapsed time is now (Stars3 + Stars2) / 2, midway between Stars3 and Stars2. Skull3 is
        // empty, Skull2 is at about 0.5 and Skull1 is still full, so the bars drain one after
        // another.
        Driver.Wait(level.Stars2 / 2);
        Assert.Equal(0f, Find("Skull3").transform.localScale.z);
        Assert.Equal(0.5f, Find("Skull2").transform.localScale.z, 1);
        Assert.Equal(1f, Find("Skull1").transform.localScale.z);
        // This brings elapsed time to Stars1 + 1, past the last limit, so all three bars are at 0.
        Driver.Wait(level.Stars1 + 1 - level.Stars3 / 2 - level.Stars2 / 2);
        Assert.Equal(new[] { 0f }, new[] { "Skull1", "Skull2", "Skull3" }.Select(s => Find(s).transform.localScale.z).Distinct());
        NoErrors();
    }
}
