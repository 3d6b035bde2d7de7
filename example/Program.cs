using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Runs the game as the phone build (Android, 60 frames a second; --editor for the editor build
/// with the mouse, --ios for an iPhone) and reads one command a line: down, up, wait SECONDS,
/// click NAME. It prints the screen once at start, after the first frame, and after each
/// command. It ends at the end of input or when the game asks to exit.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Application.isEditor = Array.IndexOf(args, "--editor") >= 0;
        Application.platform = Array.IndexOf(args, "--ios") >= 0 ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android;
        GameScene scene = GameScene.Build();
        PlayerLoop.RunFrame(GameScene.FrameTime);
        Console.WriteLine(scene.Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "down":
                    scene.Down();
                    break;
                case "up":
                    scene.Up();
                    break;
                case "wait":
                    scene.Wait(words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 1f);
                    break;
                case "click":
                    if (words.Length < 2 || !scene.Click(words[1])) Console.WriteLine("no active button " + (words.Length > 1 ? words[1] : ""));
                    break;
                default:
                    Console.WriteLine("commands: down, up, wait SECONDS, click NAME");
                    continue;
            }
            Console.WriteLine(scene.Screen());
            if (PaymentManager.instance.paymentSdk.exitRequested) return;
        }
    }
}
