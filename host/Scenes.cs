// The host's scenes: what Unity's scene files would hold, built as objects when the game loads a scene by name.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Scenes
    {
        public const float FrameTime = 1f / 30f;

        public static void Start(string persistentDataPath)
        {
            StandInEngine.Reset();
            Directory.CreateDirectory(persistentDataPath);
            StandInEngine.PersistentDataPath = persistentDataPath;
            SceneManager.sceneLoaded += OnSceneLoaded;
            LogoScene.RegisterPrefabs();
            BuildFirstScene();
        }

        public static void Run(float seconds)
        {
            for (float time = 0f; time < seconds && !StandInEngine.QuitRequested; time += FrameTime)
            {
                StandInEngine.RunFrame(FrameTime);
            }
        }

        // Scene 0 of the build: it only holds NXInitScene, which loads the logo scene.
        private static void BuildFirstScene()
        {
            Console.WriteLine("[host] scene Init built");
            NewObject("NXInitScene", typeof(NXInitScene)).SetActive(true);
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            switch (scene.name)
            {
                case LogoScene.Name:
                    LogoScene.Build();
                    break;
                case CoreScene.Name:
                    CoreScene.Build();
                    break;
                // PublisherScene finds "UI_Root", kept from the core scene, and "LogoPC(Clone)", which
                // the logo controller makes only when the logo video exists: nothing else to build.
                case Constants.PUBLISHER_SCENE:
                    break;
                case MenuScene.Name:
                    MenuScene.Build();
                    break;
                case var level when LevelScene.Build(level):
                    break;
                default:
                    Console.WriteLine("[host] scene " + scene.name + " is not built by the host");
                    return;
            }
            Console.WriteLine("[host] scene " + scene.name + " built");
        }

        // A scene object: its components are added while it is inactive, so that the fields can be
        // set before Awake runs, as Unity's scene loading does.
        public static GameObject NewObject(string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            foreach (Type type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        // A child of a scene object being built: active itself, so it wakes when its root is activated.
        public static GameObject NewChild(GameObject parent, string name, params Type[] components)
        {
            GameObject go = NewObject(name, components);
            go.transform.SetParent(parent.transform, false);
            go.SetActive(true);
            return go;
        }

        // A prefab that Resources.Load returns: built like a scene object, then kept as an asset.
        public static GameObject NewPrefab(string resourcesPath, string name, params Type[] components)
        {
            GameObject go = NewObject(name, components);
            StandInEngine.RegisterPrefab(resourcesPath, go);
            return go;
        }
    }
}
