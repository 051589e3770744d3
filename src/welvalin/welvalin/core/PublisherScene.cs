/*
 * Shows the "Publisher" scene and, from there, sets up the user, save data and achievements before
 * moving to the first-time menu. After the scene loads, a 6 s timer calls OnActionsDone with fixed
 * values (id 0, "0_UID", "User"). Meanwhile a 0.25 s poll waits for the logo object and then turns
 * off the UI_Root camera, which OnActionsDone turns back on. User preferences load next, and then
 * OnUserLoaded sets up and syncs achievements, retrying on failure. After that, a short delay
 * leads to a fade into the first loading screen and a load of MenuSceneFirstTime.
 */
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.core
{

    public class PublisherScene : EG_Scene
    {
        string uId = "0";
        int userId = 0;

        /// <summary>
        /// Retry limit for the achievement sync, checked in OnAchievementsSynced.
        /// </summary>
        int retryTimes = 3;
        int counterRetryTimes = 0;

        GameObject uiObject;
        bool gameIntent = false;

        public override void OnEnter(bool isadditive = false)
        {
            base.OnEnter();

            LoadScene("Publisher", OnUpdateProgressCallback, false);
        }

        void OnUpdateProgressCallback(float progress)
        {
            EG_Singleton<EG_Core>.GetInstance().UpdateProgress(progress);
        }

        protected override void OnSceneLoaded()
        {
            base.OnSceneLoaded();

            EG_Singleton<EG_Core>.GetInstance().FadeOutLoadingScreen();

            TestCallToInitGame();
        }

        void TestCallToInitGame()
        {
            uiObject = GameObject.Find("UI_Root");

            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.25f, true, this, delegate (EG_Timer cacheAction)
            {
                (cacheAction.Context as PublisherScene).DisableUICamera();
            });

            EG_Singleton<EG_Core>.GetInstance().StartTimer(6f, true, this, delegate (EG_Timer cacheAction)
            {
                (cacheAction.Context as PublisherScene).OnActionsDone(0, "0_UID", "User");
            });
        }

        public void DisableUICamera()
        {
            // Polls every 0.25 s until an object with this exact name exists; the camera is only
            // disabled once the object is found.
            GameObject logoGO = GameObject.Find("LogoPC(Clone)");

            if (logoGO == null)
            {
                EG_Singleton<EG_Core>.GetInstance().StartTimer(0.25f, true, this, delegate (EG_Timer cacheAction)
                {
                    (cacheAction.Context as PublisherScene).DisableUICamera();
                });

                return;
            }
            uiObject.GetComponentInChildren<Camera>().enabled = false;
        }

        public void OnActionsDone(int userId, string uId, string userName)
        {
            // InitUser and InitSave run before the preferences load, and the load's callback
            // continues on to achievements.
            uiObject.GetComponentInChildren<Camera>().enabled = true;
            this.userId = userId;
            this.uId = uId;
            EG_Singleton<EG_Core>.GetInstance().InitUser(userId, uId, userName);
            EG_Singleton<EG_Core>.GetInstance().InitSave();
            EG_Singleton<DataDDBB>.GetInstance().LoadSavedPreferences(userId, OnUserLoaded);
        }

        void OnUserLoaded()
        {
            EG_Singleton<EG_Core>.GetInstance().InitAchievementsSystem(userId, uId);
            EG_Singleton<EG_Core>.GetInstance().ResetAchievements();
            EG_Singleton<EG_Core>.GetInstance().SyncAchievements(OnAchievementsSynced);
        }

        /// <summary>
        /// Each failure raises counterRetryTimes to 1, 2 and then 3, and each time OnUserLoaded
        /// runs again, which sets up and resets achievements before syncing. On the fourth failure
        /// the counter becomes 4, which exceeds 3, so the error is logged and the menu loads
        /// anyway.
        /// </summary>
        void OnAchievementsSynced(bool state)
        {
            if (state)
            {
                DelayToLoadMenu();
            }
            else
            {
                counterRetryTimes++;
                if(counterRetryTimes> retryTimes)
                {
                    Debug.LogError("Achievements cannot be synced, probably offline or no user logged in");
                    DelayToLoadMenu();
                }
                else
                {
                    OnUserLoaded();
                }                
            }
        }

        void DelayToLoadMenu()
        {
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.25f, this, delegate (EG_Timer cacheAction)
            {
                (cacheAction.Context as PublisherScene).LoadGameMenu();
            });
        }

        void SetGameIntent(string dummy = "")
        {
            gameIntent = true;
        }

        void LoadGameMenu()
        {
            EG_Singleton<EG_Core>.GetInstance().SetLoadingScreen(EG_Singleton<InspectorStorage>.GetInstance().GetFirstLoadingScreen);
            EG_Singleton<EG_Core>.GetInstance().FadeInLoadingScreen("", FadeComplete, 1f);
        }

        void FadeComplete()
        {
            MenuSceneFirstTime menuScene = new MenuSceneFirstTime();
            EG_Singleton<EG_Core>.GetInstance().LoadNewScene(menuScene);
        }
    }
}
