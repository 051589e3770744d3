// The host's placeholders: a scene object's serialized fields that the host leaves empty, filled as a loaded scene would hold them.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using welvalin.welvalin.ui;

namespace Host
{
    public static class Placeholders
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Unity never leaves a serialized array, list, string or serializable class null: they are
        // made empty. A reference to a part of the object (a GameObject, Transform or component) gets
        // a blank child holding that part; the game's own parts are filled the same way, library
        // widgets are left as they are. Screens are not parts (the code looks them up), nor are
        // neighbours of the part's own type.
        public static T Fill<T>(T component, int depth = 3) where T : Component
        {
            Fill(component, depth, false);
            return component;
        }

        // The same for a part of the UI, whose blank objects and parts sit on blank NGUI widgets.
        public static T FillUI<T>(T component, int depth = 3) where T : Component
        {
            Fill(component, depth, true);
            return component;
        }

        // A blank object under the given parent holding a filled part of the given type (and the
        // other components that the part works with).
        public static T NewPart<T>(GameObject parent, string name, int depth = 3, params Type[] with) where T : Component
        {
            return (T)NewPart(typeof(T), parent.transform, name, depth, false, with);
        }

        public static T NewUIPart<T>(GameObject parent, string name, int depth = 3, params Type[] with) where T : Component
        {
            return (T)NewPart(typeof(T), parent.transform, name, depth, true, with);
        }

        // A row of UI parts, as an array field holds them.
        public static T[] NewUIParts<T>(GameObject parent, string name, int count) where T : Component
        {
            T[] parts = new T[count];
            for (int i = 0; i < count; i++)
            {
                parts[i] = NewUIPart<T>(parent, name + i);
            }
            return parts;
        }

        static void Fill(Component component, int depth, bool ui)
        {
            for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(Flags))
                {
                    if (field.GetValue(component) == null && IsSerialized(field))
                    {
                        object value = Default(field, component.transform, depth, ui);
                        if (value != null)
                        {
                            field.SetValue(component, value);
                        }
                    }
                }
            }
        }

        static object Default(FieldInfo field, Transform owner, int depth, bool ui)
        {
            Type type = field.FieldType;
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray)
            {
                return Serializable(type.GetElementType()) ? Array.CreateInstance(type.GetElementType(), 0) : null;
            }
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                return Serializable(type.GetGenericArguments()[0]) ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(GameObject) || type == typeof(Transform))
            {
                if (depth == 0)
                {
                    return null;
                }
                GameObject blank = Scenes.NewChild(owner.gameObject, field.Name, ui ? new[] { typeof(UIWidget) } : Type.EmptyTypes);
                return type == typeof(Transform) ? blank.transform : blank;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                bool part = depth > 0 && !type.IsAbstract && !typeof(EG_ScreenBase).IsAssignableFrom(type) && owner.GetComponent(type) == null;
                return part ? NewPart(type, owner, field.Name, depth - 1, ui) : null;
            }
            bool serializable = type.IsClass && !type.IsAbstract && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null;
            return serializable ? Activator.CreateInstance(type) : null;
        }

        static Component NewPart(Type type, Transform parent, string name, int depth, bool ui, params Type[] with)
        {
            GameObject go = Scenes.NewObject(name, type);
            foreach (Type other in with)
            {
                go.AddComponent(other);
            }
            if (ui && go.GetComponent<UIRect>() == null)
            {
                go.AddComponent<UIWidget>();
            }
            foreach (Component component in go.GetComponents<Component>())
            {
                if (IsGamePart(component.GetType()))
                {
                    Fill(component, depth, ui);
                }
            }
            Component part = go.GetComponent(type);
            go.transform.SetParent(parent, false);
            go.SetActive(true);
            return part;
        }

        // Unity keeps no array or list of interfaces or of abstract plain classes.
        static bool Serializable(Type element)
        {
            return !element.IsInterface && (!element.IsAbstract || typeof(UnityEngine.Object).IsAssignableFrom(element));
        }

        static bool IsSerialized(FieldInfo field)
        {
            return !field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType)
                && (field.IsPublic || field.IsDefined(typeof(SerializeField), false));
        }

        // The game's own components; NGUI widgets and the engine's components keep their own state.
        static bool IsGamePart(Type type)
        {
            if (type.Namespace != null)
            {
                return type.Namespace.StartsWith("welvalin", StringComparison.Ordinal);
            }
            return !type.Name.StartsWith("UI", StringComparison.Ordinal) && !type.Name.StartsWith("Tween", StringComparison.Ordinal);
        }
    }
}
