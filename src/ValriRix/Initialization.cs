/*
 * Sets up the game at startup in Awake. It makes sure a Rewired input manager exists, preferring a
 * custom prefab from Resources over the default, fixes frame pacing, sets up JSManager when none
 * is in the scene, and creates a GameManager prefab when no IGameManager component exists. Each
 * step checks the scene first, and the input manager and JSManager persist, so later runs skip
 * them.
 */
using UnityEngine;

namespace ValriRix
{
    public class Initialization : Singleton<Initialization>
    {

        private GameObject rewiredPrefab;
        private GameObject eventSystemPrefab;
        private GameObject advancedFPSPrefab;
        private GameObject gameManager;

        public bool enableFPS = true;

        public void Awake()
        {
            //Desbloquear Cursor
            Cursor.visible = true;

            //Rewired
            if (FindObjectOfType<Rewired.InputManager>() == null)
            {
                Debug.Log("Loading Rewired Custom Input Manager from Resources/Plugins/RewiredCustom");
                rewiredPrefab = Resources.Load("Plugins/RewiredCustom") as GameObject;

                if (rewiredPrefab == null)
                {
                    Debug.Log("No Rewired Custom Input Manager Found");
                    Debug.Log("Loading Default Rewired Input Manager from Resources/Plugins/Rewired");
                    rewiredPrefab = Resources.Load("Plugins/Rewired") as GameObject;
                }
                // Swaps the field from prefab to clone; DontDestroyOnLoad keeps it alive so the
                // check above finds it in later scenes.
                rewiredPrefab = Instantiate(rewiredPrefab);
                DontDestroyOnLoad(rewiredPrefab);
            }

            Application.targetFrameRate = 30;
            // Unity ignores targetFrameRate while vSyncCount is nonzero; waiting two vertical
            // blanks gives 30 fps on a 60 Hz display.
            QualitySettings.vSyncCount = 2;

            if (FindObjectOfType<JSManager>() == null)
            {
                // JSManager.init marks itself persistent and calls DataManager.init, once per
                // instance.
                JSManager.Instance.init();
            }

            if (FindObjectOfType<IGameManager>() == null)
            {
                Debug.Log("Loading Custom GameManager from Resources/GameManager");
                gameManager = Resources.Load("GameManager") as GameObject;

                if (gameManager != null)
                {
                   
                    // Not marked DontDestroyOnLoad, so this clone lives only with the current
                    // scene.
                    gameManager = Instantiate(gameManager);
                           
                }

            }

        }
    }
}
