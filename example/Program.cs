using System;
using System.Globalization;

/// <summary>
/// The start: loads the game's scene, runs it and takes the player's commands, one a line:
/// tap, aim X Y, tick, cross, quit. After each, frames run until the game waits for the player,
/// and the board is printed.
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameScene scene = GameScene.Build();
        scene.RunUntilWaiting();
        Console.Write(scene.Board());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float x = 0, y = 0;
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                return;
            }
            if (words[0] == "tap")
            {
                scene.Tap();
            }
            else if (words[0] == "aim" && words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                scene.Aim(x, y);
            }
            else if (words[0] == "tick" && scene.ButtonShown(scene.alertPanel.tickButton))
            {
                scene.alertPanel.OnTick();
            }
            else if (words[0] == "cross" && scene.ButtonShown(scene.alertPanel.crossButton))
            {
                scene.alertPanel.OnCross();
            }
            else
            {
                Console.WriteLine("unknown command, bad number or no such button shown: " + line.Trim() + " (tap, aim X Y, tick, cross, quit)");
                continue;
            }
            scene.RunUntilWaiting();
            Console.Write(scene.Board());
        }
    }
}
