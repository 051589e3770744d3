// The host's log of a level: each stage that the level's flow enters, and the heroes as they enter the level.
using System;
using System.Collections;
using UnityEngine;
using welvalin.welvalin.game;

namespace Host
{
    public class LevelFlowLog : MonoBehaviour
    {
        private int stage = -1;
        private bool heroesShown;

        private void LateUpdate()
        {
            GameplayController controller = GetComponent<GameplayController>();
            GameplayFlowController flow = controller.GetGameplayFlowController;
            bool started = flow != null && (bool)Inspector.Get(flow, "flowStarted");
            int current = started ? (int)Inspector.Get(flow, "currentStage") : -1;
            bool shown = controller.GetCharacters.Count > 0 && controller.GetCharacters[0].gameObject.activeInHierarchy;
            if (current != stage && current >= 0)
            {
                object entered = ((IList)Inspector.Get(flow, "stages"))[current];
                Console.WriteLine("[host] level flow stage " + Inspector.Get(entered, "flow") + ", heroes:" + Heroes(controller));
            }
            else if (shown && !heroesShown)
            {
                Console.WriteLine("[host] heroes in the level:" + Heroes(controller));
            }
            stage = current;
            heroesShown = shown;
        }

        private static string Heroes(GameplayController controller)
        {
            string heroes = "";
            foreach (EntityController hero in controller.GetCharacters)
            {
                heroes += " " + hero.name + (hero.gameObject.activeInHierarchy ? " at " + hero.transform.position : " (inactive)");
            }
            return heroes;
        }
    }
}
