// Stand-in for Unity's ScriptableObject: a data asset with Awake/OnEnable/OnDisable/OnDestroy.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            // An abstract type throws here, while Unity logs an error and returns null.
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedData.FillDefaults(asset);
            asset.InitAsset();
            return asset;
        }

        internal void InitAsset()
        {
            PlayerLoopStandIn.Call(this, "Awake");
            PlayerLoopStandIn.Call(this, "OnEnable");
        }

        internal ScriptableObject CloneAsset()
        {
            var copy = (ScriptableObject)Activator.CreateInstance(GetType(), true);
            SerializedData.CopyFields(this, copy, null);
            copy.name = name + "(Clone)";
            copy.InitAsset();
            return copy;
        }

        internal override void DestroyNow()
        {
            PlayerLoopStandIn.Call(this, "OnDisable");
            PlayerLoopStandIn.Call(this, "OnDestroy");
            MarkDestroyed();
        }
    }
}
