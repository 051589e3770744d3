/*
 * Global manager for controller queries and scene changes. LoadScene saves through DataManager
 * when saveGame is set, then starts a coroutine that waits for finishedLoadingBundle and loads
 * either the named scene or an intermediate save or loading scene. The name of that intermediate
 * scene is read from a Resources text asset, with a built-in fallback. The requested name is left
 * in sceneToLoad. The controller helpers go through Rewired players, looked up by playerId or by
 * index.
 */
using UnityEngine;
using System.Collections;

using ValriRix;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace ValriRix
{
    public class JSManager : Singleton<JSManager>
    {

        /// <summary>
        /// Guards init so DontDestroyOnLoad and DataManager.init run only once per instance.
        /// </summary>
        private bool initialized = false;

        public int playerId;

        /// <summary>
        /// Not cached: each access queries ReInput with the current playerId, so changing playerId
        /// switches the player at once.
        /// </summary>
        public Rewired.Player player
        {
            get
            {
                return Rewired.ReInput.players.GetPlayer(playerId);
            }
        }

        private bool isCrossButtonAcceptRequestDone = false;
        private bool isCrossButtonAcceptRequestResult = false;

        public bool restartedMainMenu = false;

        public bool eltadexCanvasFading;
        private UnityEngine.UI.Image eltadexCanvasFade;

        public string sceneToLoad = "";

        public bool finishedLoadingBundle = false;
        public bool eltadexMode = false;

        public bool ghostMode = false;
        public bool newsletterPopupShowed = false;
        public bool emailSubmitted = false;

        public void Start()
        {
            //Load ASSETS
            LoadAllAssets();
            Debug.LogError("Busco el rewired del player " + playerId);
        }

        protected JSManager()
        {
        }

        public void init ()
        {
            if (!initialized)
            {
                initialized = true;
                Debug.Log("JSManager Init");
                DontDestroyOnLoad(gameObject);
                DataManager.Instance.init();
            }
        }

        public int GetRewiredControllersCount()
        {
            int numControllers = 0;
            // Counts players, not joysticks: players holding 2, 0 and 1 joysticks give 2.
            for (int i = 0; i < Rewired.ReInput.players.playerCount; i++)
            {
                if (Rewired.ReInput.players.GetPlayer(i).controllers.Joysticks.Count != 0)
                {
                    numControllers++;
                }
            }
            return numControllers;
        }

        public string[] GetJoystickNames()
        {
            List<string> names = new List<string>();
            for (int i = 0; i < Rewired.ReInput.players.playerCount; i++)
            {
                Rewired.Player rw_player = Rewired.ReInput.players.GetPlayer(i);
                if (rw_player.controllers.Joysticks.Count != 0)
                {
                    // Takes only each player's first joystick, so the array length matches
                    // GetRewiredControllersCount at that moment.
                    names.Add(rw_player.controllers.Joysticks[0].name);
                }
            }
            return names.ToArray();
        }

        public void LoadAllAssets()
        {
            finishedLoadingBundle = true;
        }

        private void FinishedLoadingBundles()
        {
            Debug.LogError("FINISHED LOADING BUNDLE");
            finishedLoadingBundle = true;
        }

        private IEnumerator LoadSceneAsync(string scene, bool loadingScreen, bool saveGame)
        {
            // Polls once per real-time second, unaffected by Time.timeScale, so a LoadScene call
            // before Start waits here until the flag is set.
            while (!finishedLoadingBundle)
            {
                yield return new WaitForSecondsRealtime(1);
                Debug.Log("AssetBundle not loaded");
            }


            // Stored before branching, so it holds the requested scene even when an intermediate
            // scene is loaded instead.
            sceneToLoad = scene;

            string levelToLoad = "";
            // saveGame wins over loadingScreen: LoadScene("X", true, true) loads the save scene,
            // not the loading screen.
            if (saveGame)
            {
                try
                {
                    // A missing asset makes Resources.Load return null, the as cast gives null and
                    // .text throws NullReferenceException, which the catch turns into the fallback
                    // scene name.
                    levelToLoad = (Resources.Load("SaveGameScene") as TextAsset).text;
                }
                catch (System.Exception)
                {
                    Debug.LogError("COULDN'T FIND CUSTOM SAVE GAME SCENE FILE IN RESOURCES. LOADING ZALRITRO SAVE GAME SCENE.");
                    levelToLoad = "JSSaveGame";
                }
            }
            else if (loadingScreen)
            {
                try
                {
                    levelToLoad = (Resources.Load("LoadingScene") as TextAsset).text;
                }
                catch (System.Exception)
                {
                    Debug.LogError("COULDN'T FIND CUSTOM LOADING SCREEN SCENE FILE IN RESOURCES. LOADING ZALRITRO LOADING SCREEN SCENE.");
                    levelToLoad = "JSLoadingScreen";
                }
            }
            else
            {
                levelToLoad = scene;
            }

            SceneManager.LoadScene(levelToLoad);
        }

        /// <summary>
        /// saveGame defaults to true, so a plain LoadScene("X") saves and then loads the save scene
        /// rather than X itself.
        /// </summary>
        public void LoadScene(string scene, bool loadingScreen = false, bool saveGame = true)
        {
            Debug.Log("Loading Scene: " + scene);
            if (saveGame)
            {
                Debug.Log("Saving game...");
                // Save finishes synchronously before the coroutine starts, so the data is written
                // before any scene change.
                DataManager.Instance.Save();
            }
            StartCoroutine(LoadSceneAsync(scene, loadingScreen, saveGame));
        }

        public string GetLocalizedString(string key)
        {
            // Returns the key unchanged; there is no lookup table.
            string output = key;

            return output;
        }

        public string GetControllerType()
        {
            // Returns "PC" when there is no player or no joystick. Otherwise the first joystick
            // whose name contains one of the case-sensitive substrings sets the label, and the
            // loop stops there. With no match the default stays.
            string output = "Xbox";

            if (player != null && player.controllers.joystickCount > 0)
            {
                foreach (Rewired.Joystick item in player.controllers.Joysticks)
                {
                    if (item.name.Contains("PS") || item.name.Contains("PlayStation") || item.name.Contains("Sony") || item.name.Contains("DualShock"))
                    {
                        output = "PlayStation";
                        break;
                    }
                    else if (item.name.Contains("Nintendo") || item.name.Contains("Switch"))
                    {
                        output = "Switch";
                        break;
                    }
                }
            }
            else //Default PC
            {
                output = "PC";
            }
            return output;

        }

        public bool GetUsingJoystick()
        {
            // Returns true only when the last active controller is a joystick, so using the
            // keyboard or mouse returns false even with a joystick attached.
            if (player != null && player.controllers.joystickCount > 0)
            {
                var activeController = player.controllers.GetLastActiveController();
                if (activeController == null) return false;

                switch (activeController.type)
                {
                    case Rewired.ControllerType.Joystick:
                        return true;

                    default:
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// This and the applet methods below only log an error message.
        /// </summary>
        public void showJoyConStripeWarning()
        {
            Debug.LogError("Nintendo Stripe Warning must be showed");
        }

        public void ShowControllerApplet1Player()
        {
            Debug.LogError("NX CONTROLLER APPLET 1 PLAYER");
        }

        public void ShowControllerApplet2Player()
        {
            Debug.LogError("NX CONTROLLER APPLET 2 PLAYER");
        }

        public void ShowControllerApplet4Player()
        {
            Debug.LogError("NX CONTROLLER APPLET 4 PLAYER");
        }

        public void ShowControllerApplet8Player()
        {
            Debug.LogError("NX CONTROLLER APPLET 8 PLAYER");
        }

    }
}
