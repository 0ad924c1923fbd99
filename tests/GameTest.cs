// Each test runs in a fresh world with its own data folder; the engine is one static world, so the tests
// run one at a time.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Directory.CreateDirectory(DataFolder);
        Environment.SetEnvironmentVariable("PLAYER_DATA", DataFolder);
        Engine.Reset();
        Engine.SetScreen(1280, 800);
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Engine.Quit();
        Console.SetOut(console);
        Directory.Delete(DataFolder, true);
    }

    protected string Output { get { return output.ToString(); } }

    protected void ClearOutput() { output.GetStringBuilder().Clear(); }

    /// <summary>Starts the player and waits past the splash to the main menu.</summary>
    protected void StartToMenu()
    {
        Driver.Start(Screen.width, Screen.height);
        Driver.Wait(4);
    }

    protected static GameObject Find(string name)
    {
        return Engine.Objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    protected static void Tap(string name)
    {
        Driver.Frames(1);
        GameObject go = Find(name);
        Assert.True(go != null, name + " is not on the screen");
        Vector3 p = Driver.ScreenPosition(go);
        Driver.Tap(p.x, p.y);
    }

    protected static string Text(string name) { return Find(name).GetComponent<UILabel>().text; }

    protected static void NoErrors() { Assert.Empty(Engine.Errors); }

    protected static T Get<T>(string name) where T : class { return Find(name).GetComponent<T>(); }

    /// <summary>Closes the share popup of the first start and opens the chest on show.</summary>
    protected static void OpenChest()
    {
        if (Find("NoBtn") != null) Tap("NoBtn");
        Tap("PackButtonOpened(Clone)");
        Driver.Wait(0.5f);
    }

    /// <summary>Taps the level's button in level select and closes the tutorial if it shows.</summary>
    protected static void StartLevel(int number)
    {
        GameObject button = Engine.Objects.Where(go => go.name == "LevelBtn(Clone)" && go.activeInHierarchy).ElementAt(number - 1);
        Vector3 p = Driver.ScreenPosition(button.GetComponent<LevelButton>().buttonManager.gameObject);
        Driver.Tap(p.x, p.y);
        Driver.Frames(2);
        if (Find("Tutorial") != null) Tap("Tutorial");
    }

    protected static Chip[] Chips { get { return Engine.Objects.Where(go => go.name == "chip" && go.activeInHierarchy).Select(go => go.GetComponent<Chip>()).ToArray(); } }

    /// <summary>The screen point of a board cell's centre, as LevelManager lays the grid.</summary>
    protected static Vector3 CellOnScreen(float x, float y)
    {
        float cell = 0.47f / LevelManager.CurrentLevel.Width;
        return Camera.main.WorldToScreenPoint(new Vector3(-0.235f + (x + 0.5f) * cell, -0.235f + (y + 0.5f) * cell + 0.012f, 0));
    }

    /// <summary>Drags the chip by one of its cells so that its origin lands on the board cell (x, y).</summary>
    protected static void DragChip(Chip chip, float x, float y)
    {
        Vector3 from = Camera.main.WorldToScreenPoint(chip.Parts[0].transform.position);
        Vector3 delta = CellOnScreen(x, y) - Camera.main.WorldToScreenPoint(chip.transform.position);
        Driver.Drag(from.x, from.y, from.x + delta.x, from.y + delta.y);
        Driver.Frames(2);
    }

    protected static void TapChip(Chip chip)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(chip.Parts[0].transform.position);
        Driver.Tap(p.x, p.y);
        Driver.Wait(0.6f);
    }

    /// <summary>Turns the chip back as its answer lies and puts it in its answer's place.</summary>
    protected static void PlaceChip(Chip chip)
    {
        for (int i = 0; i < chip.RotationCount; i++) TapChip(chip);
        float minX = chip.Parts.Min(p => p.transform.localPosition.x), minY = chip.Parts.Min(p => p.transform.localPosition.y);
        DragChip(chip, chip.AnswerPosition.X - minX, chip.AnswerPosition.Y - minY);
    }

    protected static void SolveLevel()
    {
        foreach (Chip chip in Chips) PlaceChip(chip);
        Driver.Wait(0.5f);
    }
}
