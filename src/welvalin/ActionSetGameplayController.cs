/*
 * Boot step that finds the scene's GameplayController, stores it on the current scene, which must
 * be a GameplayScene, and completes.
 */
namespace welvalin {
	using welvalin.core;
	using welvalin.game;
	using welvalin.util;
	using System;

    [Serializable]   
    public class ActionSetGameplayController : EG_BootAction {
        protected override void DoStart() {
            GameplayController gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();
            (EG_Core.GetInstance().CurrentScene as GameplayScene).GameplayController = gameplayController;

            Complete();
        }
    }
}
