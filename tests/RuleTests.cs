/*
 * Exercises rules inside the game's controllers, mostly by calling them directly rather than
 * through taps. It covers music fades and resume, effect pools, the shape of every shipped level,
 * chip placement and turning, analytics reports, Flurry argument checks, the click distance of
 * touch buttons and crash-date storage. Controllers are reached through their Instance singletons,
 * and a private LevelManager method through reflection. Results are read back from audio sources,
 * PlayerPrefs and the logged Output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    /// <summary>
    /// Returns every AudioSource on objects with this name, one for each pooled copy.
    /// </summary>
    private static AudioSource[] Sources(string name)
    {
        return Engine.Objects.Where(go => go.name == name).Select(go => go.GetComponent<AudioSource>()).ToArray();
    }

    [Fact]
    public void MusicSwitchesWithFadesAndResumesWhereItStoppedAfterMuteAndUnmute()
    {
        StartToMenu();
        SoundEffectsController sound = SoundEffectsController.Instance;
        AudioSource menu = Sources("MENU").Single();
        Driver.Wait(0.5f);
        // The play position after half a second is kept, so resuming can be checked against it.
        float stoppedAt = menu.time;
        Assert.InRange(stoppedAt, 0.1f, 0.9f);
        sound.DisableMusic();
        Driver.Wait(1);
        Assert.False(menu.isPlaying);
        // Enabling music again resumes from that same time, to three decimals, and fades back up
        // to volume 0.5.
        sound.EnableMusic();
        Assert.True(menu.isPlaying);
        Assert.Equal(stoppedAt, menu.time, 3);
        Driver.Wait(1);
        Assert.Equal(0.5f, menu.volume, 3);
        // Switching tracks fades the menu music down over time. It is partway down after half a
        // second and stopped after two seconds, with PLAY_IN_GAME then playing.
        sound.PlayMusic(MusicTypes.PLAY_IN_GAME);
        Driver.Wait(0.5f);
        Assert.InRange(menu.volume, 0.1f, 0.6f);
        Driver.Wait(1.5f);
        Assert.False(menu.isPlaying);
        Assert.True(Sources("PLAY_IN_GAME").Single().isPlaying);
        NoErrors();
    }

    [Fact]
    public void EffectsPlayFromPoolsCappedPerTypeAndNotAtAllWhileDisabled()
    {
        // This effect is played before the menu starts.
        SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CLICK);
        StartToMenu();
        SoundEffectsController sound = SoundEffectsController.Instance;
        // Seven HORN requests leave only five playing, a cap for each type. Two ERROR requests
        // share one source, and None creates no source.
        for (int i = 0; i < 7; i++) sound.PlayEffect(SoundEffectsTypes.HORN);
        sound.PlayEffect(SoundEffectsTypes.ERROR);
        sound.PlayEffect(SoundEffectsTypes.ERROR);
        sound.PlayEffect(SoundEffectsTypes.None);
        Assert.Equal(5, Sources("HORN").Count(s => s.isPlaying));
        Assert.Single(Sources("ERROR"));
        Assert.Empty(Sources("None"));
        sound.PauseAllEffects();
        Assert.False(Sources("HORN")[0].isPlaying);
        sound.UnPauseAllEffects();
        Assert.True(Sources("HORN")[0].isPlaying);
        // A looped WIN is stopped explicitly, and the single play after it has ended within 1.5
        // seconds.
        sound.PlayEffect(SoundEffectsTypes.WIN, true);
        Driver.Wait(1.5f);
        sound.StopEffect(SoundEffectsTypes.WIN);
        sound.PlayEffect(SoundEffectsTypes.WIN);
        Driver.Wait(1.5f);
        Assert.False(Sources("WIN").Single().isPlaying);
        // With effects disabled, a play request leaves the source silent.
        sound.DisableEffects();
        sound.PlayEffect(SoundEffectsTypes.WIN);
        Assert.False(Sources("WIN").Single().isPlaying);
        NoErrors();
    }

    [Fact]
    public void EveryShippedLevelIsCoveredOnceByItsAnswerOnAllowedLandInsideTheScreen()
    {
        // At 1280 by 720, the board of every level must fit on the screen.
        Engine.SetScreen(1280, 720);
        StartToMenu();
        Vars.LoadPackages();
        // The first package has ten levels, and each of the other three has three.
        Assert.Equal(new[] { 10, 3, 3, 3 }, Vars.Packages.Select(p => p.Levels.Count));
        foreach (Level level in Vars.Packages.SelectMany(p => p.Levels))
        {
            List<IntPoint> cells = level.Answer.SelectMany(chip => chip).ToList();
            // The answer chips must cover every cell exactly once, and each covered cell's chip
            // must be allowed on its land.
            Assert.Equal(level.Width * level.Height, cells.Count);
            Assert.Equal(cells.Count, cells.Distinct().Count());
            Assert.All(cells, c => Assert.True(Level.ChipLandPossible(level.Land[c.X, c.Y], level.Chips[c.X, c.Y])));
            // Star limits must rise strictly in time: Stars3 < Stars2 < Stars1.
            Assert.True(level.Stars3 < level.Stars2 && level.Stars2 < level.Stars1);
            LevelManager.CurrentLevel = level;
            // The cell at (0, 0) must sit above and right of the screen origin, and the top-right
            // cell below and left of the far corner.
            Vector3 top = CellOnScreen(level.Width - 1, level.Height - 1), bottom = CellOnScreen(0, 0);
            Assert.True(bottom.x > 0 && bottom.y > 0 && top.x < Screen.width && top.y < Screen.height, level.Name + " leaves the screen");
        }
        Assert.True(Level.ChipLandPossible(Level.LandType.Eskimo, Level.ChipType.Empty));
        Assert.False(Level.ChipLandPossible(Level.LandType.Eskimo, Level.ChipType.Bear));
        Assert.False(Level.ChipLandPossible(Level.LandType.Land, Level.ChipType.Fish));
    }

    [Fact]
    public void AChipOutOfTheBoardFillsNothingAndShowsItsError()
    {
        StartToMenu();
        OpenChest();
        StartLevel(1);
        LevelManager manager = Get<LevelManager>("LevelManager");
        Chip chip = Chips[1];
        // Calls the private placement step with cell (2, 2), which is off the level 1 board. The
        // chip is refused with a red background, and no cell is filled.
        typeof(LevelManager).GetMethod("UpdateGameField", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, new object[] { chip, 2, 2 });
        Assert.False(chip.IsOnBoard);
        Assert.Equal(Color.red, chip.Backgrounds[0].GetComponent<Renderer>().material.color);
        Assert.All(manager.testGameField, c => Assert.Equal(Level.ChipType.None, c));
    }

    [Fact]
    public void ChipTurnsMoveItsCellsAndBordersAndTurningBackRestoresThem()
    {
        // Rotate maps (x, y) to (y, -x), so (1, 2) becomes (2, -1), a clockwise quarter turn.
        Assert.Equal(new IntPoint(2, -1), new IntPoint(1, 2).Rotate());
        StartToMenu();
        OpenChest();
        StartLevel(1);
        Chip chip = Chips[0];
        IntPoint[] cells = chip.ChipParts.Keys.ToArray();
        float left = chip.LeftBorder, bottom = chip.BottomBorder;
        int width = chip.Width, height = chip.Height;
        // Chip.Rotate takes an absolute angle. -90 turns every cell once; 90 afterwards gives
        // three turns from the start, not from -90; and 0 gives the original keys back.
        chip.Rotate(-90f);
        Assert.Equal(cells.Select(c => c.Rotate()).ToArray(), chip.ChipParts.Keys.ToArray());
        // A quarter turn moves the bottom border to the left side and swaps width and height.
        Assert.Equal(bottom, chip.LeftBorder);
        chip.Rotate(90f);
        Assert.Equal(cells.Select(c => c.Rotate().Rotate().Rotate()).ToArray(), chip.ChipParts.Keys.ToArray());
        Assert.Equal(left, chip.BottomBorder);
        Assert.Equal(new[] { height, width }, new[] { chip.Width, chip.Height });
        chip.Rotate(0f);
        Assert.Equal(cells, chip.ChipParts.Keys.ToArray());
        Assert.Equal(new[] { width, height }, new[] { chip.Width, chip.Height });
    }

    [Fact]
    public void AnalyticsBucketsTimeAndHintsAndDropsEventsForAnotherLevel()
    {
        StartToMenu();
        Vars.LoadPackages();
        Vars.CurrentPackage = Vars.Packages[0];
        Level level = Vars.CurrentPackage.Levels[0], other = Vars.CurrentPackage.Levels[9];
        // The restart of the same level reports time=0 and hints=0.
        Analytics.Instance.StartLevel(level);
        Analytics.Instance.RestartLevel(level);
        // After 45 seconds and one hint, the exit reports time=13 and hints=1, so time is not sent
        // in raw seconds.
        Driver.Wait(45);
        Analytics.Instance.Hint();
        Analytics.Instance.ExitLevel(level);
        // Hints after the exit still add up: the completion reports hints=3 and time=23.
        Analytics.Instance.Hint();
        Analytics.Instance.Hint();
        Analytics.Instance.CompleteLevel(level);
        // A restart for another level logs an error that names both levels, and no event is sent
        // for Level10.
        Analytics.Instance.RestartLevel(other);
        Assert.Contains("TrackEvent: RestartLevelReefLevel01[time=0][hints=0]", Output);
        Assert.Contains("TrackEvent: ExitFromLevelReefLevel01[time=13][hints=1]", Output);
        Assert.Contains("TrackEvent: CompleteLevelReefLevel01[time=23][hints=3]", Output);
        Assert.Contains("Error: WTF??? Level01 = Level10", Output);
        Assert.DoesNotContain("Level10[", Output);
    }

    [Fact]
    public void FlurryLogsAnOddArgumentListAsAnError()
    {
        StartToMenu();
        // A single argument after the event type is an odd count. An error is logged before the
        // IndexOutOfRangeException escapes.
        Assert.Throws<IndexOutOfRangeException>(() => FlurryManager.Instance.TrackEvent(FlurryManager.EventType.StartGame, "level"));
        Assert.Contains("Error: Something is wrong", Output);
    }

    [Fact]
    public void ADragPastTheClickDistanceCancelsTheClickAndATapFlipsTheToggle()
    {
        StartToMenu();
        Tap("NoBtn");
        Vector3 shop = Driver.ScreenPosition(Find("ShopButton"));
        // A 40-pixel drag passes the click distance, so the shop does not open and the toggle does
        // not flip. A 20-pixel drag counts as a tap.
        Driver.Drag(shop.x, shop.y, shop.x - 40, shop.y);
        Driver.Frames(1);
        Assert.True(Find("MainMenu") != null);
        Vector3 sound = Driver.ScreenPosition(Find("SoundButton"));
        Driver.Drag(sound.x, sound.y, sound.x + 40, sound.y);
        Assert.False(Get<ToggleTouchManager>("SoundButton").IsToggled);
        Driver.Drag(sound.x, sound.y, sound.x + 20, sound.y);
        Assert.True(Get<ToggleTouchManager>("SoundButton").IsToggled);
        Assert.Equal("Textures/SoundOff", Get<Renderer>("SoundButton").material.mainTexture.name);
        // Two fingers go down on the toggle, then one is lifted, then both. The toggle flips back
        // once, to SoundOn.
        Touch first = new Touch { fingerId = 0, position = new Vector2(sound.x, sound.y) }, second = new Touch { fingerId = 1, position = first.position };
        Input.SetTouches(first, second);
        Driver.Frames(1);
        Input.SetTouches(second);
        Driver.Frames(1);
        Input.SetTouches();
        Driver.Frames(1);
        Assert.False(Get<ToggleTouchManager>("SoundButton").IsToggled);
        Assert.Equal("Textures/SoundOn", Get<Renderer>("SoundButton").material.mainTexture.name);
        Driver.Drag(shop.x, shop.y, shop.x - 20, shop.y);
        Assert.True(Find("ShopScreen") != null);
        NoErrors();
    }

    [Fact]
    public void TheLastSentCrashDateIsStoredAndReadBackMonthFirst()
    {
        // Files in the crashes folder are read at startup, and their newest write time is stored
        // in CrashLastDate.
        string crashes = Directory.CreateDirectory(Path.Combine(DataFolder, "crashes")).FullName;
        File.WriteAllText(Path.Combine(crashes, "a.txt"), "march");
        File.SetLastWriteTime(Path.Combine(crashes, "a.txt"), new DateTime(2026, 3, 4, 5, 6, 7));
        StartToMenu();
        // The stored text puts the month before the day.
        Assert.Equal("03/04/2026 05:06:07", PlayerPrefs.GetString("CrashLastDate"));
        Engine.Reset();
        // b.txt gets a write time after the stored one, so on the next start only its text is
        // sent.
        File.WriteAllText(Path.Combine(crashes, "b.txt"), "april");
        File.SetLastWriteTime(Path.Combine(crashes, "b.txt"), new DateTime(2026, 3, 5, 1, 0, 0));
        ClearOutput();
        StartToMenu();
        Assert.Contains("Crash[text=april]", Output);
        Assert.DoesNotContain("Crash[text=march]", Output);
    }
}
