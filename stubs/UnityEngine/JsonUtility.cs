// Stand-in for Unity's JsonUtility: public and [SerializeField] fields, lists, arrays, nested [Serializable] types, enums as numbers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        sealed class Number
        {
            public string raw;
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        /// <summary>
        /// Private in this stub, while Unity's FromJson(string, Type) is public; Unity's
        /// FromJsonOverwrite is also absent here.
        /// </summary>
        private static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (type.IsAbstract || type.IsInterface || typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            int pos = 0;
            object node = Parse(json, ref pos);
            SkipSpace(json, ref pos);
            if (pos < json.Length)
            {
                throw new ArgumentException("JSON parse error: The document root must not follow by other values.");
            }
            Dictionary<string, object> obj = node as Dictionary<string, object>;
            if (obj == null)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            object target = StandInEngine.CreateInstance(type);
            Populate(target, obj);
            return target;
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        /// <summary>
        /// Private in this stub, while Unity's ToJson(object, bool prettyPrint) is public.
        /// </summary>
        private static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            List<FieldInfo> list = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (ObjectCloner.IsSerialized(f) && IsSupported(f.FieldType, 0))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        /// <summary>
        /// Primitives, enums, strings and decimals pass before the depth check, so nested
        /// collections of them are accepted. For example, List&lt;int[]&gt; goes from depth 0 to
        /// int[] at depth 1 and then to int at depth 2, which passes. Unity's serializer does not
        /// handle nested arrays or lists.
        /// </summary>
        static bool IsSupported(Type type, int depth)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
            {
                return true;
            }
            if (depth > 1)
            {
                return false;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSupported(type.GetElementType(), depth + 1);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSupported(type.GetGenericArguments()[0], depth + 1);
            }
            if (type.IsInterface || type.IsAbstract || type == typeof(object) || typeof(Delegate).IsAssignableFrom(type) || typeof(Object).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System"))
            {
                return false;
            }
            return type.IsValueType || ObjectCloner.IsSerializableType(type);
        }

        static void Populate(object target, Dictionary<string, object> node)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                object raw;
                if (node.TryGetValue(f.Name, out raw))
                {
                    object value = Convert(raw, f.FieldType, f.GetValue(target));
                    if (!ReferenceEquals(value, Skip))
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        static object Convert(object raw, Type type, object existing)
        {
            try
            {
                if (raw == null)
                {
                    return type.IsValueType ? Skip : null;
                }
                if (type == typeof(string))
                {
                    return raw is string s ? s : raw is Number n ? n.raw : raw is bool b ? (b ? "true" : "false") : Skip;
                }
                if (type == typeof(bool))
                {
                    return raw is bool ? raw : raw is Number n ? (object)(n.raw != "0") : Skip;
                }
                if (type.IsEnum)
                {
                    if (raw is Number n)
                    {
                        return Enum.ToObject(type, long.Parse(n.raw, NumberStyles.Float, CultureInfo.InvariantCulture));
                    }
                    return raw is string s ? Enum.Parse(type, s, true) : Skip;
                }
                if (type.IsPrimitive || type == typeof(decimal))
                {
                    string text = raw is Number n ? n.raw : raw as string;
                    if (text == null)
                    {
                        return Skip;
                    }
                    if (type == typeof(char))
                    {
                        return text.Length > 0 ? text[0] : '\0';
                    }
                    if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                    {
                        return System.Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                    }
                    if (text.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0)
                    {
                        return System.Convert.ChangeType((long)double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                    }
                    if (type == typeof(ulong))
                    {
                        return ulong.Parse(text, CultureInfo.InvariantCulture);
                    }
                    return System.Convert.ChangeType(long.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                }
                if (type.IsArray)
                {
                    List<object> items = raw as List<object>;
                    if (items == null)
                    {
                        return Skip;
                    }
                    Type element = type.GetElementType();
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        object v = Convert(items[i], element, null);
                        if (!ReferenceEquals(v, Skip))
                        {
                            array.SetValue(v, i);
                        }
                    }
                    return array;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    List<object> items = raw as List<object>;
                    if (items == null)
                    {
                        return Skip;
                    }
                    Type element = type.GetGenericArguments()[0];
                    IList list = (IList)Activator.CreateInstance(type);
                    foreach (object item in items)
                    {
                        object v = Convert(item, element, null);
                        list.Add(ReferenceEquals(v, Skip) ? (element.IsValueType ? Activator.CreateInstance(element) : null) : v);
                    }
                    return list;
                }
                Dictionary<string, object> obj = raw as Dictionary<string, object>;
                if (obj == null)
                {
                    return Skip;
                }
                object target = existing ?? StandInEngine.CreateInstance(type);
                Populate(target, obj);
                return target;
            }
            catch (FormatException)
            {
                return Skip;
            }
            catch (OverflowException)
            {
                return Skip;
            }
            catch (ArgumentException)
            {
                return Skip;
            }
        }

        static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            FieldInfo[] fields = Fields(obj.GetType());
            sb.Append('{');
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                NewLine(sb, pretty, depth + 1);
                WriteString(sb, fields[i].Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, fields[i].GetValue(obj), fields[i].FieldType, pretty, depth + 1);
            }
            if (fields.Length > 0)
            {
                NewLine(sb, pretty, depth);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int depth)
        {
            if (type == typeof(string))
            {
                WriteString(sb, (string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (type.IsEnum)
            {
                sb.Append(System.Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (type == typeof(char))
            {
                sb.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (type == typeof(float))
            {
                sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type == typeof(double))
            {
                sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type.IsPrimitive || type == typeof(decimal))
            {
                sb.Append(System.Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                sb.Append('[');
                int count = 0;
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        if (count++ > 0)
                        {
                            sb.Append(',');
                        }
                        NewLine(sb, pretty, depth + 1);
                        WriteValue(sb, item, element, pretty, depth + 1);
                    }
                }
                if (count > 0)
                {
                    NewLine(sb, pretty, depth);
                }
                sb.Append(']');
            }
            else if (depth > 10)
            {
                sb.Append("{}");
            }
            else
            {
                WriteObject(sb, value ?? StandInEngine.CreateInstance(type), pretty, depth);
            }
        }

        static void NewLine(StringBuilder sb, bool pretty, int depth)
        {
            if (pretty)
            {
                sb.Append('\n').Append(' ', depth * 4);
            }
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && (char.IsWhiteSpace(s[pos]) || s[pos] == '\uFEFF'))
            {
                pos++;
            }
        }

        static Exception Error(string message, int pos)
        {
            return new ArgumentException("JSON parse error: " + message + " (at offset " + pos + ")");
        }

        static object Parse(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length)
            {
                throw Error("The document is empty.", pos);
            }
            char c = s[pos];
            if (c == '{')
            {
                pos++;
                Dictionary<string, object> obj = new Dictionary<string, object>();
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == '}')
                {
                    pos++;
                    return obj;
                }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    if (pos >= s.Length || s[pos] != '"')
                    {
                        throw Error("Missing a name for object member.", pos);
                    }
                    string key = ParseString(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (pos >= s.Length || s[pos] != ':')
                    {
                        throw Error("Missing a colon after a name of object member.", pos);
                    }
                    pos++;
                    obj[key] = Parse(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    if (pos < s.Length && s[pos] == '}')
                    {
                        pos++;
                        return obj;
                    }
                    throw Error("Missing a comma or '}' after an object member.", pos);
                }
            }
            if (c == '[')
            {
                pos++;
                List<object> list = new List<object>();
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ']')
                {
                    pos++;
                    return list;
                }
                while (true)
                {
                    list.Add(Parse(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    if (pos < s.Length && s[pos] == ']')
                    {
                        pos++;
                        return list;
                    }
                    throw Error("Missing a comma or ']' after an array element.", pos);
                }
            }
            if (c == '"')
            {
                return ParseString(s, ref pos);
            }
            if (string.CompareOrdinal(s, pos, "true", 0, 4) == 0)
            {
                pos += 4;
                return true;
            }
            if (string.CompareOrdinal(s, pos, "false", 0, 5) == 0)
            {
                pos += 5;
                return false;
            }
            if (string.CompareOrdinal(s, pos, "null", 0, 4) == 0)
            {
                pos += 4;
                return null;
            }
            int start = pos;
            while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0)
            {
                pos++;
            }
            if (pos == start)
            {
                throw Error("Invalid value.", pos);
            }
            return new Number { raw = s.Substring(start, pos - start) };
        }

        static string ParseString(string s, ref int pos)
        {
            pos++;
            StringBuilder sb = new StringBuilder();
            while (pos < s.Length)
            {
                char c = s[pos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                {
                    break;
                }
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > s.Length)
                        {
                            throw Error("Incorrect hex digit after \\u escape in string.", pos);
                        }
                        // Non-hex digits make int.Parse throw FormatException out of FromJson,
                        // whereas Unity reports JSON parse errors as ArgumentException.
                        sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        pos += 4;
                        break;
                    // Any other escaped character is kept as is, where Unity's parser reports an
                    // invalid escape.
                    default: sb.Append(e); break;
                }
            }
            throw Error("Missing a closing quotation mark in string.", pos);
        }
    }
}
