/*
 * Checks the menus a player passes through before a level: the main menu with its share prompt,
 * total and sound toggle, the chest browser, and the level select pages. Tests start with
 * StartToMenu, and most dismiss the first-start share popup with its No button before tapping
 * anything else. Engine.Reset followed by StartToMenu shows what survives a restart through saved
 * prefs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Returns true when any object with this name has a playing AudioSource, since effects are
    /// matched by object name.
    /// </summary>
    private static bool Playing(string effect)
    {
        return Engine.Objects.Any(go => go.name == effect && go.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void MainMenuShowsTheTotalAsksToShareOnlyOnTheFirstStartAndOpensTheShopAndShare()
    {
        // Scores in the Battle package still count toward the main menu total.
        PlayerPrefs.SetInt("Battle0Scores", 2);
        StartToMenu();
        Assert.Equal("Total: 2", Text("TotalScores"));
        Assert.StartsWith("Share with your friends", Text("PopupText"));
        // While the share popup is open, the shop button does nothing. After No, it opens the shop
        // in place of the main menu.
        Tap("ShopButton");
        Assert.Null(Find("ShopScreen"));
        Tap("NoBtn");
        Tap("ShopButton");
        Assert.True(Find("ShopScreen") != null);
        Assert.Null(Find("MainMenu"));
        Tap("ShopMenuBtn");
        Tap("FBButton");
        Driver.Frames(1);
        Assert.Contains("FB.Login", Output);
        // After a reset, the share popup is not shown again.
        Engine.Reset();
        StartToMenu();
        Assert.Null(Find("Popup"));
        NoErrors();
    }

    [Fact]
    public void SoundButtonMutesAndUnmutesAndTheNextStartKeepsTheChoice()
    {
        StartToMenu();
        Tap("NoBtn");
        AudioSource menu = Get<AudioSource>("MENU");
        // Muting writes SoundOn as 0 and stops the menu music within a second, and the shop tap
        // that follows plays no click.
        Tap("SoundButton");
        Driver.Wait(1);
        Assert.Equal(0, PlayerPrefs.GetInt("SoundOn"));
        Assert.False(menu.isPlaying);
        Tap("ShopButton");
        Assert.False(Playing("CLICK"));
        Tap("ShopMenuBtn");
        Tap("SoundButton");
        Driver.Wait(1);
        Assert.Equal(1, PlayerPrefs.GetInt("SoundOn"));
        Assert.True(menu.isPlaying);
        // The last tap leaves sound off, so after the reset the toggle starts toggled and shows
        // the SoundOff texture.
        Tap("SoundButton");
        Engine.Reset();
        StartToMenu();
        Assert.True(Get<ToggleTouchManager>("SoundButton").IsToggled);
        Assert.Equal("Textures/SoundOff", Get<Renderer>("SoundButton").material.mainTexture.name);
        NoErrors();
    }

    [Fact]
    public void ChestBrowserWrapsRoundShowsLockedAndOpenChestsAndOpensOnlyAnOpenOne()
    {
        StartToMenu();
        Tap("NoBtn");
        // The first chest has no stars yet out of 30.
        Assert.Equal("0/30", Text("PackStars"));
        // Previous from the first chest wraps round to the last one, Storm, which needs 24 stars.
        // Tapping it while it is locked stays on the main menu.
        Tap("PreviousPackageBtn");
        Assert.True(Playing("WIND"));
        Driver.Wait(1);
        Assert.Equal("Storm", Text("PackName"));
        Assert.Equal("24", Text("StarsToOpen"));
        Tap("PackButtonLocked(Clone)");
        Driver.Wait(0.5f);
        Assert.True(Find("MainMenu") != null);
        Tap("NextPackageBtn");
        Driver.Wait(1);
        Assert.Equal("Reef", Text("PackName"));
        Vector3 icon = Driver.ScreenPosition(Find("PackButtonOpened(Clone)"));
        // A 400-pixel drag to the left moves to the next chest, Battle, which needs 12 stars.
        Driver.Drag(icon.x, icon.y, icon.x - 400, icon.y);
        Driver.Wait(1);
        Assert.Equal("Battle", Text("PackName"));
        Assert.Equal("12", Text("StarsToOpen"));
        Tap("PreviousPackageBtn");
        Driver.Wait(1);
        Tap("PackButtonOpened(Clone)");
        Assert.True(Playing("OPEN_CHEST"));
        Assert.True(Find("SelectLevelMenu") != null);
        NoErrors();
    }

    [Fact]
    public void LevelSelectLocksLevelsPastProgressTurnsPagesAndGoesBack()
    {
        // Progress 2 unlocks the first three buttons and locks the fourth. Two stars on the first
        // level show two complete icons and one inverted icon.
        PlayerPrefs.SetInt("ReefProgress", 2);
        PlayerPrefs.SetInt("Reef0Scores", 2);
        PlayerPrefs.SetFloat("Reef0PassedTime", 50);
        StartToMenu();
        OpenChest();
        LevelButton[] buttons = Engine.Objects.Select(go => go.GetComponent<LevelButton>()).Where(b => b != null && b.gameObject.activeInHierarchy).ToArray();
        Assert.Equal(10, buttons.Length);
        Assert.Equal(new[] { true, true, true, false }, buttons.Take(4).Select(b => b.buttonManager.gameObject.activeSelf));
        Assert.Equal(new[] { "Textures/levelComplete", "Textures/levelComplete", "Textures/levelCompleteInverted" },
            buttons[0].scoresBar.scoresIcons.Select(i => i.GetComponent<Renderer>().material.mainTexture.name));
        Assert.False(buttons[1].scoresBar.scoresIcons[0].activeSelf);
        Assert.Equal(Vars.CurrentPackage.Background, Get<Renderer>("Picture").material.mainTexture);
        // The ten buttons span two pages: on the last page the next button is gone, and swipes
        // move between the pages.
        Tap("NextPageBtn");
        Driver.Wait(1);
        Assert.Null(Find("NextPageBtn"));
        Vector3 swipe = Driver.ScreenPosition(Find("LevelsSwipe"));
        Driver.Drag(swipe.x + 200, swipe.y, swipe.x - 200, swipe.y);
        Driver.Wait(1);
        Assert.InRange(Driver.ScreenPosition(buttons[9].gameObject).x, 0, Screen.width);
        Driver.Drag(swipe.x - 200, swipe.y, swipe.x + 200, swipe.y);
        Driver.Wait(1);
        Assert.InRange(Driver.ScreenPosition(buttons[0].gameObject).x, 0, Screen.width);
        // The previous-page button, Escape and the menu button each return to the main menu.
        Tap("PreviousPageBtn");
        Assert.True(Find("MainMenu") != null);
        OpenChest();
        Driver.Key(KeyCode.Escape);
        Assert.True(Find("MainMenu") != null);
        OpenChest();
        Tap("SelectLevelMenuBtn");
        Assert.True(Find("MainMenu") != null);
        OpenChest();
        StartLevel(3);
        Assert.Equal("Level: 3", Text("LevelNumber"));
        NoErrors();
    }
}
