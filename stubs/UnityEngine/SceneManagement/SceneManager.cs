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
        /// <summary>
        /// Always built from the name under Assets/Scenes, whereas Unity gives the scene's real
        /// asset path, which can lie in any folder.
        /// </summary>
        public string path => "Assets/Scenes/" + name + ".unity";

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
        }

        private static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        private static int s_NextHandle = 1;
        internal static Scene s_ActiveScene;
        internal static readonly Scene s_DontDestroyScene = new Scene(-1);

        static SceneManager() { Reset(); }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => PlayerLoopStandIn.RequestSceneLoad(sceneName, mode, null);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            return PlayerLoopStandIn.RequestSceneLoad(sceneName, mode, op) ? op : null;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid()) return null;
            foreach (GameObject root in scene.GetRootGameObjects()) Object.DestroyImmediate(root);
            s_Scenes.Remove(scene.handle);
            var op = new AsyncOperation();
            // The roots are destroyed at once and the operation is handed back already complete,
            // where Unity unloads the scene over later frames.
            op.Complete();
            return op;
        }

        internal static SceneData Data(int handle)
        {
            if (handle == -1) return new SceneData { name = "DontDestroyOnLoad" };
            return s_Scenes.TryGetValue(handle, out SceneData data) ? data : null;
        }

        internal static Scene GetSceneByHandle(int handle) => new Scene(handle);

        internal static Scene AddScene(string name, bool makeActive)
        {
            int handle = s_NextHandle++;
            s_Scenes[handle] = new SceneData { name = name };
            var scene = new Scene(handle);
            if (makeActive) s_ActiveScene = scene;
            return scene;
        }

        internal static void UnloadAll()
        {
            s_Scenes.Clear();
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
            s_Scenes.Clear();
            s_ActiveScene = AddScene("Untitled", true);
        }
    }
}
