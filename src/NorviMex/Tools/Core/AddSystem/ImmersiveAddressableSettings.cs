using UnityEngine;

namespace NorviMex.Tools.Core.AddSystem
{
    /// <summary>Where ImmersiveAddressable finds the catalogs (Resources/Addressables/ImmersiveAddressableSettings); the URLs may hold switcher tokens.</summary>
    public class ImmersiveAddressableSettings : ScriptableObject
    {
        [Tooltip("Catalog of the assets shared by every product")]
        public string sharedCatalogURL;
        [Tooltip("Catalog of the product's own assets")]
        public string productCatalogURL;
    }
}
