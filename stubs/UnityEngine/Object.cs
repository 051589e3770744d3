// Stand-in for Unity's Object: name, instance id, "destroyed equals null", Instantiate, Destroy and scene lookups.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId;

        int instanceId = Interlocked.Increment(ref nextInstanceId);
        string objectName = "";
        internal bool destroyed;
        internal bool destroyQueued;

        public Object()
        {
        }

        public string name
        {
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        internal virtual string GetObjectName()
        {
            return objectName;
        }

        internal virtual void SetObjectName(string value)
        {
            objectName = value ?? "";
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        internal void NewInstanceId()
        {
            instanceId = Interlocked.Increment(ref nextInstanceId);
        }

        public override string ToString()
        {
            return destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && destroyed);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static Object Instantiate(Object original)
        {
            return ObjectCloner.Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return ObjectCloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, true, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>
        /// This delayed form is private in this stub, so callers can only reach the zero-delay
        /// Destroy; in Unity, Destroy(Object, float) is public.
        /// </summary>
        private static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            StandInEngine.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component c)
            {
                go = c.gameObject;
            }
            if (go == null)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>()
        {
            object found = FindObjectOfType(typeof(T));
            return found == null ? default(T) : (T)found;
        }

        public static Object FindObjectOfType(Type type)
        {
            return StandInEngine.FindFirst(type, false);
        }

        public static T[] FindObjectsOfType<T>()
        {
            List<Object> all = StandInEngine.FindAll(typeof(T), false);
            T[] result = new T[all.Count];
            for (int i = 0; i < all.Count; i++)
            {
                result[i] = (T)(object)all[i];
            }
            return result;
        }
    }
}
