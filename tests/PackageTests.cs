/*
 * Tests the data side of packages without the UI: parsing one level from JSON, scoring a completed
 * level, rejecting unknown type names and unlocking packages. Tests that read Vars.Packages call
 * Vars.LoadPackages first.
 */
using System;
using UnityEngine;
using Xunit;

public class PackageTests : GameTest
{
    /// <summary>
    /// A 2 by 1 level with one fish on water and an empty Eskimo cell, solved by one chip that
    /// covers both cells.
    /// </summary>
    private const string LEVEL = @"{""name"": ""Level2"", ""width"": 2, ""height"": 1, ""stars3"": 10, ""stars2"": 20, ""stars1"": 40, ""hintsCount"": 1,
        ""land"": [{""x"": 0, ""y"": 0, ""landtype"": ""Water"", ""chiptype"": ""Fish""}, {""x"": 1, ""y"": 0, ""landtype"": ""Eskimo"", ""chiptype"": ""Empty""}],
        ""answer"": [{""rotationCount"": 3, ""points"": [{""x"": 0, ""y"": 0}, {""x"": 1, ""y"": 0}]}]}";

    [Fact]
    public void GetLevelReadsTheLevelJson()
    {
        Vars.LoadPackages();
        Level level = Vars.Packages[0].GetLevel(new JSONObject(LEVEL));
        Assert.Equal("Level2", level.Name);
        Assert.Equal(new[] { 2, 1 }, new[] { level.Width, level.Height });
        Assert.Equal(new[] { 10f, 20f, 40f }, new[] { level.Stars3, level.Stars2, level.Stars1 });
        Assert.Equal(1, level.HintsCount);
        // Land and Chips are indexed as [x, y], so the cell at x 1, y 0 is the Eskimo one.
        Assert.Equal(Level.LandType.Eskimo, level.Land[1, 0]);
        Assert.Equal(Level.ChipType.Fish, level.Chips[0, 0]);
        Assert.Equal(3, level.Answer[0].RotationCount);
        Assert.Equal(2, level.Answer[0].Count);
    }

    [Fact]
    public void CompleteLevelGivesStarsByTimeKeepsTheBestAndCapsProgress()
    {
        Vars.LoadPackages();
        Package reef = Vars.Packages[0];
        Level first = reef.Levels[0];
        // Stars follow the time limits with each bound inclusive: one second over Stars1 gives 0,
        // exactly Stars1 gives 1, and Stars3 gives 3. A later 2-star finish is returned, but
        // Scores keeps the best result, 3.
        Assert.Equal(0, reef.CompleteLevel(first, first.Stars1 + 1));
        Assert.Equal(1, reef.CompleteLevel(first, first.Stars1));
        Assert.Equal(3, reef.CompleteLevel(first, first.Stars3));
        Assert.Equal(2, reef.CompleteLevel(first, first.Stars2));
        Assert.Equal(3, first.Scores);
        Assert.Equal(1, reef.Progress);
        Level last = reef.Levels[reef.Levels.Count - 1];
        // Progress stops at the last level's index instead of going one past it.
        reef.CompleteLevel(last, 1);
        Assert.Equal(reef.Levels.Count - 1, reef.Progress);
    }

    [Fact]
    public void ParserRefusesUnknownTypes()
    {
        Assert.Equal(Level.LandType.Water, Parser.ParseLandType("Water"));
        Assert.Throws<Exception>(() => Parser.ParseLandType("Lava"));
        Assert.Throws<Exception>(() => Parser.ParseChipType("Shark"));
    }

    [Fact]
    public void PackagesOpenByStarsOrAllChestsAndAreReportedOnceWhenNewlyOpened()
    {
        Vars.LoadPackages();
        Package battle = Vars.Packages[1];
        Assert.False(Vars.Packages[0].Locked);
        Assert.True(battle.Locked);
        Assert.Null(Vars.GetNewOpenedPackages());
        // Sets 3 stars on Reef levels one by one until Battle unlocks. The first call then reports
        // Battle, and the next call returns null.
        for (int i = 0; battle.Locked; i++) Vars.Packages[0].Levels[i].Scores = 3;
        Assert.Same(battle, Vars.GetNewOpenedPackages());
        Assert.Null(Vars.GetNewOpenedPackages());
        Vars.AllChests = true;
        Assert.False(Vars.Packages[3].Locked);
    }
}
