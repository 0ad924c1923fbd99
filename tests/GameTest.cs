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
        GameObject go = Find(name);
        Assert.True(go != null, name + " is not on the screen");
        Vector3 p = Driver.ScreenPosition(go);
        Driver.Tap(p.x, p.y);
    }

    protected static string Text(string name) { return Find(name).GetComponent<UILabel>().text; }

    protected static void NoErrors() { Assert.Empty(Engine.Errors); }
}
