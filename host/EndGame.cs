// The host's end of the game: the end-game intro that finishing the last level instantiates ("Components/EndGame"), built as the menu intro is, and the screen pushed while it plays.
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.ui;

namespace Host
{
    public static class EndGame
    {
        public static void Add(GameObject controller, List<EG_ScreenBase> screens)
        {
            StandInEngine.RegisterPrefab("Components/EndGame", MenuScene.NewIntro(typeof(EndGameIntro), "Data/EndGameIntro"));
            screens.Add(Placeholders.FillUI(Scenes.NewChild(controller, "EndGameScreen", typeof(EndGameScreen)).GetComponent<EndGameScreen>()));
        }
    }
}
