/*
 * Loads the "Menu" scene the first time the menu is reached after boot, and may play a one-off
 * intro before pushing the MenuScreen. Once the "ActionsMenu" boot actions finish, it starts
 * fading out the loading screen, loads the intro music right away and calls PlayIntro 0.5 s later.
 * PlayIntro either plays the IntroGame intro, whose end calls OnIntroFinished, or hides it and
 * calls OnIntroFinished directly. OnIntroFinished starts the menu music and pushes the menu.
 * Constants.IntroGameWasPlayed is static state shared across scenes, so once it is set, later
 * entries skip the intro.
 */
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.core
{
    public class MenuSceneFirstTime : EG_Scene
    {
        LoadSceneBootActions menuSceneLoadingBootactions;
        /// <summary>
        /// The IntroGame found in the loaded scene. It can be null, and each use checks for that.
        /// </summary>
        IntroGame introGame;
        bool gameIntent = false;

        public override void OnEnter(bool isadditive = false)
        {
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
            introGame = FindObjectOfType<IntroGame>();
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
            EG_Singleton<EG_Core>.GetInstance().GetGamepad().EnableMapCategoryForSystem("Default", true, false);
            menuSceneLoadingBootactions.Destroy();
            menuSceneLoadingBootactions = null;
            // The fade's completion handler does nothing here; the menu is pushed from
            // OnIntroFinished instead.
            EG_Singleton<EG_Core>.GetInstance().FadeOutLoadingScreen(FadeoutComplete, 0.5f, 1.9f);

            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.5f, this, delegate (EG_Timer cacheAction)
            {
                (cacheAction.Context as MenuSceneFirstTime).PlayIntro();
            });

            // Runs before the 0.5 s PlayIntro timer fires, so the intro music is loaded before the
            // intro plays.
            LoadIntroMusic();
        }

        void FadeoutComplete()
        {
        }

        void LoadIntroMusic()
        {
            // Nothing is loaded when the intro was already played or no IntroGame exists;
            // PlayIntro takes its hide branch in both cases.
            if(Constants.IntroGameWasPlayed || introGame == null)
            {
                return;
            }
            introGame.LoadIntroMusic();
        }

        void PlayIntro()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(PlayIntro);

                return;
            }

            if (!Constants.IntroGameWasPlayed && introGame != null)
            {
                introGame.PlayIntro(OnIntroFinished, true);
                // The flag is set when the intro starts, not when it ends.
                Constants.IntroGameWasPlayed = true;
            }
            else
            {
                if (introGame != null)
                {
                    introGame.HideIntro();
                }
                EG_Singleton<EG_Core>.GetInstance().PlayMusic(Constants.NakedStrings.MenuMusic, 1f, 1.5f);
                OnIntroFinished();
            }
        }

        void SetGameIntent(string dummy = "")
        {
            gameIntent = true;
        }

        void OnIntroFinished()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(OnIntroFinished);

                return;
            }
            if (introGame != null)
            {
                introGame.DestroyIntroMusic();
            }
            EG_Singleton<EG_Core>.GetInstance().PlayMusic(Constants.NakedStrings.MenuMusic, 1f, 1.5f);
            MenuScreen menu = EG_Singleton<EG_Core>.GetInstance().GetScreen<MenuScreen>();
            EG_Singleton<EG_Core>.GetInstance().PushScreen(menu);
        }

    }
}
