using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace NorviMex.Example
{
    /// <summary>The scenes the host can start; each builds the objects its scene would hold.</summary>
    public static partial class Scenes
    {
        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>
        {
            { "events", BuildEvents },
            { "localisation", BuildLocalisation },
            { "errors", BuildErrors },
            { "addressables", BuildAddressables },
            { "launcher", BuildLauncher },
            { "interactions", BuildInteractions },
            { "hands", BuildHands },
            { "licence", BuildLicence },
        };

        public static ICollection<string> Names => s_Builders.Keys;

        public static void RegisterAll()
        {
            foreach (KeyValuePair<string, Action> scene in s_Builders) PlayerLoopStandIn.RegisterScene(scene.Key, scene.Value);
        }

        /// <summary>A GameObject named so, under parent when given, with these components.</summary>
        public static GameObject Create(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A prefab: an active object kept under an inactive holder, cloned with Instantiate.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject holder = FindInactive("[Prefabs]");
            if (holder == null)
            {
                holder = new GameObject("[Prefabs]");
                holder.SetActive(false);
            }
            return Create(name, holder.transform);
        }

        private static GameObject FindInactive(string name)
        {
            foreach (Transform t in Object.FindObjectsOfType<Transform>(true))
                if (t.parent == null && t.name == name) return t.gameObject;
            return null;
        }
    }
}
