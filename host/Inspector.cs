// The host's inspector: sets a component's serialized fields by name, as Unity's scene loading does.
using System;
using System.Reflection;

namespace Host
{
    /// <summary>
    /// Reads and writes a field by name on any object through reflection, whether the field is
    /// public or not. It searches the runtime type first, then each base type in turn, and the
    /// nearest match wins. An unknown name throws MissingFieldException.
    /// </summary>
    public static class Inspector
    {
        /// <summary>
        /// With DeclaredOnly, each type in FieldOf's loop is asked only for its own fields, which
        /// reaches private fields that are declared on base classes.
        /// </summary>
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static void Set(object target, string fieldName, object value)
        {
            FieldOf(target.GetType(), fieldName).SetValue(target, value);
        }

        public static object Get(object target, string fieldName)
        {
            return FieldOf(target.GetType(), fieldName).GetValue(target);
        }

        static FieldInfo FieldOf(Type type, string fieldName)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(fieldName, Flags);
                if (field != null)
                {
                    return field;
                }
            }
            throw new MissingFieldException(type.FullName, fieldName);
        }
    }
}
