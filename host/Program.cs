// The start of the game outside Unity: plays the engine's part for the given seconds of game time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using welvalin;
using welvalin.welvalin.ui;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The first argument is the seconds of game time to run, parsed with the invariant
            // culture so "12.5" reads the same in any locale; it defaults to 30, and a malformed
            // value throws.
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30f;
            // The data path comes from the second argument, then the GAME_DATA_PATH variable, then
            // a "game-data" folder under the temp path.
            string dataPath = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            if (string.IsNullOrEmpty(dataPath))
            {
                dataPath = Path.Combine(Path.GetTempPath(), "game-data");
            }
            // Start must come before Run: it resets the engine, creates the folder, hooks scene
            // loading and builds the first scene. Run then steps whole frames until the time is
            // used or a quit is requested.
            Scenes.Start(dataPath);
            Scenes.Run(seconds);
            Console.WriteLine("[host] " + CoreState());
            Console.WriteLine("[host] open screens: " + OpenScreens());
            // This reports the engine's own clock, so it can fall short of the requested seconds
            // when the game quit early.
            Console.WriteLine("[host] ran " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s of game time");
            return 0;
        }

        // Whether EG_Core's boot list ("ActionsBoot") has completed, and the game's current scene.
        static string CoreState()
        {
            EG_Core core = Object.FindObjectOfType<EG_Core>();
            if (core == null)
            {
                return "no EG_Core";
            }
            string scene = core.CurrentScene == null ? "none" : core.CurrentScene.GetType().Name;
            return "EG_Core boot " + (core.coreLoadingDone ? "done" : "not done") + ", current scene " + scene;
        }

        // The screens controller's stack, top first.
        static string OpenScreens()
        {
            EG_ScreensController controller = Object.FindObjectOfType<EG_ScreensController>();
            // The stack sits in the controller's non-public "stackScreens" field; a missing
            // controller or a field of another type gives "none".
            Stack<EG_ScreenBase> stack = controller == null ? null : Inspector.Get(controller, "stackScreens") as Stack<EG_ScreenBase>;
            // Enumerating a Stack yields the most recently pushed screen first, which gives the
            // top-first order.
            return stack == null || stack.Count == 0 ? "none" : string.Join(", ", stack.Select(screen => screen.Id));
        }
    }
}
