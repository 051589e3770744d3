// Stand-in for Unity's GameObject: components, active state, tag, layer and name lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        Transform cachedTransform;

        public GameObject(string name) : this(name, null)
        {
        }

        private GameObject(string name, params Type[] components)
        {
            this.name = name;
            cachedTransform = Transform.Create(this);
            this.components.Add(cachedTransform);
            StandInEngine.RegisterGameObject(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool bare)
        {
            this.name = name;
        }

        internal void SetTransform(Transform t)
        {
            cachedTransform = t;
        }

        public Transform transform
        {
            get { return cachedTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is stored, whereas Unity throws when the tag is not defined in the Tag
        /// Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored, whereas Unity accepts only layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return !isAsset && IsActiveChain(); }
        }

        internal bool IsActiveChain()
        {
            Transform t = cachedTransform;
            while (t != null)
            {
                if (!t.gameObject.active)
                {
                    return false;
                }
                t = t.parentInternal;
            }
            return true;
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = IsActiveChain();
            active = value;
            bool now = IsActiveChain();
            if (was != now && !isAsset)
            {
                if (now)
                {
                    StandInEngine.Activate(this);
                }
                else
                {
                    StandInEngine.Deactivate(this);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// There is no DisallowMultipleComponent or second-Transform check, so a duplicate is
        /// always added; Unity refuses such a component and returns null.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent rc = (RequireComponent)attr;
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && req != componentType && GetComponent(req) == null && !req.IsAbstract)
                    {
                        AddComponent(req);
                    }
                }
            }
            Component c = (Component)StandInEngine.CreateInstance(componentType);
            c.owner = this;
            components.Add(c);
            StandInEngine.Changed();
            if (!isAsset && IsActiveChain() && c is MonoBehaviour mb)
            {
                StandInEngine.AwakeAndEnable(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (type.IsInstanceOfType(components[i]))
                {
                    return components[i];
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is T t)
                {
                    results.Add(t);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        private Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !IsActiveChain())
            {
                return null;
            }
            return FindInChildren(this, type, includeInactive);
        }

        static Component FindInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.active)
            {
                return null;
            }
            Component c = go.GetComponent(type);
            if (c != null)
            {
                return c;
            }
            List<Transform> children = go.transform.children;
            for (int i = 0; i < children.Count; i++)
            {
                c = FindInChildren(children[i].gameObject, type, includeInactive);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        private void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(this, includeInactive, results);
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> results)
        {
            if (!includeInactive && !go.active)
            {
                return;
            }
            for (int i = 0; i < go.components.Count; i++)
            {
                if (go.components[i] is T t)
                {
                    results.Add(t);
                }
            }
            List<Transform> children = go.transform.children;
            for (int i = 0; i < children.Count; i++)
            {
                CollectInChildren(children[i].gameObject, includeInactive, results);
            }
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        /// <summary>
        /// Private in this stub, while Unity's GetComponentInParent(bool includeInactive) is
        /// public.
        /// </summary>
        private T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parentInternal)
            {
                GameObject go = t.gameObject;
                if (includeInactive || go.IsActiveChain())
                {
                    T found = go.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            return StandInEngine.FindGameObject(name);
        }
    }
}
