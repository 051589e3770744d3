// The start of the game outside Unity: plays the engine's part for the given seconds of game time.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30f;
            string dataPath = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            if (string.IsNullOrEmpty(dataPath))
            {
                dataPath = Path.Combine(Path.GetTempPath(), "game-data");
            }
            Scenes.Start(dataPath);
            Scenes.Run(seconds);
            Console.WriteLine("[host] ran " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s of game time");
            return 0;
        }
    }
}
