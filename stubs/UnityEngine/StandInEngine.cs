// Stand-in for the Unity player loop: runs frames, dispatches messages, keeps the object registry (host/test entry point).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandInEngine
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static bool registryDirty;
        static int structureVersion;
        static readonly Dictionary<Type, KeyValuePair<int, Object>> findCache = new Dictionary<Type, KeyValuePair<int, Object>>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> updaters = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> lateUpdaters = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> fixedUpdaters = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> appListeners = new List<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> delayedDestroys = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        static string persistentDataPath = Path.Combine(Path.GetTempPath(), "StandInEngine", "persistent");
        static readonly List<Collider> colliders = new List<Collider>();
        static int collidersVersion = -1;
        static float fixedAccumulator;
        static bool quitting;

        public static string PersistentDataPath
        {
            get { return persistentDataPath; }
            set { persistentDataPath = value; }
        }

        public static bool QuitRequested { get; internal set; }

        public static void RegisterPrefab(string resourcesPath, Object asset)
        {
            prefabs[resourcesPath] = asset;
            if (asset is GameObject go)
            {
                MarkAsset(go);
                go.active = true;
            }
        }

        public static void RunFrame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            SceneManager.ProcessPending();
            ProcessDelayedDestroys();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            if (fixedUpdaters.Count > 0 && Time.fixedDeltaTime > 0f)
            {
                float frameDelta = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                int steps = 0;
                // This stub runs at most ten fixed steps a frame, and the modulo below drops the
                // leftover time, while Unity limits catch-up through Time.maximumDeltaTime.
                while (fixedAccumulator >= Time.fixedDeltaTime && steps++ < 10)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Dispatch(fixedUpdaters, 2);
                }
                Time.deltaTime = frameDelta;
            }
            fixedAccumulator %= Math.Max(Time.fixedDeltaTime, 1e-6f);
            // Trigger messages go out once a frame, after all fixed steps, while Unity sends them
            // within each fixed step, right after that step's physics update.
            Physics.SendTriggers();
            Dispatch(updaters, 0);
            InvokeScheduler.Run();
            CoroutineScheduler.RunFrame();
            Dispatch(lateUpdaters, 1);
            CoroutineScheduler.RunEndOfFrame();
            ProcessDestroys();
            SendQuit();
        }

        public static void Reset()
        {
            for (int guard = 0; guard < 10 && gameObjects.Count > 0; guard++)
            {
                foreach (GameObject go in gameObjects.ToArray())
                {
                    if (!go.destroyed && go.transform.parentInternal == null)
                    {
                        DestroyNow(go);
                    }
                }
                Compact();
            }
            foreach (Object asset in prefabs.Values)
            {
                if (asset)
                {
                    DestroyNow(asset);
                }
            }
            gameObjects.Clear();
            registryDirty = false;
            findCache.Clear();
            startQueue.Clear();
            updaters.Clear();
            lateUpdaters.Clear();
            fixedUpdaters.Clear();
            appListeners.Clear();
            destroyQueue.Clear();
            delayedDestroys.Clear();
            prefabs.Clear();
            colliders.Clear();
            collidersVersion = -1;
            Physics.ClearContacts();
            CoroutineScheduler.Clear();
            InvokeScheduler.Clear();
            SceneManager.ResetScenes();
            Resources.ClearCache();
            Time.ResetClock();
            fixedAccumulator = 0f;
            QuitRequested = false;
            quitting = false;
        }

        internal static Object GetPrefab(string path)
        {
            Object o;
            return prefabs.TryGetValue(path, out o) ? o : null;
        }

        /// <summary>
        /// Only OnApplicationQuit is sent, once, and frames can still run afterwards, while Unity
        /// goes on to disable and destroy every object and end the player.
        /// </summary>
        static void SendQuit()
        {
            if (!QuitRequested || quitting)
            {
                return;
            }
            quitting = true;
            foreach (MonoBehaviour mb in appListeners.ToArray())
            {
                if (!mb.destroyed && mb.messages.OnApplicationQuit != null)
                {
                    Call(mb, mb.messages.OnApplicationQuit, null);
                }
            }
        }

        static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            gameObjects.Remove(go);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.enableCalled = false;
                    CoroutineScheduler.StopAll(mb);
                }
            }
            structureVersion++;
            foreach (Transform child in go.transform.children)
            {
                MarkAsset(child.gameObject);
            }
        }

        internal static void Changed()
        {
            structureVersion++;
        }

        internal static void RegisterGameObject(GameObject go)
        {
            gameObjects.Add(go);
            structureVersion++;
        }

        internal static object CreateInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static void Compact()
        {
            if (registryDirty)
            {
                gameObjects.RemoveAll(g => g.destroyed);
                registryDirty = false;
            }
        }

        internal static List<GameObject> LiveGameObjects()
        {
            Compact();
            return gameObjects;
        }

        // The colliders of the active objects, kept until objects are added, activated or destroyed.
        internal static List<Collider> ActiveColliders()
        {
            if (collidersVersion != structureVersion)
            {
                colliders.Clear();
                foreach (GameObject go in LiveGameObjects())
                {
                    if (!go.destroyed && go.IsActiveChain())
                    {
                        foreach (Component c in go.components)
                        {
                            if (c is Collider collider)
                            {
                                colliders.Add(collider);
                            }
                        }
                    }
                }
                collidersVersion = structureVersion;
            }
            return colliders;
        }

        internal static GameObject FindGameObject(string name)
        {
            Compact();
            foreach (GameObject go in gameObjects)
            {
                if (!go.destroyed && go.name == name && go.IsActiveChain())
                {
                    return go;
                }
            }
            return null;
        }

        internal static Object FindFirst(Type type, bool includeInactive)
        {
            KeyValuePair<int, Object> cached;
            if (!includeInactive && findCache.TryGetValue(type, out cached) && cached.Key == structureVersion)
            {
                return cached.Value;
            }
            Compact();
            Object found = null;
            foreach (GameObject go in gameObjects)
            {
                if (go.destroyed || (!includeInactive && !go.IsActiveChain()))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found = go;
                    break;
                }
                found = go.GetComponent(type);
                if (found != null)
                {
                    break;
                }
            }
            if (!includeInactive)
            {
                findCache[type] = new KeyValuePair<int, Object>(structureVersion, found);
            }
            return found;
        }

        internal static List<Object> FindAll(Type type, bool includeInactive)
        {
            Compact();
            List<Object> list = new List<Object>();
            foreach (GameObject go in gameObjects)
            {
                if (go.destroyed || (!includeInactive && !go.IsActiveChain()))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    list.Add(go);
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        list.Add(c);
                    }
                }
            }
            return list;
        }

        internal static void Call(MonoBehaviour mb, MethodInfo method, object[] args)
        {
            try
            {
                object result = method.Invoke(mb, args);
                if (result is IEnumerator routine && method.Name == "Start")
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.destroyed)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                MessageTable table = MessageTable.Get(mb.GetType());
                mb.messages = table;
                if (table.Update != null)
                {
                    updaters.Add(mb);
                }
                if (table.LateUpdate != null)
                {
                    lateUpdaters.Add(mb);
                }
                if (table.FixedUpdate != null)
                {
                    fixedUpdaters.Add(mb);
                }
                if (table.OnApplicationQuit != null)
                {
                    appListeners.Add(mb);
                }
                structureVersion++;
                if (table.Awake != null)
                {
                    Call(mb, table.Awake, null);
                }
            }
            if (mb.destroyed || mb.owner == null || !mb.owner.IsActiveChain())
            {
                return;
            }
            if (mb.enabledFlag && !mb.enableCalled)
            {
                mb.enableCalled = true;
                if (mb.messages.OnEnable != null)
                {
                    Call(mb, mb.messages.OnEnable, null);
                }
                QueueStart(mb);
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (mb.enableCalled)
            {
                mb.enableCalled = false;
                if (mb.messages.OnDisable != null)
                {
                    Call(mb, mb.messages.OnDisable, null);
                }
            }
        }

        static void QueueStart(MonoBehaviour mb)
        {
            if (!mb.started && !mb.startQueued)
            {
                mb.startQueued = true;
                startQueue.Add(mb);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.awoken || mb.destroyed || mb.owner == null || mb.owner.isAsset || !mb.owner.IsActiveChain())
            {
                return;
            }
            if (mb.enabledFlag)
            {
                AwakeAndEnable(mb);
            }
            else
            {
                Disable(mb);
            }
        }

        internal static void Activate(GameObject go)
        {
            structureVersion++;
            if (go.destroyed || !go.IsActiveChain())
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && mb.owner == go && go.IsActiveChain())
                {
                    AwakeAndEnable(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.active && child.parentInternal == go.transform)
                {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            structureVersion++;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    CoroutineScheduler.StopAll(mb);
                    Disable(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.active)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        static void RunStarts()
        {
            for (int guard = 0; startQueue.Count > 0 && guard < 100; guard++)
            {
                MonoBehaviour[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started || !mb.enableCalled)
                    {
                        continue;
                    }
                    mb.started = true;
                    if (mb.messages.Start != null)
                    {
                        Call(mb, mb.messages.Start, null);
                    }
                }
            }
        }

        static void Dispatch(List<MonoBehaviour> list, int kind)
        {
            bool dirty = false;
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = list[i];
                if (mb.destroyed)
                {
                    dirty = true;
                    continue;
                }
                if (!mb.started || !mb.enableCalled)
                {
                    continue;
                }
                Action<MonoBehaviour> action = kind == 0 ? mb.messages.Update : kind == 1 ? mb.messages.LateUpdate : mb.messages.FixedUpdate;
                try
                {
                    action(mb);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            if (dirty)
            {
                list.RemoveAll(m => m.destroyed);
            }
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string methodName, object value)
        {
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
                    {
                        continue;
                    }
                    int n = m.GetParameters().Length;
                    if (n == 0 || (n == 1 && value != null))
                    {
                        return (IEnumerator)m.Invoke(mb, n == 0 ? null : new[] { value });
                    }
                }
            }
            return null;
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                delayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
                return;
            }
            if (!obj.destroyQueued)
            {
                obj.destroyQueued = true;
                destroyQueue.Add(obj);
            }
        }

        static void ProcessDelayedDestroys()
        {
            for (int i = delayedDestroys.Count - 1; i >= 0; i--)
            {
                if (delayedDestroys[i].Key <= Time.time)
                {
                    Object o = delayedDestroys[i].Value;
                    delayedDestroys.RemoveAt(i);
                    if (o)
                    {
                        QueueDestroy(o, 0f);
                    }
                }
            }
        }

        internal static void ProcessDestroys()
        {
            for (int guard = 0; destroyQueue.Count > 0 && guard < 100; guard++)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch)
                {
                    o.destroyQueued = false;
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go, tree);
                if (!go.isAsset && go.IsActiveChain())
                {
                    Deactivate(go);
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && !mb.destroyed)
                        {
                            CoroutineScheduler.StopAll(mb);
                            InvokeScheduler.Cancel(mb, null);
                            if (mb.awoken && mb.messages.OnDestroy != null)
                            {
                                Call(mb, mb.messages.OnDestroy, null);
                            }
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                }
                go.transform.parentInternal?.children.Remove(go.transform);
                registryDirty = true;
                structureVersion++;
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    CoroutineScheduler.StopAll(mb);
                    InvokeScheduler.Cancel(mb, null);
                    if (mb.awoken)
                    {
                        Disable(mb);
                        if (mb.messages.OnDestroy != null)
                        {
                            Call(mb, mb.messages.OnDestroy, null);
                        }
                    }
                }
                comp.destroyed = true;
                comp.owner?.components.Remove(comp);
                structureVersion++;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectTree(child.gameObject, tree);
            }
        }

        internal static void DestroySceneObjects()
        {
            Compact();
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && !go.dontDestroyOnLoad && go.transform.parentInternal == null)
                {
                    DestroyNow(go);
                }
            }
            Compact();
        }
    }

    internal sealed class MessageTable
    {
        static readonly Dictionary<Type, MessageTable> cache = new Dictionary<Type, MessageTable>();

        public MethodInfo Awake, OnEnable, Start, OnDisable, OnDestroy, OnApplicationQuit;
        public Action<MonoBehaviour> Update, LateUpdate, FixedUpdate;

        public static MessageTable Get(Type type)
        {
            MessageTable table;
            if (!cache.TryGetValue(type, out table))
            {
                table = new MessageTable
                {
                    Awake = Find(type, "Awake", 0),
                    OnEnable = Find(type, "OnEnable", 0),
                    Start = Find(type, "Start", 0),
                    OnDisable = Find(type, "OnDisable", 0),
                    OnDestroy = Find(type, "OnDestroy", 0),
                    OnApplicationQuit = Find(type, "OnApplicationQuit", 0),
                    Update = Bind(Find(type, "Update", 0)),
                    LateUpdate = Bind(Find(type, "LateUpdate", 0)),
                    FixedUpdate = Bind(Find(type, "FixedUpdate", 0))
                };
                cache[type] = table;
            }
            return table;
        }

        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length == parameterCount)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        static Action<MonoBehaviour> Bind(MethodInfo method)
        {
            if (method == null)
            {
                return null;
            }
            if (method.ReturnType != typeof(void))
            {
                return mb => method.Invoke(mb, null);
            }
            MethodInfo helper = typeof(MessageTable).GetMethod(nameof(BindTyped), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(method.DeclaringType);
            return (Action<MonoBehaviour>)helper.Invoke(null, new object[] { method });
        }

        static Action<MonoBehaviour> BindTyped<T>(MethodInfo method) where T : MonoBehaviour
        {
            Action<T> call = (Action<T>)method.CreateDelegate(typeof(Action<T>));
            return mb => call((T)mb);
        }
    }
}
