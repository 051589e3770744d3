/*
 * Gives each derived component type T one shared instance, since static fields exist separately
 * per closed generic type. The first Instance read finds an existing T in the loaded scenes or
 * creates a persistent GameObject carrying one, and the cached instance is returned after that.
 * Once an instance receives OnApplicationQuit, Instance returns null so nothing is created during
 * shutdown.
 */
using UnityEngine;

namespace ValriRix
{
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static bool isAppClosing = false;
        private static object syncRoot = new object();

        private static T instance = null;

        public static T Instance
        {
            get
            {
                if (isAppClosing)
                {
                    return null;
                }

                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        instance = FindObjectOfType(typeof(T)) as T;
                        if (instance == null)
                        {
                            GameObject singleton = new GameObject(typeof(T).Name);
                            DontDestroyOnLoad(singleton);
                            instance = singleton.AddComponent<T>();
                        }
                    }
                }
                return instance;
            }
        }

        private void OnApplicationQuit()
        {
            isAppClosing = true;
        }
    }
}
