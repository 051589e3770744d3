/*
 * Instruction that, when executed, moves the gameplay flow controller to its next flow and always
 * reports itself complete.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class ObjectivesCompleteInstruction : Instruction
    {
        private GameplayController gameplayController;

        public ObjectivesCompleteInstruction() { }

        public ObjectivesCompleteInstruction(List<string> parameters) : base(parameters) { }


        public override bool CheckInstruction()
        {
            return true;
        }

        public override bool ExecuteInstruction()
        {
            // Advances the flow on each call; Init must have set gameplayController first.
            gameplayController.GetGameplayFlowController.ChangeToNextFlow();
            return true;
        }

        public override void Init()
        {
            // Prefers the current scene's controller and returns early; otherwise it searches the
            // scene.
            var cachedGameplayScene = EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene;
            if (cachedGameplayScene != null) { gameplayController = cachedGameplayScene.GameplayController; return; }
            gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();
        }
    }
}
