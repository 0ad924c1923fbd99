/*
 * Covers the game's links to outside services as seen through logged Output and saved state. These
 * are in-app billing through IAPCross, sharing through FB, banner ads, the back key, Flurry
 * sessions and queued events, and crash reports. It also covers screenshots and the clear button,
 * the FPS counter, the Kraken chest level and the UI camera viewport. Billing answers are fed
 * straight to the IAPCross event handlers, so purchase outcomes are set by each test.
 */
using System;
using System.IO;
using System.Linq;
using IAPC.Android.Core;
using IAPC.Android.Util;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest
{
    [Fact]
    public void ShopShowsStorePricesAsksBillingOnEachBuyAndAnUnpaidAnswerChangesNothing()
    {
        StartToMenu();
        Tap("NoBtn");
        Tap("ShopButton");
        Driver.Frames(2);
        // Prices shown in the shop come from the store details.
        Assert.Equal("$0.99", Text("Buy15HintsPrice"));
        // Each tap asks billing for its product, and each answer here is unpaid. So hints stay at
        // 3, ads stay on and chests stay locked.
        foreach (string item in new[] { "Buy5Hints", "Buy15Hints", "Buy30Hints", "Buy99Hints", "RemoveAds", "UnlockChests" }) Tap(item);
        foreach (string id in new[] { "5_hints", "15_hints", "30_hints", "99_hints", "disable_ads", "unlock_all_chests" })
            Assert.Contains("Billing: Purchase " + id + " (unpaid)", Output);
        Assert.Equal(new object[] { 3, true, false }, new object[] { Vars.Hints, Vars.Ads, Vars.AllChests });
        // The menu button returns from the shop to the main menu.
        Tap("ShopMenuBtn");
        Assert.True(Find("MainMenu") != null);
        Assert.Null(Find("ShopScreen"));
        NoErrors();
    }

    [Fact]
    public void PaidAnswersAddHintsTurnAdsOffAndOpenEveryChestAndOwnedItemsAreApplied()
    {
        StartToMenu();
        Tap("NoBtn");
        Tap("ShopButton");
        Driver.Frames(2);
        IAPCross billing = IAPCross.Instance;
        IAPCrossResult paid = new IAPCrossResult { IsSuccess = true };
        // Four paid hint packs add 5 + 15 + 30 + 99 to the starting 3, which makes 152 in all.
        foreach (string id in new[] { "5_hints", "15_hints", "30_hints", "99_hints" })
            billing.OnPurchaseCompleteEvent(paid, new Purchase { ProductId = id, PurchaseState = Purchase.PurchaseStates.PURCHASED });
        Assert.Equal(3 + 5 + 15 + 30 + 99, Vars.Hints);
        // A result without IsSuccess set adds nothing, even with a PURCHASED state.
        billing.OnPurchaseCompleteEvent(new IAPCrossResult(), new Purchase { ProductId = "5_hints", PurchaseState = Purchase.PurchaseStates.PURCHASED });
        Assert.Equal(152, Vars.Hints);
        // Owned items found when the inventory loads are applied: ads turn off and every chest
        // opens. Both shop buttons also lose their colliders, so they cannot be tapped again.
        billing.OnInventoryLoadCompleteEvent(paid, new[] { "disable_ads", "unlock_all_chests" }.Select(id => new Purchase { ProductId = id, PurchaseState = Purchase.PurchaseStates.PURCHASED }).ToList(),
            new[] { new SkuDetail { ProductId = "disable_ads", Price = "$2" } }.ToList());
        Assert.False(Vars.Ads);
        Assert.True(Vars.AllChests);
        Assert.False(Get<Collider>("RemoveAds").enabled);
        Assert.False(Get<Collider>("UnlockChests").enabled);
        Assert.False(Vars.Packages[3].Locked);
        NoErrors();
    }

    [Fact]
    public void ShareLogsInPostsGrantsTenHintsOnceAndClosesThePopup()
    {
        StartToMenu();
        // Sharing logs in, posts a feed item, adds 10 hints (3 to 13) and closes the popup.
        Tap("FBShareBtn");
        Driver.Frames(3);
        Assert.Contains("FB.Login", Output);
        Assert.Contains("FB.Feed", Output);
        Assert.Equal(13, Vars.Hints);
        Assert.Null(Find("Popup"));
        // A second share through FBButton keeps the count at 13, and FBPosted is set.
        Tap("FBButton");
        Driver.Frames(3);
        Assert.Equal(13, Vars.Hints);
        Assert.True(Vars.FBPosted);
        NoErrors();
    }

    [Fact]
    public void BannerIsRequestedAtStartShownOnMenusHiddenInALevelAndTheShopAndAbsentWithAdsOff()
    {
        StartToMenu();
        // The banner is requested at start and shown at the bottom on the level select.
        Assert.Contains("Ads: LoadAd IABBanner", Output);
        OpenChest();
        Assert.EndsWith("Ads: Show IABBanner banner at Bottom (YOUR_ADMOB_BANNER_AD_UNIT_ID)", Output.Split('\n').Last(l => l.StartsWith("Ads:")).Trim());
        StartLevel(1);
        // Starting a level and opening the shop each hide the banner, as seen in the last Ads line
        // after each step.
        Assert.StartsWith("Ads: Hide", Output.Split('\n').Last(l => l.StartsWith("Ads:")));
        Tap("LevelMenuButton");
        Tap("YesBtn");
        Tap("SelectLevelMenuBtn");
        Tap("ShopButton");
        Assert.StartsWith("Ads: Hide", Output.Split('\n').Last(l => l.StartsWith("Ads:")));
        Engine.Reset();
        // With Vars.Ads off before startup, no ad line is logged at all.
        Vars.Ads = false;
        ClearOutput();
        StartToMenu();
        OpenChest();
        Assert.DoesNotContain("Ads:", Output);
        NoErrors();
    }

    [Fact]
    public void BackKeyClosesTheShopAsksToExitALevelLeavesLevelSelectAndQuitsFromTheMenu()
    {
        StartToMenu();
        Tap("NoBtn");
        Tap("ShopButton");
        // Escape closes the shop, asks before leaving a level and leaves level select. On the main
        // menu it asks to quit, and Yes logs ExitGame and requests the engine quit.
        Driver.Key(KeyCode.Escape);
        Assert.Null(Find("ShopScreen"));
        OpenChest();
        StartLevel(1);
        Driver.Key(KeyCode.Escape);
        Assert.StartsWith("Do you want\nto exit level?", Text("PopupText"));
        Tap("YesBtn");
        Driver.Key(KeyCode.Escape);
        Assert.True(Find("MainMenu") != null);
        Driver.Key(KeyCode.Escape);
        Assert.StartsWith("Do you want\nto exit the game?", Text("PopupText"));
        Tap("YesBtn");
        Assert.Contains("TrackEvent: ExitGame", Output);
        Assert.True(Engine.QuitRequested);
        NoErrors();
    }

    [Fact]
    public void FlurrySessionFollowsPauseAndEventsGoOutOneAFrameWithLevelReports()
    {
        StartToMenu();
        Assert.Contains("Flurry: setUserID(" + SystemInfo.deviceUniqueIdentifier + ")", Output);
        // Pausing ends the Flurry session, and unpausing starts a new one.
        Engine.Pause(true);
        Assert.EndsWith("Flurry: onEndSession()", Output.Trim());
        Engine.Pause(false);
        Assert.Contains("onStartSession", Output.Trim().Split('\n').Last());
        OpenChest();
        StartLevel(1);
        ClearOutput();
        Tap("HintButton");
        // After one hint and 11 seconds, Flurry gets time=11 and hints=1. The GA event ends with a
        // seconds value between 11 and 20, parsed with the invariant culture from the text after
        // its last space.
        Driver.Wait(11);
        SolveLevel();
        Assert.Contains("Flurry: logEvent(CompleteLevelReefLevel01, {time=11, hints=1})", Output);
        string seconds = Output.Split('\n').Single(l => l.StartsWith("GA: Design.NewEvent(CompleteLevel:Reef:Level01, "));
        Assert.InRange(float.Parse(seconds.Substring(seconds.LastIndexOf(' ')).TrimEnd(')', '\r'), System.Globalization.CultureInfo.InvariantCulture), 11f, 20f);
        // Events are queued and sent one per frame: StartGame goes out on the first frame and
        // HintUsed on the next.
        FlurryManager.Instance.TrackEvent(FlurryManager.EventType.StartGame);
        FlurryManager.Instance.TrackEvent(FlurryManager.EventType.HintUsed);
        ClearOutput();
        Driver.Frames(1);
        Assert.Contains("logEvent(StartGame", Output);
        Assert.DoesNotContain("logEvent(HintUsed", Output);
        Driver.Frames(1);
        Assert.Contains("logEvent(HintUsed", Output);
        // Quitting also ends the session.
        Engine.Quit();
        Assert.EndsWith("Flurry: onEndSession()", Output.Trim());
    }

    [Fact]
    public void CrashReportsNewerThanTheLastSentGoToFlurryOnce()
    {
        // a.txt is two hours old and b.txt is new. Both are sent on the first start, before any
        // date is stored.
        string crashes = Directory.CreateDirectory(Path.Combine(DataFolder, "crashes")).FullName;
        File.WriteAllText(Path.Combine(crashes, "a.txt"), "first crash");
        File.SetLastWriteTime(Path.Combine(crashes, "a.txt"), DateTime.Now.AddHours(-2));
        File.WriteAllText(Path.Combine(crashes, "b.txt"), "second crash");
        StartToMenu();
        Assert.Contains("TrackEvent: Crash[text=first crash]", Output);
        Assert.Contains("TrackEvent: Crash[text=second crash]", Output);
        Engine.Reset();
        // c.txt gets a write time an hour ahead, later than the stored date, so it is the only
        // report on the next start.
        File.WriteAllText(Path.Combine(crashes, "c.txt"), "third crash");
        File.SetLastWriteTime(Path.Combine(crashes, "c.txt"), DateTime.Now.AddHours(1));
        ClearOutput();
        StartToMenu();
        Assert.Equal(new[] { "TrackEvent: Crash[text=third crash]" }, Output.Split('\n').Where(l => l.Contains("Crash[")).Select(l => l.Trim()));
        NoErrors();
    }

    [Fact]
    public void SpaceSavesNumberedScreenshotsHidingTheGuiAndItsButtonClearsSavedData()
    {
        StartToMenu();
        // Each Space saves the next numbered screenshot, 0 then 1, with the GUI hidden.
        Driver.Key(KeyCode.Space);
        Driver.Key(KeyCode.Space);
        Assert.True(File.Exists(Path.Combine(DataFolder, "Screenshot0.png")));
        Assert.True(File.Exists(Path.Combine(DataFolder, "Screenshot1.png")));
        Assert.Empty(GUILayout.Drawn);
        // After 3 seconds the GUI draws its single button at 100, 788. Tapping it removes the
        // AskForFB key.
        Driver.Wait(3);
        Assert.Equal("[w = 1280, h = 800] at 100 788", GUILayout.Drawn.Single());
        Assert.True(PlayerPrefs.HasKey("AskForFB"));
        Driver.Tap(100, 788);
        Assert.False(PlayerPrefs.HasKey("AskForFB"));
    }

    [Fact]
    public void FpsCounterHoldsTheMeanFrameRate()
    {
        StartToMenu();
        // The mean frame rate after startup must be 30, to two decimals.
        Assert.Equal(30f, FpsCounter.FPS, 2);
    }

    [Fact]
    public void KrakenShowsInItsChestWithEyesOpenFromFourToSixSecondsAndItsNarrowLayout()
    {
        // On a 1024 by 768 screen the Kraken sits at x 0.02. AllChests lets the third chest open.
        Screen.width = 1024;
        Screen.height = 768;
        Vars.AllChests = true;
        StartToMenu();
        Tap("NoBtn");
        Tap("NextPackageBtn");
        Driver.Wait(1);
        Tap("NextPackageBtn");
        Driver.Wait(1);
        Tap("PackButtonOpened(Clone)");
        StartLevel(1);
        Assert.True(Find("Kraken") != null);
        Assert.Equal(0.02f, Find("Kraken").transform.localPosition.x);
        // The eyes stay hidden until 3.8 seconds, show at 4.8 and are gone again at 6.3.
        Driver.Wait(3.8f);
        Assert.Null(Find("KrakenEyes"));
        Driver.Wait(1);
        Assert.True(Find("KrakenEyes") != null);
        Driver.Wait(1.5f);
        Assert.Null(Find("KrakenEyes"));
        // Puts the 1280 by 800 size back.
        Screen.width = 1280;
        Screen.height = 800;
        NoErrors();
    }

    [Fact]
    public void UiViewportFollowsItsMarkers()
    {
        StartToMenu();
        Camera ui = Get<Camera>("UICamera");
        // Rounded to three places, the viewport starts at 0.1 on each axis and spans 0.8, with an
        // orthographic size of 0.8.
        Assert.Equal(new Rect(0.1f, 0.1f, 0.8f, 0.8f), new Rect((float)Math.Round(ui.rect.x, 3), (float)Math.Round(ui.rect.y, 3), (float)Math.Round(ui.rect.width, 3), (float)Math.Round(ui.rect.height, 3)));
        Assert.Equal(0.8f, ui.orthographicSize, 3);
        // Moving the top-left marker to x -0.5, y 0.3125 moves the viewport's x to 0 and raises
        // the size to 0.9 on the next frame.
        Find("ViewportTopLeft").transform.localPosition = new Vector3(-0.5f, 0.3125f, 0);
        Driver.Frames(1);
        Assert.Equal(0f, ui.rect.x, 3);
        Assert.Equal(0.9f, ui.orthographicSize, 3);
    }
}
