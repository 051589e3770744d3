/*
 * First scene of the boot chain. It runs the "ActionsBoot" boot actions and, when they finish,
 * shows the localized loading screen, sets up gamepad controls and requests the PublisherScene.
 */
using UnityEngine;
using welvalin.welvalin.util;

namespace welvalin.welvalin.core
{
    public class DefaultCoreScene : EG_Scene
    {
        LoadSceneBootActions coreBootActions;
        public override void OnEnter(bool isadditive = false)
        {
            // base.OnEnter gets its default argument, whatever isadditive was passed in.
            base.OnEnter();

            coreBootActions = new LoadSceneBootActions();
            coreBootActions.Init("ActionsBoot", OnActionsDone);
        }

        public override void OnExit()
        {
            if (coreBootActions != null)
            {
                coreBootActions.Destroy();
                coreBootActions = null;
            }

            base.OnExit();
        }

        void OnActionsDone()
        {
            coreBootActions.Destroy();
            coreBootActions = null;
            EG_Singleton<EG_Core>.GetInstance().ShowLoadingScreen(Language.GetString(Constants.NakedStrings.LoadingText));
            EG_Singleton<EG_Core>.GetInstance().GetGamepad().InitDefaultControls(false, true);
            EG_Singleton<EG_Core>.GetInstance().GetGamepad().EnableMapCategoryForSystem("PressStartToJoin", false, false);
            LoadScene();
            // The flag is set only after the PublisherScene load has been requested through
            // LoadNewScene.
            EG_Singleton<EG_Core>.GetInstance().coreLoadingDone = true;
        }

        void LoadScene()
        {
            PublisherScene publisherCoreScene = new PublisherScene();
            EG_Singleton<EG_Core>.GetInstance().LoadNewScene(publisherCoreScene);
        }        
    }
}
