// The start: does the Unity player's part. Reads one command a line from standard input; the end of the
// input quits. `--size WxH` sets the screen (default 1280x800).
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int width = 1280, height = 800;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--size")
            {
                string[] size = args[i + 1].Split('x');
                width = int.Parse(size[0]);
                height = int.Parse(size[1]);
            }
        Driver.Start(width, height);
        string line;
        while ((line = Console.ReadLine()) != null && Driver.Run(line)) { }
        Engine.Quit();
        return 0;
    }
}
