// Turns the typed commands into the engine stand-in's touches, keys and frames, and shows the screen as
// text: `tap X Y`, `drag X1 Y1 X2 Y2`, `key escape|space`, `wait SECONDS`, `pause`, `resume`, `look [TEXT]`.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Driver
{
    private const int DRAG_FRAMES = 10;

    /// <summary>Sets up the phone's screen, registers the scenes and opens the splash scene.</summary>
    public static void Start(int width, int height)
    {
        Engine.SetScreen(width, height);
        Application.platform = RuntimePlatform.Android;
        Time.deltaTime = 1f / 30f;
        Scenes.Register();
        Engine.LoadScene(Scenes.SPLASH);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Step();
    }

    public static void Wait(float seconds) { Frames((int)Math.Ceiling(seconds / Time.deltaTime - 1e-4)); }

    private static Touch Finger(float x, float y) { return new Touch { fingerId = 0, position = new Vector2(x, y) }; }

    public static void Tap(float x, float y)
    {
        Input.SetTouches(Finger(x, y));
        Frames(1);
        Input.SetTouches();
        Frames(1);
    }

    public static void Drag(float x1, float y1, float x2, float y2)
    {
        for (int i = 0; i <= DRAG_FRAMES; i++)
        {
            float t = (float)i / DRAG_FRAMES;
            Input.SetTouches(Finger(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t));
            Frames(1);
        }
        Input.SetTouches();
        Frames(1);
    }

    public static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(1);
    }

    public static Vector3 ScreenPosition(GameObject go)
    {
        return Camera.main == null ? Vector3.zero : Camera.main.WorldToScreenPoint(go.transform.position);
    }

    /// <summary>One line for each active object with a collider or a label (or whose name holds filter), then the GUI buttons.</summary>
    public static List<string> Look(string filter)
    {
        List<string> lines = new List<string>();
        foreach (GameObject go in Engine.Objects)
        {
            if (!go.activeInHierarchy) continue;
            UILabel label = go.GetComponent<UILabel>();
            bool shown = string.IsNullOrEmpty(filter) ? go.GetComponent<Collider>() != null || label != null : go.name.Contains(filter);
            if (!shown) continue;
            Vector3 p = ScreenPosition(go);
            Renderer renderer = go.GetComponent<Renderer>();
            string what = label != null ? "\"" + label.text.Replace("\n", "\\n") + "\""
                : renderer != null && renderer.material.mainTexture != null ? "[" + renderer.material.mainTexture.name + "]" : string.Empty;
            lines.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1:F0} {2:F0} {3}", go.name, p.x, p.y, what).TrimEnd());
        }
        foreach (string button in GUILayout.Drawn) lines.Add("GUI " + button);
        return lines;
    }

    /// <summary>Runs one typed command; false when the player should stop.</summary>
    public static bool Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return !Engine.QuitRequested;
        Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "tap": Tap(number(1), number(2)); break;
            case "drag": Drag(number(1), number(2), number(3), number(4)); break;
            case "key": Key(words[1] == "escape" ? KeyCode.Escape : KeyCode.Space); break;
            case "wait": Wait(number(1)); break;
            case "pause": Engine.Pause(true); break;
            case "resume": Engine.Pause(false); break;
            case "look": foreach (string l in Look(words.Length > 1 ? words[1] : null)) Console.WriteLine(l); break;
            case "quit": return false;
            default: Console.WriteLine("Unknown command: " + line); break;
        }
        return !Engine.QuitRequested;
    }
}
