// Stand-in for Unity's SceneManager: scenes are built by the host (PlayerLoopStandIn.RegisterScene);
// loading one destroys the objects not kept with DontDestroyOnLoad and raises sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public int handle => m_Handle;
        public string name => SceneManager.Data(m_Handle)?.name ?? "";
        public string path => "Assets/Scenes/" + name + ".unity";
        public int buildIndex => SceneManager.Data(m_Handle)?.buildIndex ?? -1;
        public bool isLoaded => SceneManager.Data(m_Handle)?.loaded ?? false;
        public int rootCount => GetRootGameObjects().Length;

        public bool IsValid() => SceneManager.Data(m_Handle) != null;

        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return GameObject.s_All.Where(g => g.transform.parent == null && g.scene.m_Handle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            public string name;
            public int buildIndex;
            public bool loaded;
        }

        private static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        private static readonly List<string> s_BuildOrder = new List<string>();
        private static int s_NextHandle = 1;
        internal static Scene s_ActiveScene;
        internal static readonly Scene s_DontDestroyScene = new Scene(-1);

        static SceneManager() { Reset(); }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount => s_Scenes.Count(p => p.Key > 0 && p.Value.loaded);

        public static Scene GetActiveScene() => s_ActiveScene;

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid()) return false;
            Scene previous = s_ActiveScene;
            s_ActiveScene = scene;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(s_Scenes.Where(p => p.Key > 0 && p.Value.loaded).ElementAt(index).Key);

        public static Scene GetSceneByName(string name) => new Scene(s_Scenes.FirstOrDefault(p => p.Key > 0 && p.Value.name == name).Key);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => PlayerLoopStandIn.RequestSceneLoad(sceneName, mode, null);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(s_BuildOrder.ElementAtOrDefault(sceneBuildIndex) ?? "#" + sceneBuildIndex);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!PlayerLoopStandIn.HasScene(sceneName))
            {
                PlayerLoopStandIn.RequestSceneLoad(sceneName, mode, null);
                return null;
            }
            var op = new AsyncOperation();
            PlayerLoopStandIn.RequestSceneLoad(sceneName, mode, op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid()) return null;
            foreach (GameObject root in scene.GetRootGameObjects()) Object.DestroyImmediate(root);
            s_Scenes[scene.handle].loaded = false;
            s_Scenes.Remove(scene.handle);
            sceneUnloaded?.Invoke(scene);
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static SceneData Data(int handle)
        {
            if (handle == -1) return new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
            return s_Scenes.TryGetValue(handle, out SceneData data) ? data : null;
        }

        internal static Scene GetSceneByHandle(int handle) => new Scene(handle);

        internal static void RegisterBuildScene(string name)
        {
            if (!s_BuildOrder.Contains(name)) s_BuildOrder.Add(name);
        }

        internal static Scene AddScene(string name, bool makeActive)
        {
            RegisterBuildScene(name);
            int handle = s_NextHandle++;
            s_Scenes[handle] = new SceneData { name = name, buildIndex = s_BuildOrder.IndexOf(name), loaded = true };
            var scene = new Scene(handle);
            if (makeActive) s_ActiveScene = scene;
            Time.LevelLoaded();
            return scene;
        }

        internal static void UnloadAll()
        {
            foreach (int handle in s_Scenes.Keys.ToArray())
            {
                s_Scenes.Remove(handle);
                sceneUnloaded?.Invoke(new Scene(handle));
            }
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try { handler(scene, mode); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            s_Scenes.Clear();
            s_ActiveScene = AddScene("Untitled", true);
        }
    }
}
