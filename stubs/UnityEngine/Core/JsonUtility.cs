// Stand-in for Unity's JsonUtility, with Unity's rules: public and [SerializeField] fields of serializable types.
using System;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : SerializedData.ToJson(obj, prettyPrint);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object result = SerializedData.New(type);
            FromJsonOverwrite(json, result);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            try { SerializedData.FromJson(json, objectToOverwrite, null); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
    }
}
