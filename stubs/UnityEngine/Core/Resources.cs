// Stand-in for Unity's Resources: reads Resources/<path> beside the program. A ScriptableObject comes from
// <path>.json (its serialized fields, "$type" naming its class), a TextAsset from .txt/.bytes/.json, a
// Texture2D or Sprite from .png, an AudioClip from .wav/.ogg, a Material from a .json whose "$type" is
// UnityEngine.Material (its shader and floats), a GameObject (a view) from a .json that names
// its objects, their components and fields ("@Child/Path" points inside the view, another string at an asset)
// and its children.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        private static GameObject s_Holder;

        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (s_Cache.TryGetValue((path, systemTypeInstance), out Object cached) && !Object.IsNull(cached)) return cached;
            // One asset per file, whatever type it is asked as.
            foreach (var entry in s_Cache)
                if (entry.Key.Item1 == path && systemTypeInstance.IsInstanceOfType(entry.Value) && !Object.IsNull(entry.Value)) return entry.Value;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            foreach (string file in Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f))
            {
                Object asset = LoadFile(file, systemTypeInstance);
                if (asset == null) continue;
                s_Cache[(path, systemTypeInstance)] = asset;
                return asset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Root, path.Replace('\\', '/').Trim('/'));
            var found = new List<Object>();
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f))
                {
                    string relative = Path.GetRelativePath(Root, file).Replace('\\', '/');
                    string assetPath = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
                    Object asset = Load(assetPath, systemTypeInstance);
                    if (asset != null && !found.Contains(asset)) found.Add(asset);
                }
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { asset = Load(path, type) };
            // The request is already complete, with its asset loaded, when it is returned. In
            // Unity a LoadAsync request usually finishes in a later frame, so isDone can start
            // false.
            request.Complete();
            return request;
        }

        internal static void Reset()
        {
            s_Cache.Clear();
            s_Holder = null;
        }

        internal static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".meta") return null;
            if (typeof(TextAsset).IsAssignableFrom(type) && (ext == ".txt" || ext == ".bytes" || ext == ".json" || ext == ".csv" || ext == ".xml"))
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (ext == ".png" || ext == ".jpg")
            {
                Texture2D texture = Texture2D.FromFile(file);
                texture.name = name;
                if (type.IsAssignableFrom(typeof(Texture2D))) return texture;
                // The sprite always covers the whole texture and has a centred pivot. In Unity the
                // texture's import settings decide a sprite's rectangle and pivot.
                if (type == typeof(Sprite)) return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                return null;
            }
            if ((ext == ".wav" || ext == ".ogg" || ext == ".mp3") && type.IsAssignableFrom(typeof(AudioClip)))
                return AudioClip.Create(name, 0, 1, 44100, false);
            if (ext != ".json") return null;
            string json = File.ReadAllText(file);
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                JsonElement root = doc.RootElement;
                bool isView = root.TryGetProperty("components", out _) || root.TryGetProperty("children", out _);
                if (isView)
                    return type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type) ? LoadView(root, name, type) : null;
                Type assetType = root.TryGetProperty("$type", out JsonElement typeName) ? FindType(typeName.GetString()) : type;
                if (assetType == typeof(Material) && type.IsAssignableFrom(assetType)) return LoadMaterial(root, name);
                if (assetType == null || !typeof(ScriptableObject).IsAssignableFrom(assetType) || !type.IsAssignableFrom(assetType)) return null;
                var asset = (ScriptableObject)Activator.CreateInstance(assetType, true);
                asset.name = name;
                SerializedData.FillDefaults(asset);
                SerializedData.ReadFields(root, asset, ResolveAsset, 0);
                asset.InitAsset();
                return asset;
            }
        }

        // A material: {"$type": "UnityEngine.Material", "shader": name, "floats": {property: value}}.
        private static Material LoadMaterial(JsonElement root, string name)
        {
            var material = new Material(root.TryGetProperty("shader", out JsonElement shader) ? Shader.Find(shader.GetString()) : null) { name = name };
            if (root.TryGetProperty("floats", out JsonElement floats))
                foreach (JsonProperty property in floats.EnumerateObject()) material.SetFloat(property.Name, property.Value.GetSingle());
            return material;
        }

        private static Object ResolveAsset(JsonElement value, Type type)
            => value.ValueKind == JsonValueKind.String ? Load(value.GetString(), type) : null;

        // ---- views ----

        private static Object LoadView(JsonElement root, string name, Type type)
        {
            if (Object.IsNull(s_Holder))
            {
                s_Holder = new GameObject("[Resources]");
                // A view is built as real objects under this inactive holder, which is kept across
                // scene loads. A Unity prefab asset belongs to no scene.
                s_Holder.SetActive(false);
                Object.DontDestroyOnLoad(s_Holder);
            }
            var pending = new List<(Object, JsonElement)>();
            GameObject view = BuildObject(root, s_Holder.transform, pending);
            if (!root.TryGetProperty("name", out _)) view.name = name;
            foreach (var (target, fields) in pending)
                SerializedData.ReadFields(fields, target, (v, t) => ResolveInView(view, v, t), 0);
            return type.IsAssignableFrom(typeof(GameObject)) ? (Object)view : view.GetComponent(type);
        }

        private static GameObject BuildObject(JsonElement element, Transform parent, List<(Object, JsonElement)> pending)
        {
            var go = new GameObject(element.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject");
            go.transform.SetParent(parent, false);
            if (element.TryGetProperty("active", out JsonElement active)) go.SetActive(active.GetBoolean());
            if (element.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (element.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (element.TryGetProperty("components", out JsonElement components))
                foreach (JsonElement c in components.EnumerateArray())
                {
                    Type componentType = FindType(c.GetProperty("$type").GetString());
                    if (componentType == null) throw new InvalidOperationException("Unknown component type in view: " + c.GetProperty("$type").GetString());
                    Component component = go.GetComponent(componentType) is Component existing && componentType == existing.GetType() ? existing : go.AddComponent(componentType);
                    pending.Add((component, c));
                }
            if (element.TryGetProperty("position", out JsonElement p)) go.transform.localPosition = ReadVector(p);
            if (element.TryGetProperty("rotation", out JsonElement r)) go.transform.localEulerAngles = ReadVector(r);
            if (element.TryGetProperty("scale", out JsonElement s)) go.transform.localScale = ReadVector(s);
            if (element.TryGetProperty("size", out JsonElement size) && go.transform is RectTransform rect)
                rect.sizeDelta = ReadVector(size);
            if (element.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray()) BuildObject(child, go.transform, pending);
            return go;
        }

        private static Vector3 ReadVector(JsonElement e)
        {
            float[] v = e.EnumerateArray().Select(x => x.GetSingle()).ToArray();
            return new Vector3(v[0], v.Length > 1 ? v[1] : 0f, v.Length > 2 ? v[2] : 0f);
        }

        private static Object ResolveInView(GameObject view, JsonElement value, Type type)
        {
            if (value.ValueKind != JsonValueKind.String) return null;
            string text = value.GetString();
            if (!text.StartsWith("@")) return Load(text, type);
            Transform target = text.Length == 1 ? view.transform : view.transform.Find(text.Substring(1));
            if (target == null) return null;
            if (type.IsAssignableFrom(typeof(GameObject))) return target.gameObject;
            return target.GetComponent(type);
        }

        /// <summary>A class by full or short name, among the engine and the scripts.</summary>
        public static Type FindType(string name)
        {
            if (name == null) return null;
            if (s_Types.TryGetValue(name, out Type found)) return found;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types = PlayerLoopStandIn.TypesOf(assembly);
                found = types.FirstOrDefault(t => t.FullName == name) ?? types.FirstOrDefault(t => t.Name == name && typeof(Object).IsAssignableFrom(t));
                if (found != null) break;
            }
            return s_Types[name] = found;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text); }

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text => System.Text.Encoding.UTF8.GetString(m_Bytes);

        public byte[] bytes => m_Bytes;

        public override string ToString() => text;
    }
}
