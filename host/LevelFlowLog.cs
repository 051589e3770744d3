// The host's log of a level: each stage that the level's flow enters, and where the heroes are then.
using System;
using System.Collections;
using UnityEngine;
using welvalin.welvalin.game;

namespace Host
{
    public class LevelFlowLog : MonoBehaviour
    {
        private int stage = -1;

        private void LateUpdate()
        {
            GameplayController controller = GetComponent<GameplayController>();
            GameplayFlowController flow = controller.GetGameplayFlowController;
            bool started = flow != null && (bool)Inspector.Get(flow, "flowStarted");
            int current = started ? (int)Inspector.Get(flow, "currentStage") : -1;
            if (current == stage)
            {
                return;
            }
            stage = current;
            if (current < 0)
            {
                return;
            }
            object entered = ((IList)Inspector.Get(flow, "stages"))[current];
            string heroes = "";
            foreach (EntityController hero in controller.GetCharacters)
            {
                heroes += " " + hero.name + (hero.gameObject.activeInHierarchy ? " at " + hero.transform.position : " (inactive)");
            }
            Console.WriteLine("[host] level flow stage " + Inspector.Get(entered, "flow") + ", heroes:" + heroes);
        }
    }
}
