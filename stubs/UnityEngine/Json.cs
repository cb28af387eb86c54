// Stand-in for Unity's JsonUtility: a small JSON reader and writer over the fields Unity serializes (public or
// [SerializeField], not [NonSerialized]): primitives, strings, enums as numbers, arrays, List<T> and nested [Serializable] types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // For a MonoBehaviour or ScriptableObject type this builds a new instance through
            // NewInstance; Unity's FromJson refuses such types with an ArgumentException and
            // requires FromJsonOverwrite for them.
            return Read(ParseObject(json), type, null);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrEmpty(json))
            {
                Read(ParseObject(json), objectToOverwrite.GetType(), objectToOverwrite);
            }
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var builder = new StringBuilder();
            Write(builder, obj, obj.GetType(), prettyPrint, 0);
            return builder.ToString();
        }

        // ---- which fields are serialized ----

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            return chain.SelectMany(t => t.GetFields(flags)).Where(f =>
                !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType));
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return true;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializable(element);
            }
            // Fields holding a UnityEngine.Object are left out of both writing and reading here,
            // while Unity writes such a reference as an object carrying its instance ID.
            return !type.IsAbstract && !type.IsInterface && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            }
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        }

        private static object NewInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- writing ----

        private static void Write(StringBuilder b, object value, Type type, bool pretty, int depth)
        {
            if (type == typeof(string))
            {
                WriteString(b, (string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                b.Append((bool)value ? "true" : "false");
            }
            else if (type.IsEnum)
            {
                b.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (type == typeof(float))
            {
                b.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type == typeof(double))
            {
                b.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type == typeof(char))
            {
                b.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (type.IsPrimitive)
            {
                b.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (ElementType(type) != null)
            {
                Type element = ElementType(type);
                IList items = (IList)value ?? new object[0];
                b.Append('[');
                for (int i = 0; i < items.Count; i++)
                {
                    b.Append(i > 0 ? "," : "");
                    NewLine(b, pretty, depth + 1);
                    Write(b, items[i], element, pretty, depth + 1);
                }
                if (items.Count > 0)
                {
                    NewLine(b, pretty, depth);
                }
                b.Append(']');
            }
            else
            {
                // Unity writes a default instance where a nested object is null.
                value = value ?? NewInstance(type);
                b.Append('{');
                bool first = true;
                foreach (FieldInfo field in Fields(type))
                {
                    b.Append(first ? "" : ",");
                    first = false;
                    NewLine(b, pretty, depth + 1);
                    WriteString(b, field.Name);
                    b.Append(pretty ? ": " : ":");
                    Write(b, field.GetValue(value), field.FieldType, pretty, depth + 1);
                }
                if (!first)
                {
                    NewLine(b, pretty, depth);
                }
                b.Append('}');
            }
        }

        private static void NewLine(StringBuilder b, bool pretty, int depth)
        {
            if (pretty)
            {
                b.Append('\n').Append(' ', depth * 4);
            }
        }

        private static void WriteString(StringBuilder b, string s)
        {
            b.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': b.Append("\\\""); break;
                    case '\\': b.Append("\\\\"); break;
                    case '\n': b.Append("\\n"); break;
                    case '\r': b.Append("\\r"); break;
                    case '\t': b.Append("\\t"); break;
                    case '\b': b.Append("\\b"); break;
                    case '\f': b.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            b.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            b.Append(c);
                        }
                        break;
                }
            }
            b.Append('"');
        }

        // ---- reading: text to a tree of Dictionary / List / string / Number / bool / null ----

        private sealed class Number
        {
            public string Text;
        }

        private static Dictionary<string, object> ParseObject(string json)
        {
            int i = 0;
            object root = Parse(json, ref i);
            SkipSpace(json, ref i);
            if (!(root is Dictionary<string, object>) || i != json.Length)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            return (Dictionary<string, object>)root;
        }

        private static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
            {
                i++;
            }
        }

        private static Exception Error(int i)
        {
            return new ArgumentException("JSON parse error at character " + i + ".");
        }

        private static object Parse(string s, ref int i)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length)
            {
                throw Error(i);
            }
            char c = s[i];
            if (c == '{')
            {
                var result = new Dictionary<string, object>();
                i++;
                SkipSpace(s, ref i);
                if (i < s.Length && s[i] == '}')
                {
                    i++;
                    return result;
                }
                while (true)
                {
                    SkipSpace(s, ref i);
                    if (i >= s.Length || s[i] != '"')
                    {
                        throw Error(i);
                    }
                    string key = ParseString(s, ref i);
                    SkipSpace(s, ref i);
                    if (i >= s.Length || s[i++] != ':')
                    {
                        throw Error(i);
                    }
                    result[key] = Parse(s, ref i);
                    SkipSpace(s, ref i);
                    if (i < s.Length && s[i] == ',')
                    {
                        i++;
                        continue;
                    }
                    if (i < s.Length && s[i] == '}')
                    {
                        i++;
                        return result;
                    }
                    throw Error(i);
                }
            }
            if (c == '[')
            {
                var result = new List<object>();
                i++;
                SkipSpace(s, ref i);
                if (i < s.Length && s[i] == ']')
                {
                    i++;
                    return result;
                }
                while (true)
                {
                    result.Add(Parse(s, ref i));
                    SkipSpace(s, ref i);
                    if (i < s.Length && s[i] == ',')
                    {
                        i++;
                        continue;
                    }
                    if (i < s.Length && s[i] == ']')
                    {
                        i++;
                        return result;
                    }
                    throw Error(i);
                }
            }
            if (c == '"')
            {
                return ParseString(s, ref i);
            }
            foreach (string word in new[] { "true", "false", "null" })
            {
                if (string.CompareOrdinal(s, i, word, 0, word.Length) == 0)
                {
                    i += word.Length;
                    return word == "null" ? null : (object)(word == "true");
                }
            }
            int start = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0)
            {
                i++;
            }
            if (i == start)
            {
                throw Error(i);
            }
            return new Number { Text = s.Substring(start, i - start) };
        }

        private static string ParseString(string s, ref int i)
        {
            var b = new StringBuilder();
            i++;
            while (i < s.Length && s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\')
                {
                    b.Append(c);
                    continue;
                }
                if (i >= s.Length)
                {
                    throw Error(i);
                }
                char e = s[i++];
                switch (e)
                {
                    case 'n': b.Append('\n'); break;
                    case 'r': b.Append('\r'); break;
                    case 't': b.Append('\t'); break;
                    case 'b': b.Append('\b'); break;
                    case 'f': b.Append('\f'); break;
                    case 'u':
                        b.Append((char)Convert.ToInt32(s.Substring(i, 4), 16));
                        i += 4;
                        break;
                    default: b.Append(e); break;
                }
            }
            if (i >= s.Length)
            {
                throw Error(i);
            }
            i++;
            return b.ToString();
        }

        // ---- reading: tree to fields ----

        private static object Read(object node, Type type, object existing)
        {
            if (type == typeof(string))
            {
                return node is string || node == null ? node : existing;
            }
            if (type == typeof(bool))
            {
                return node is bool ? node : existing ?? false;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                Number number = node as Number;
                if (number == null)
                {
                    return existing ?? Activator.CreateInstance(type);
                }
                Type target = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
                object value;
                if (target == typeof(float) || target == typeof(double))
                {
                    value = Convert.ChangeType(double.Parse(number.Text, CultureInfo.InvariantCulture), target, CultureInfo.InvariantCulture);
                }
                else
                {
                    long whole;
                    value = long.TryParse(number.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole)
                        ? Convert.ChangeType(whole, target, CultureInfo.InvariantCulture)
                        : Convert.ChangeType((long)double.Parse(number.Text, CultureInfo.InvariantCulture), target, CultureInfo.InvariantCulture);
                }
                return type.IsEnum ? Enum.ToObject(type, value) : value;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                List<object> items = node as List<object>;
                if (items == null)
                {
                    return existing;
                }
                IList list = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    object item = Read(items[i], element, null);
                    if (type.IsArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
            Dictionary<string, object> members = node as Dictionary<string, object>;
            if (members == null)
            {
                return existing;
            }
            object target0 = existing ?? NewInstance(type);
            foreach (FieldInfo field in Fields(type))
            {
                object child;
                if (members.TryGetValue(field.Name, out child))
                {
                    field.SetValue(target0, Read(child, field.FieldType, field.GetValue(target0)));
                }
            }
            return target0;
        }
    }
}
