/*
 * Creatable asset holding feature toggles and a shader LOD cap. KeywordTester reads its
 * LitShaderLodMax and copies its tesselation and planar reflection values.
 */
using UnityEngine;

namespace NorviMex.Tools.DeviceSwitcher
{
    [CreateAssetMenu]
    public class AndroidQuality : ScriptableObject
    {
        [SerializeField]
        public Tesselation TesselationFeature;
        [SerializeField]
        public Translucency TranslucencyFeature;
        [SerializeField]
        public Transmission transmissionFeature;
        [SerializeField]
        public ClearCoat clearCoatFeature;
        [SerializeField]
        public PlanarReflection PlanarReflectionFeature;

        /// <summary>
        /// The default of 300 is lower than PCQuality's default of 600.
        /// </summary>
        [SerializeField]
        public int LitShaderLodMax = 300;
    }
}
