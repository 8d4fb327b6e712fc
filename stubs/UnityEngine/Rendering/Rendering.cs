// Stand-in for Unity's rendering objects: they keep what is set on them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }
    public enum ShadowmaskMode { Shadowmask = 0, DistanceShadowmask = 1 }
    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }
    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
    public enum ShadowProjection { CloseFit = 0, StableFit = 1 }
    public enum SkinWeights { None = 0, OneBone = 1, TwoBones = 2, FourBones = 4, Unlimited = 255 }

    public static class QualitySettings
    {
        /// <summary>
        /// The body is empty in this stub, unlike Unity, which switches to the quality level and
        /// applies its settings, so every property below keeps whatever was last set on it.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }

        public static Rendering.RenderPipelineAsset renderPipeline { get; set; }
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static bool realtimeReflectionProbes { get; set; }
        public static bool billboardsFaceCameraPosition { get; set; }
        public static float resolutionScalingFixedDPIFactor { get; set; } = 1f;
        public static bool streamingMipmapsActive { get; set; }
        public static bool streamingMipmapsAddAllCameras { get; set; }
        public static float streamingMipmapsMemoryBudget { get; set; }
        public static int streamingMipmapsRenderersPerFrame { get; set; }
        public static int streamingMipmapsMaxLevelReduction { get; set; }
        public static int streamingMipmapsMaxFileIORequests { get; set; }
        public static ShadowmaskMode shadowmaskMode { get; set; }
        public static ShadowQuality shadows { get; set; }
        public static ShadowResolution shadowResolution { get; set; }
        public static ShadowProjection shadowProjection { get; set; }
        public static float shadowDistance { get; set; }
        public static float shadowNearPlaneOffset { get; set; }
        public static int shadowCascades { get; set; }
        public static float shadowCascade2Split { get; set; }
        public static Vector3 shadowCascade4Split { get; set; }
        public static SkinWeights skinWeights { get; set; }
        public static int vSyncCount { get; set; }
        public static float lodBias { get; set; } = 1f;
        public static int maximumLODLevel { get; set; }
        public static int particleRaycastBudget { get; set; }
        public static int asyncUploadTimeSlice { get; set; }
        public static int asyncUploadBufferSize { get; set; }
        public static bool asyncUploadPersistentBuffer { get; set; }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
        private static readonly HashSet<string> s_GlobalKeywords = new HashSet<string>();
        private static readonly Dictionary<int, float> s_GlobalFloats = new Dictionary<int, float>();

        public int maximumLOD { get; set; } = -1;

        // Every shader the project names exists here; each name gives one shared object.
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader shader) || IsNull(shader)) s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }

        /// <summary>
        /// IDs count up from 1 in the order names are first asked for (the first name gives 1, the
        /// next new one 2), unlike Unity, whose IDs follow no such order, so code must not rely on
        /// these numbers.
        /// </summary>
        public static int PropertyToID(string name)
        {
            if (!s_PropertyIds.TryGetValue(name, out int id)) s_PropertyIds[name] = id = s_PropertyIds.Count + 1;
            return id;
        }

        public static void EnableKeyword(string keyword) => s_GlobalKeywords.Add(keyword);
        public static void DisableKeyword(string keyword) => s_GlobalKeywords.Remove(keyword);
        public static bool IsKeywordEnabled(string keyword) => s_GlobalKeywords.Contains(keyword);
        public static void SetGlobalFloat(string name, float value) => s_GlobalFloats[PropertyToID(name)] = value;
        public static float GetGlobalFloat(string name) => s_GlobalFloats.TryGetValue(PropertyToID(name), out float v) ? v : 0f;
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();
        private readonly Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in source.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (var p in source.m_Vectors) m_Vectors[p.Key] = p.Value;
            foreach (var p in source.m_Textures) m_Textures[p.Key] = p.Value;
            m_Keywords.UnionWith(source.m_Keywords);
        }

        public Shader shader { get; set; }
        public string[] shaderKeywords { get => new List<string>(m_Keywords).ToArray(); set { m_Keywords.Clear(); m_Keywords.UnionWith(value); } }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => m_Floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_Floats.TryGetValue(nameID, out float v) ? v : 0f;
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => m_Colors[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_Colors.TryGetValue(nameID, out Color v) ? v : Color.white;
        public void SetVector(string name, Vector4 value) => m_Vectors[Shader.PropertyToID(name)] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => m_Textures[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => m_Textures.TryGetValue(nameID, out Texture v) ? v : null;
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
    }
}

namespace UnityEngine.Rendering
{
    public abstract class RenderPipelineAsset : ScriptableObject
    {
    }
}
