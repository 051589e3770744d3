/*
 * Lazily provides one instance of a MonoBehaviour subclass T. The first GetInstance call looks for
 * an existing T in the scene, creates a GameObject named after T when there is none, and runs
 * Initialize once. After OnApplicationQuit it returns null, so callers during shutdown must check
 * for null instead of getting a new object.
 */
using UnityEngine;

namespace welvalin.welvalin.util
{
    public class EG_Singleton<T> : MonoBehaviour where T:EG_Singleton<T>
	{
        private static bool isAppClosing = false;
        static object syncRoot = new Object();

        static T instance = null;

        protected bool initialized { get; set; }

        public static T Instance { get { return GetInstance(); } }

        public static T GetInstance()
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
                        instance = singleton.AddComponent<T>();
                    }

                    // The initialized flag keeps Initialize from running twice on the same
                    // component.
                    if (!instance.initialized)
                    {
                        instance.Initialize();
                        instance.initialized = true;
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Any T that wakes before the instance is cached triggers the lookup, and that lookup may
        /// return a different T already in the scene.
        /// </summary>
        private void Awake()
        {
            if(instance == null)
            {
                GetInstance();
            }
        }

        private void OnApplicationQuit()
        {
            isAppClosing = true;
        }

        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// The base version keeps the object across scene loads only when true is passed, and
        /// GetInstance calls it with the default of false.
        /// </summary>
        protected virtual void Initialize(bool dontdestroy = false) {
            if (dontdestroy)
            {
                DontDestroyOnLoad(instance.gameObject);
            }
        }
    }
}
