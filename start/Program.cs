// The host's part of the game: what Unity would do when the player starts it.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
        for (int i = 0; i < frames && !Application.QuitRequested; i++)
            EngineLoop.Step(1f / 60f);
        Console.WriteLine("frames run: " + Time.frameCount);
        return 0;
    }
}
