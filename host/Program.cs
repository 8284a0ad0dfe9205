using System;
using UnityEngine;

/// <summary>
/// The start: does the engine's part and no more. It runs the player loop and takes commands on
/// standard input, one a line (DESIGN.md lists them).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            switch (words[0])
            {
                case "frames":
                    PlayerLoopRunner.RunFrames(int.Parse(words[1]));
                    break;
                case "quit":
                    return 0;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
        }
        return 0;
    }
}
