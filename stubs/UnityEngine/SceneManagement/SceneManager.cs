// Stand-in for Unity's SceneManager: any scene name loads; a Single load destroys the objects not kept with DontDestroyOnLoad, then raises sceneLoaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        sealed class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
            public int frames;
        }

        static readonly List<string> buildNames = new List<string>();
        static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<PendingLoad> pending = new List<PendingLoad>();
        static int nextHandle = 1;
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            ResetScenes();
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (Scene s in loaded)
            {
                if (s.buildIndex == buildIndex)
                {
                    return s;
                }
            }
            return default(Scene);
        }

        internal static string PathOf(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < buildNames.Count ? "Assets/Scenes/" + buildNames[buildIndex] + ".unity" : "";
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        private static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Queue(sceneName, mode, null);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        private static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            string name = NameOf(sceneBuildIndex);
            if (name != null)
            {
                Queue(name, mode, null);
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Queue(sceneName, mode, op);
            return op;
        }

        static string NameOf(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= buildNames.Count)
            {
                Debug.LogError("Scene with build index: " + buildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return buildNames[buildIndex];
        }

        static void Queue(string sceneName, LoadSceneMode mode, AsyncOperation op)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                Debug.LogError("Cannot load scene: Invalid scene name (empty string) and invalid build index -1");
                return;
            }
            pending.Add(new PendingLoad { name = sceneName, mode = mode, operation = op });
        }

        internal static void ProcessPending()
        {
            foreach (PendingLoad load in pending.ToArray())
            {
                if (load.operation != null)
                {
                    load.frames++;
                    load.operation.progress = load.frames == 1 ? 0.5f : 0.9f;
                    if (load.frames < 2 || !load.operation.allowSceneActivation)
                    {
                        continue;
                    }
                }
                pending.Remove(load);
                Load(load.name, load.mode);
                load.operation?.Complete();
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            // A name missing from the build list is appended and loads anyway, while Unity logs an
            // error and refuses a scene that is not in the build settings.
            int index = buildNames.IndexOf(sceneName);
            if (index < 0)
            {
                buildNames.Add(sceneName);
                index = buildNames.Count - 1;
            }
            Scene scene = new Scene(nextHandle++, sceneName, index);
            if (mode == LoadSceneMode.Single)
            {
                StandInEngine.ProcessDestroys();
                StandInEngine.DestroySceneObjects();
                loaded.Clear();
                loaded.Add(scene);
                active = scene;
            }
            else
            {
                loaded.Add(scene);
            }
            // Only sceneLoaded is raised here, while Unity also raises sceneUnloaded and
            // activeSceneChanged for a Single load.
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void ResetScenes()
        {
            buildNames.Clear();
            loaded.Clear();
            pending.Clear();
            sceneLoaded = null;
            buildNames.Add("");
            active = new Scene(nextHandle++, "", 0);
            loaded.Add(active);
        }
    }
}
