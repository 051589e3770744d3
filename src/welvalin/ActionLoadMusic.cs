/*
 * Boot step that waits for the scene's gameplay controller and its level music, loads the music
 * and then completes. CheckGameplayController and CheckLevelMusic each reschedule themselves on a
 * 0.2 second core timer until their condition holds. They pass this action as the timer context so
 * the callback can reach it. Completion comes one more 0.2 second timer after the music is loaded.
 */
namespace welvalin {
	using welvalin.core;
	using welvalin.data;
	using welvalin.game;
	using welvalin.util;
	using System;
	using UnityEngine;

    [Serializable]
    public class ActionLoadMusic : EG_BootAction {
        protected override void DoStart() {
            CheckGameplayController();
        }

        private void CheckGameplayController() {
            GameplayScene gameplayScene = EG_Core.GetInstance().CurrentScene as GameplayScene;
            // When no controller is set, one is looked up and stored, and the check repeats after
            // 0.2 seconds. The repeat moves on to CheckLevelMusic once the stored value is
            // non-null.
            if (gameplayScene.GameplayController == null) {
                GameplayController gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();

                gameplayScene.GameplayController = gameplayController;

                EG_Core.GetInstance().StartTimer(0.2f, this, (cacheAction) => {
                    (cacheAction.Context as ActionLoadMusic).CheckGameplayController();
                });
            } else {
                CheckLevelMusic();
            }
        }

        private void CheckLevelMusic() {
            GameplayScene gameplayScene = EG_Core.GetInstance().CurrentScene as GameplayScene;
            // An error is logged on every retry while the level music is still missing.
            if (gameplayScene.GameplayController.GetLevelMusic == null) {
                Debug.LogError("LEVEL MUSIC NULL");
                EG_Core.GetInstance().StartTimer(0.2f, this, (cacheAction) => {
                    (cacheAction.Context as ActionLoadMusic).CheckLevelMusic();
                });
                return;
            }

            EG_Core.GetInstance().LoadMusic(gameplayScene.GameplayController.GetLevelMusic.Name, true);

            // Ambient music is loaded only when its clip is present.
            if (gameplayScene.GameplayController.GetAmbientMusic.GetClip() != null) {
                EG_Core.GetInstance().LoadMusic(gameplayScene.GameplayController.GetAmbientMusic.Name, true);
            }

            EG_Core.GetInstance().StartTimer(0.2f, this, (cacheAction) => {
                (cacheAction.Context as ActionLoadMusic).OnLoadCompleted();
            });
        }

        private void OnLoadCompleted() {
            Complete();
        }
    }
}
