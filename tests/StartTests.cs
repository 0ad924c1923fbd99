using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SplashSizesTheCameraThenLoadsTheMainSceneFadesOutAndStartsTheMenuMusic()
    {
        // Starts at 1280x800, and 800/1280 gives the 0.625 screen height checked below, with the
        // orthographic size half of it, 0.3125.
        Driver.Start(1280, 800);
        Driver.Frames(1);
        Assert.Equal(0.3125f, Camera.main.orthographicSize, 4);
        Assert.Equal(0.625f, Vars.ScreenHeight, 4);
        // The splash must still be loaded at 2.9 seconds and the main scene by 3.1, bracketing the
        // switch.
        Driver.Wait(2.9f);
        Assert.Equal(Scenes.SPLASH, Engine.LoadedScene);
        Driver.Wait(0.2f);
        Assert.Equal(Scenes.MAIN, Engine.LoadedScene);
        Renderer splash = Get<Renderer>("Splash");
        // At 1.5 seconds the splash is mid-fade, and 0.6 seconds later it must be fully
        // transparent.
        Driver.Wait(1.5f);
        Assert.InRange(splash.material.color.a, 0.01f, 0.99f);
        Driver.Wait(0.6f);
        Assert.Equal(0f, splash.material.color.a);
        Assert.True(Find("MENU").GetComponent<AudioSource>().isPlaying);
        NoErrors();
    }

    [Fact]
    public void PlayerShowsTheMenuOpensALevelPlacesTheChipsAndKeepsTheStarsOnTheNextStart()
    {
        StartToMenu();
        Assert.Contains("TotalScores 64 736 \"Total: 0\"", Driver.Look(null));
        Assert.Contains(Driver.Look(null), l => l.StartsWith("PopupText") && l.Contains("Share with your friends"));
        foreach (string name in new[] { "SoundButton", "ShopButton", "FBButton", "PackName 640 259 \"Reef\"" })
            Assert.Contains(Driver.Look(null), l => l.StartsWith(name));
        OpenChest();
        StartLevel(1);
        Assert.Equal("Level: 1", Text("LevelNumber"));
        SolveLevel();
        Assert.True(Find("VictoryScreen") != null);
        NoErrors();
        // The engine is quit and reset before a second start, so the later "Total: 3" shows the
        // stars from level 1 were kept.
        Engine.Quit();
        Engine.Reset();
        StartToMenu();
        Assert.Equal("Total: 3", Text("TotalScores"));
    }
}
