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
    }
}
