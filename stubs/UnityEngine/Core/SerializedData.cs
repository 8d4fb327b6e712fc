// Stand-in for Unity's serialization rules (written from Unity's documented rules): public and
// [SerializeField] fields of serializable types, used by Instantiate, JsonUtility and the Resources assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    internal static class SerializedData
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        private const int MaxDepth = 10;

        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object)
                 && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject); t = t.BaseType)
                chain.Insert(0, t);
            var fields = new List<FieldInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    bool marked = f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference));
                    if (!f.IsPublic && !marked) continue;
                    if (f.IsDefined(typeof(CompilerGeneratedAttribute)) && !marked) continue;
                    // [SerializeReference] also keeps abstract and derived classes, by their own type.
                    if (IsSerializableType(f.FieldType) || f.IsDefined(typeof(SerializeReference))) fields.Add(f);
                }
            return s_Fields[type] = fields.ToArray();
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        private static bool IsElementType(Type t)
            => !(t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t);

        /// <summary>As Unity's serializer leaves them: no serialized string, list, array or class field is null.</summary>
        internal static void FillDefaults(object obj, int depth = 0)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType) || f.GetValue(obj) != null || f.IsDefined(typeof(SerializeReference))) continue;
                if (f.FieldType == typeof(string)) f.SetValue(obj, "");
                else if (f.FieldType.IsArray) f.SetValue(obj, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (depth < 7)
                {
                    // Class and list fields get a new instance only above nesting depth 7 here, so
                    // deeper ones stay null, while Unity's serializer fills them down to its depth
                    // limit of 10.
                    object value = New(f.FieldType);
                    if (!(value is IList)) FillDefaults(value, depth + 1);
                    f.SetValue(obj, value);
                }
            }
        }

        // ---- copies (Instantiate) ----

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is string || type.IsPrimitive || type.IsEnum) return value;
            if (depth > MaxDepth) return null;
            if (value is Array array)
            {
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), element, map, depth + 1), i);
                return copy;
            }
            if (value is IList list)
            {
                Type element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, element, map, depth + 1));
                return copy;
            }
            // Each reference is copied on its own here, so one [SerializeReference] object held by
            // two fields becomes two copies, and a reference cycle is cut to null once depth
            // passes MaxDepth; Unity keeps such references shared within the copied object, cycles
            // included.
            object result = type.IsValueType ? value : New(value.GetType());
            if (type.IsValueType && Fields(type).Length == 0) return value;
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        internal static object New(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- JSON (JsonUtility and the Resources assets) ----

        internal static string ToJson(object obj, bool pretty)
        {
            var sb = new StringBuilder();
            WriteObject(sb, obj, pretty, 0, 0);
            return sb.ToString();
        }

        private static void WriteObject(StringBuilder sb, object obj, bool pretty, int indent, int depth)
        {
            FieldInfo[] fields = Fields(obj.GetType());
            sb.Append('{');
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0) sb.Append(',');
                NewLine(sb, pretty, indent + 1);
                sb.Append(JsonSerializer.Serialize(fields[i].Name)).Append(pretty ? ": " : ":");
                WriteValue(sb, fields[i].GetValue(obj), fields[i].FieldType, pretty, indent + 1, depth);
            }
            if (fields.Length > 0) NewLine(sb, pretty, indent);
            sb.Append('}');
        }

        private static void NewLine(StringBuilder sb, bool pretty, int indent)
        {
            if (pretty) sb.Append('\n').Append(' ', indent * 4);
        }

        private static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int indent, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                sb.Append("{\"instanceID\":").Append(Object.IsNull((Object)value) ? 0 : ((Object)value).GetInstanceID()).Append('}');
                return;
            }
            if (type == typeof(string)) { sb.Append(JsonSerializer.Serialize((string)value ?? "")); return; }
            if (type == typeof(bool)) { sb.Append((bool)value ? "true" : "false"); return; }
            if (type.IsEnum) { sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture)); return; }
            if (type == typeof(float)) { sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (type == typeof(double)) { sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (type == typeof(char)) { sb.Append((int)(char)value); return; }
            if (type.IsPrimitive) { sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); return; }
            if (type.IsArray || value is IList)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                sb.Append('[');
                int i = 0;
                foreach (object item in (IEnumerable)value ?? new object[0])
                {
                    if (i++ > 0) sb.Append(',');
                    NewLine(sb, pretty, indent + 1);
                    WriteValue(sb, item, element, pretty, indent + 1, depth + 1);
                }
                if (i > 0) NewLine(sb, pretty, indent);
                sb.Append(']');
                return;
            }
            if (depth > MaxDepth) { sb.Append("{}"); return; }
            WriteObject(sb, value ?? New(type), pretty, indent, depth + 1);
        }

        /// <summary>Reads JSON into the serialized fields of target; references to objects go through resolve.</summary>
        internal static void FromJson(string json, object target, Func<JsonElement, Type, Object> resolve)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                ReadFields(doc.RootElement, target, resolve, 0);
            }
        }

        internal static void ReadFields(JsonElement element, object target, Func<JsonElement, Type, Object> resolve, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (!TryGetProperty(element, f, out JsonElement value)) continue;
                f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target), resolve, depth));
            }
        }

        private static bool TryGetProperty(JsonElement element, FieldInfo f, out JsonElement value)
        {
            if (element.TryGetProperty(f.Name, out value)) return true;
            foreach (FormerlySerializedAsAttribute former in f.GetCustomAttributes<FormerlySerializedAsAttribute>())
                if (element.TryGetProperty(former.oldName, out value)) return true;
            return false;
        }

        internal static object ReadValue(JsonElement v, Type type, object existing, Func<JsonElement, Type, Object> resolve, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("instanceID", out JsonElement id))
                    return Object.s_Live.TryGetValue(id.GetInt32(), out Object live) && type.IsInstanceOfType(live) ? live : null;
                return v.ValueKind == JsonValueKind.Null ? null : resolve?.Invoke(v, type);
            }
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.GetRawText();
            if (type == typeof(bool)) return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0;
            if (type.IsEnum)
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString(), true) : Enum.ToObject(type, v.GetInt64());
            if (type.IsPrimitive)
            {
                if (type == typeof(char)) return (char)v.GetInt32();
                double number = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble();
                return Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new List<object>();
                if (v.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement item in v.EnumerateArray()) items.Add(ReadValue(item, element, null, resolve, depth + 1));
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (v.ValueKind != JsonValueKind.Object || depth > MaxDepth) return existing;
            object result = existing ?? New(type);
            ReadFields(v, result, resolve, depth + 1);
            return result;
        }
    }
}
