// The host's part of the game: what Unity would do when the player starts it. Builds StartScene, lets the
// scripted player play, prints what the game logs and the HUD now and then, and ends by itself.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 60 * 120;
        // Debug.Log writes the message; an exception's place is shown as Unity's console would.
        Application.logMessageReceived += (msg, stack, type) => { if (type == LogType.Exception) Console.WriteLine("  at " + stack.Trim().Split('\n')[0].Trim()); };
        using var play = new Play();
        for (int i = 0; i < frames && !Application.QuitRequested && !play.Done; i++)
        {
            play.Step();
            if (i % 120 == 0 && play.Hud() is string hud) Console.WriteLine(hud);
        }
        Console.WriteLine(play.Hud());
        Console.WriteLine("[host] frames run: {0}; scenes: {1}; hero moved: {2}; enemy damaged: {3}; kills: {4}; exp: {5}; money: {6} -> {7}",
            Time.frameCount, string.Join(" -> ", play.loaded), play.heroMoved, play.enemyDamaged, play.kills, play.exp, play.startMoney, play.money);
        return 0;
    }
}
