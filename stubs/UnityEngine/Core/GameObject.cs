// Stand-in for Unity's GameObject: components, activation, tag, layer, the finders and the deep clone
// behind Instantiate (serialized fields copied, references inside the clone remapped).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal int m_SceneHandle;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components) AddComponent(type);
        }

        private GameObject(string name, bool register)
        {
            this.name = name;
            m_SceneHandle = SceneManager.s_ActiveScene.handle;
            m_Components.Add(new Transform { m_GameObject = this });
            s_All.Add(this);
        }

        public Transform transform => (Transform)m_Components[0];

        public GameObject gameObject => this;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy => !m_Destroyed && m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy);

        public string tag
        {
            get => m_Tag;
            // Any string is accepted here, while Unity throws for a tag that is not defined in the
            // Tag Manager.
            set => m_Tag = value;
        }

        /// <summary>
        /// Any int is stored here, while Unity only accepts layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        public Scene scene
        {
            get
            {
                GameObject root = transform.root.gameObject;
                return root.m_DontDestroyOnLoad ? SceneManager.s_DontDestroyScene : SceneManager.GetSceneByHandle(root.m_SceneHandle);
            }
        }

        public bool CompareTag(string tag) => m_Tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool isActive = activeInHierarchy;
            if (!wasActive && isActive) PlayerLoopStandIn.ActivateHierarchy(this);
            else if (wasActive && !isActive) PlayerLoopStandIn.DeactivateHierarchy(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (needed != null && !needed.IsAbstract && GetComponent(needed) == null) AddComponent(needed);
            if (componentType == typeof(Transform)) return transform;
            if (componentType == typeof(RectTransform))
            {
                if (transform is RectTransform existing) return existing;
                return transform.ConvertToRectTransform();
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            SerializedData.FillDefaults(component);
            component.m_GameObject = this;
            m_Components.Add(component);
            if (activeInHierarchy) PlayerLoopStandIn.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c));

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray();

        public Component[] GetComponents(Type type) => m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var results = new List<T>();
            CollectInChildren(this, includeInactive, results);
            return results.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> results)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            results.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.m_Children.ToArray()) CollectInChildren(child.gameObject, includeInactive, results);
        }

        public T GetComponentInParent<T>() => GetComponentsInParent<T>(false).FirstOrDefault();

        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var results = new List<T>();
            for (Transform t = transform; t != null; t = t.m_Parent)
                if (includeInactive || t.gameObject.activeInHierarchy) results.AddRange(t.gameObject.GetComponents<T>());
            return results.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb) PlayerLoopStandIn.SendMessageTo(mb, methodName, value);
        }

        // Finds an active object by name, or by a path such as "Canvas/Panel/Title".
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in s_All.Where(g => g.transform.m_Parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform found = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return s_All.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal override void DestroyNow() => PlayerLoopStandIn.DestroyGameObject(this);

        internal static GameObject CloneHierarchy(GameObject source, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CreateShell(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                if (pair.Key is Component original && !(original is Transform))
                    SerializedData.CopyFields(original, pair.Value, map);
            Transform t = clone.transform;
            if (parent != null) t.SetParent(parent, worldPositionStays);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            if (clone.activeInHierarchy) PlayerLoopStandIn.ActivateHierarchy(clone);
            return clone;
        }

        private static GameObject CreateShell(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, true) { m_ActiveSelf = source.m_ActiveSelf, m_Tag = source.m_Tag, layer = source.layer };
            map[source] = go;
            if (source.transform is RectTransform) go.transform.ConvertToRectTransform();
            go.transform.CopyLocalFrom(source.transform);
            map[source.transform] = go.transform;
            foreach (Component c in source.m_Components.Skip(1))
            {
                if (c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CreateShell(child.gameObject, map);
                childCopy.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(childCopy.transform);
            }
            return go;
        }
    }
}
