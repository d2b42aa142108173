// The start: plays Unity's part for the match-3 scene. It sets the engine stand-in up, then reads one
// command a line from standard input, runs frames after each and prints what the player would see.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int seed = 1;
        int i = Array.IndexOf(args, "--seed");
        if (i >= 0 && i + 1 < args.Length) seed = int.Parse(args[i + 1]);
        Host.Reset(seed);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                if (!Run(words)) return 0;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + line);
            }
        }
        return 0;
    }

    private static bool Run(string[] w)
    {
        switch (w[0])
        {
            case "quit":
                return false;
            case "wait":
                Host.RunUntil(() => false, float.Parse(w[1], CultureInfo.InvariantCulture));
                break;
            default:
                Console.WriteLine("? " + string.Join(" ", w));
                return true;
        }
        Console.WriteLine("time " + Time.time.ToString("F1", CultureInfo.InvariantCulture));
        return true;
    }
}
