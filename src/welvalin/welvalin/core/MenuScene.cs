/*
 * Loads the "Menu" scene as a single scene and forwards load progress to EG_Core, then loads the
 * menu music and runs the "ActionsMenu" boot actions. When they finish, it restarts the menu
 * music, enables the "Default" gamepad map category and fades out the loading screen. Once the
 * fade completes, it pushes the MenuScreen. Steps that run after loading re-queue themselves
 * through EG_Core.AddAction while the gamepad-disconnection pause is on.
 */
using welvalin.welvalin.util;

namespace welvalin.welvalin.core
{
    public class MenuScene : EG_Scene
    {
        LoadSceneBootActions menuSceneLoadingBootactions;

        public override void OnEnter(bool isadditive = false)
        {
            // base.OnEnter gets its default argument and LoadScene gets false, whatever isadditive
            // was passed.
            base.OnEnter();

            LoadScene("Menu", OnUpdateProgressCallback, false);
        }

        void OnUpdateProgressCallback(float progress)
        {
            EG_Singleton<EG_Core>.GetInstance().UpdateProgress(progress);
        }

        protected override void OnSceneLoaded()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(OnSceneLoaded);

                return;
            }
            base.OnSceneLoaded();

            EG_Singleton<EG_Core>.GetInstance().LoadMusic(Constants.NakedStrings.MenuMusic, true);
            menuSceneLoadingBootactions = new LoadSceneBootActions();
            menuSceneLoadingBootactions.Init("ActionsMenu", OnActionsDone);
        }

        void OnActionsDone()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(OnActionsDone);

                return;
            }
            EG_Singleton<EG_Core>.GetInstance().DestroyMusic();
            EG_Singleton<EG_Core>.GetInstance().PlayMusic(Constants.NakedStrings.MenuMusic, 1f, 2f);
            EG_Singleton<EG_Core>.GetInstance().GetGamepad().EnableMapCategoryForSystem("Default", true, false);
            menuSceneLoadingBootactions.Destroy();
            menuSceneLoadingBootactions = null;
            EG_Singleton<EG_Core>.GetInstance().FadeOutLoadingScreen(FadeoutComplete, 0f, 0);
        }

        void FadeoutComplete()
        {
            MenuScreen menu = EG_Singleton<EG_Core>.GetInstance().GetScreen<MenuScreen>();
            EG_Singleton<EG_Core>.GetInstance().PushScreen(menu);
        }
    }
}
