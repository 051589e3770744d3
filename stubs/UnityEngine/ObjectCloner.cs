// Stand-in for Unity's Instantiate: copies a GameObject hierarchy with its components' serialized state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // An object that is neither a GameObject nor a component is copied with
                // MemberwiseClone in this stub: a shallow copy whose lists, arrays and class
                // fields are shared with the original. Unity instead copies such an object's
                // serialized data into new values.
                Object copy = (Object)memberwiseClone.Invoke(original, null);
                copy.NewInstanceId();
                copy.destroyQueued = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    CopyFields(src, pair.Value, map, 0);
                }
            }
            root.name = source.name + "(Clone)";
            Transform rt = root.transform, st = source.transform;
            if (parent != null)
            {
                rt.parentInternal = parent;
                parent.children.Add(rt);
            }
            if (position.HasValue)
            {
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            else if (parent == null || worldSpace)
            {
                rt.position = st.position;
                rt.rotation = st.rotation;
            }
            Register(root);
            if (root.IsActiveChain())
            {
                StandInEngine.Activate(root);
            }
            return original is GameObject ? root : (Object)map[original];
        }

        static void Register(GameObject go)
        {
            StandInEngine.RegisterGameObject(go);
            foreach (Transform child in go.transform.children)
            {
                Register(child.gameObject);
            }
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name, true);
            map[src] = go;
            go.active = src.active;
            go.tag = src.tag;
            go.layer = src.layer;
            foreach (Component c in src.components)
            {
                Component copy;
                if (c is Transform st)
                {
                    Transform t = c.GetType() == typeof(Transform) ? Transform.Create(go) : (Transform)StandInEngine.CreateInstance(c.GetType());
                    t.localPosition = st.localPosition;
                    t.localRotation = st.localRotation;
                    t.localScale = st.localScale;
                    go.SetTransform(t);
                    copy = t;
                }
                else
                {
                    copy = (Component)StandInEngine.CreateInstance(c.GetType());
                }
                copy.owner = go;
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabledFlag = b.enabledFlag;
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentInternal = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || NotSerialized(f) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        private static bool NotSerialized(FieldInfo f)
        {
            return f.IsDefined(typeof(NonSerializedAttribute), false);
        }

        internal static bool IsSerializableType(Type type)
        {
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !NotSerialized(f) && !f.IsInitOnly && !f.IsLiteral;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                object value = f.GetValue(src);
                if (IsSerialized(f))
                {
                    object copy = CopyValue(value, f.FieldType, map, depth);
                    if (!ReferenceEquals(copy, Skip))
                    {
                        f.SetValue(dst, copy);
                    }
                }
                else if (f.FieldType.IsValueType || f.FieldType == typeof(string))
                {
                    // Private value-type and string fields that are not serialized are still
                    // copied here, with references to objects of the copied tree remapped. Unity's
                    // Instantiate leaves such fields at the values the new object is constructed
                    // with.
                    f.SetValue(dst, RemapStruct(value, map));
                }
            }
        }

        static object RemapStruct(object boxed, Dictionary<object, object> map)
        {
            if (boxed == null || boxed.GetType().IsPrimitive || boxed.GetType().IsEnum)
            {
                return boxed;
            }
            foreach (FieldInfo f in boxed.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object mapped;
                if (!f.FieldType.IsValueType && f.GetValue(boxed) is Object o && map.TryGetValue(o, out mapped))
                {
                    f.SetValue(boxed, mapped);
                }
            }
            return boxed;
        }

        static object CopyValue(object value, Type declared, Dictionary<object, object> map, int depth)
        {
            if (declared.IsInterface || declared == typeof(object))
            {
                return Skip;
            }
            // A null field is copied as null in this stub, whereas Unity's copy gives a null field
            // of a serializable class a new default instance.
            if (value == null || value is string)
            {
                return value;
            }
            if (declared.IsValueType)
            {
                return RemapStruct(value, map);
            }
            if (value is Object o)
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (depth > 10)
            {
                return Skip;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Type element = type.GetElementType();
                Array result = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item = CopyValue(array.GetValue(i), element, map, depth + 1);
                    result.SetValue(ReferenceEquals(item, Skip) ? null : item, i);
                }
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object entry in (IList)value)
                {
                    object item = CopyValue(entry, element, map, depth + 1);
                    list.Add(ReferenceEquals(item, Skip) ? null : item);
                }
                return list;
            }
            if (!IsSerializableType(type) || (type.Namespace != null && type.Namespace.StartsWith("System")))
            {
                return Skip;
            }
            object copy = StandInEngine.CreateInstance(type);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }
}
