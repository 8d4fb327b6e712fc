/*
 * Holds a snapshot of Unity quality settings as an asset and writes it into QualitySettings when
 * ApplyQuality runs, from code or from the inspector context menu. ApplyQuality first switches to
 * quality level 0, so every later assignment edits that level. It then sets the render pipeline,
 * texture, streaming, shadow, LOD and upload values, and finally sets one global shader float per
 * listed keyword. TextureQuality and VSyncCount values are cast to int, so their numbers must stay
 * equal to what QualitySettings expects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace NorviMex.Tools.DeviceSwitcher
{
    [CreateAssetMenu(menuName = "Tools/DeviceSwitcher/QualityData")]
    public class QualityData : ScriptableObject
    {
		/// <summary>
		/// A static set of names, separate from the per-asset ShaderGlobalKeywords list.
		/// </summary>
		public static readonly string[] AllShaderGlobalKeywordsNames = { "_URPDesktop", "_HDRP", "_Android" };

		/// <summary>
		/// A name and on/off pair. ApplyQuality turns it into a global shader float of 1 or 0 under
		/// that name, not a keyword toggle.
		/// </summary>
		[Serializable]
        public class Keyword
        {
            public string name;
            public bool activated;

            public Keyword(string name, bool activated)
            {
                this.name = name;
                this.activated = activated;
            }
        }

        #region Rendering

        /// <summary>
        /// A null asset is assigned as is, leaving quality level 0 without its own pipeline asset.
        /// </summary>
        [Header("Rendering")]
        [SerializeField]
        protected RenderPipelineAsset _renderPipelineAsset = null;

        /// <summary>
        /// Cast to int for masterTextureLimit, which drops that many mip levels. HalfRes is 1, so a
        /// 2048 texture is used at 1024.
        /// </summary>
        [SerializeField]
        protected TextureQuality _textureQuality = TextureQuality.FullRes;
        [SerializeField]
        protected AnisotropicFiltering _anisotropicFiltering;
        [SerializeField]
        protected float _resolutionScalingFixedDPIFactor = 1f;
        [SerializeField]
        protected bool _realtimeReflectionProbes = false;
        [SerializeField]
        protected bool _billboardsFaceCameraPosition;
        /// <summary>
        /// Streaming is off by default, and the budget, renderer, reduction and IO values below
        /// apply to streaming.
        /// </summary>
        [SerializeField]
        protected bool _textureStreaming;
        [SerializeField]
        protected bool _addAllCameras = true;
        /// <summary>
        /// Memory budget in megabytes, the unit streamingMipmapsMemoryBudget takes.
        /// </summary>
        [SerializeField]
        protected float _memoryBudget = 512f;
        [SerializeField]
        protected int _renderersPerFrame = 512;
        /// <summary>
        /// The most mip levels streaming may drop. The default of 2 lets a 2048 texture fall to
        /// 512.
        /// </summary>
        [SerializeField]
        protected int _maxLevelReduction = 2;
        [SerializeField]
        protected int _maxIORequests = 1024;

        #endregion Rendering

        #region Shadows

        [Header("Shadows")]
        [SerializeField]
        protected ShadowmaskMode _shadowmaskMode;
        [SerializeField]
        protected ShadowQuality _shadows = ShadowQuality.HardOnly;
        [SerializeField]
        protected ShadowResolution _shadowResolution;
        [SerializeField]
        protected ShadowProjection _shadowProjection = ShadowProjection.StableFit;
        /// <summary>
        /// Distance from the camera, in world units, up to which shadows are drawn.
        /// </summary>
        [SerializeField]
        protected float _shadowDistance = 20f;
        [SerializeField]
        protected float _shadowNearPlaneOffset = 3f;
        [SerializeField]
        protected ShadowCascades _shadowCascades = ShadowCascades.TwoCascades;
        /// <summary>
        /// Fraction of shadow distance where the first cascade ends. With 0.33 and the default
        /// distance of 20, the split falls near 6.6 units.
        /// </summary>
        [SerializeField]
        protected float _shadowCascade2Split = 0.33f;
        /// <summary>
        /// Three rising fractions of shadow distance. With the default distance of 20, the splits
        /// fall near 1.34, 4 and 9.34 units.
        /// </summary>
        [SerializeField]
        protected Vector3 _shadowCascade4Split = new Vector3(0.067f, 0.2f, 0.467f);

        #endregion Shadows

        #region Other

        [Header("Other")]
        [SerializeField]
        protected SkinWeights _skinWeights = SkinWeights.TwoBones;
        /// <summary>
        /// Cast to int, so the enum's numbers 0, 1 and 2 reach vSyncCount directly.
        /// </summary>
        [SerializeField]
        protected VSyncCount _vSyncCount = VSyncCount.DontSync; // no syncing is default
        /// <summary>
        /// A bias below 1, such as 0.7, switches to lower-detail LODs sooner than the neutral value
        /// of 1.
        /// </summary>
        [SerializeField]
        protected float _lodBias = 0.7f;
        /// <summary>
        /// 0 allows the highest-detail LOD. A value of n excludes the n most detailed levels.
        /// </summary>
        [SerializeField]
        protected int _maximumLODLevel = 0;
        [SerializeField]
        protected int _particleRaycastBudget = 64;
        /// <summary>
        /// Upload time slice is in milliseconds per frame, and the buffer size below is in
        /// megabytes.
        /// </summary>
        [SerializeField]
        protected int _asyncUploadTimeSlice = 2;
        [SerializeField]
        protected int _asyncUploadBufferSize = 16;
        [SerializeField]
        protected bool _asyncUploadPersistentBuffer = true;

		#endregion

		/// <summary>
		/// Edited in the inspector. If a name appears twice, ApplyQuality sets it twice and the
		/// later entry wins.
		/// </summary>
		public List<Keyword> ShaderGlobalKeywords = new List<Keyword>();

        public RenderPipelineAsset RenderPipelineAsset => _renderPipelineAsset;

        public TextureQuality TextureQuality => _textureQuality;
        public AnisotropicFiltering AnisotropicFiltering => _anisotropicFiltering;
        public bool RealtimeReflectionProbes => _realtimeReflectionProbes;
        public bool BillboardsFaceCameraPosition => _billboardsFaceCameraPosition;
        public float ResolutionScalingFixedDPIFactor => _resolutionScalingFixedDPIFactor;
        public bool TextureStreaming => _textureStreaming;
        public bool AddAllCameras => _addAllCameras;
        public float MemoryBudget => _memoryBudget;
        public int RenderersPerFrame => _renderersPerFrame;
        public int MaxLevelReduction => _maxLevelReduction;
        public int MaxIORequests => _maxIORequests;

        public ShadowmaskMode ShadowmaskMode => _shadowmaskMode;
        public ShadowQuality Shadows => _shadows;
        public ShadowResolution ShadowResolution => _shadowResolution;
        public ShadowProjection ShadowProjection => _shadowProjection;
        public float ShadowDistance => _shadowDistance;
        public float ShadowNearPlaneOffset => _shadowNearPlaneOffset;
        public ShadowCascades ShadowCascades => _shadowCascades;
        public float ShadowCascade2Split => _shadowCascade2Split;
        public Vector3 ShadowCascade4Split => _shadowCascade4Split;

        public SkinWeights SkinWeights => _skinWeights;
        public VSyncCount VSyncCount => _vSyncCount;
        public float LodBias => _lodBias;
        public int MaximumLODLevel => _maximumLODLevel;
        public int ParticleRaycastBudget => _particleRaycastBudget;
        public int AsyncUploadTimeSlice => _asyncUploadTimeSlice;
        public int AsyncUploadBufferSize => _asyncUploadBufferSize;
        public bool AsyncUploadPersistentBuffer => _asyncUploadPersistentBuffer;

        /// <summary>
        /// Also runs from the inspector context menu, which lets an asset be tried on the open
        /// project without a switch.
        /// </summary>
        [ContextMenu("Apply Quality")]
        public void ApplyQuality()
        {
            // Selects level 0 with expensive changes applied. This must come first, because each
            // assignment below edits whichever level is active.
            QualitySettings.SetQualityLevel(0, true);

            QualitySettings.renderPipeline = RenderPipelineAsset;

            // The enum's number is the texture limit itself, with FullRes 0 meaning no reduction.
            QualitySettings.masterTextureLimit = (int)TextureQuality;
            QualitySettings.anisotropicFiltering = AnisotropicFiltering;
            QualitySettings.realtimeReflectionProbes = RealtimeReflectionProbes;
            QualitySettings.billboardsFaceCameraPosition = BillboardsFaceCameraPosition;
            QualitySettings.resolutionScalingFixedDPIFactor = ResolutionScalingFixedDPIFactor;
            QualitySettings.streamingMipmapsActive = TextureStreaming;
            QualitySettings.streamingMipmapsAddAllCameras = AddAllCameras;
            QualitySettings.streamingMipmapsMemoryBudget = MemoryBudget;
            QualitySettings.streamingMipmapsRenderersPerFrame = RenderersPerFrame;
            QualitySettings.streamingMipmapsMaxLevelReduction = MaxLevelReduction;
            QualitySettings.streamingMipmapsMaxFileIORequests = MaxIORequests;

            QualitySettings.shadowmaskMode = ShadowmaskMode;
            QualitySettings.shadows = Shadows;
            QualitySettings.shadowResolution = ShadowResolution;
            QualitySettings.shadowProjection = ShadowProjection;
            QualitySettings.shadowDistance = ShadowDistance;
            QualitySettings.shadowNearPlaneOffset = ShadowNearPlaneOffset;
            QualitySettings.shadowCascades = (int)ShadowCascades;
            QualitySettings.shadowCascade2Split = ShadowCascade2Split;
            QualitySettings.shadowCascade4Split = ShadowCascade4Split;

            QualitySettings.skinWeights = SkinWeights;
            QualitySettings.vSyncCount = (int)VSyncCount;
            QualitySettings.lodBias = LodBias;
            QualitySettings.maximumLODLevel = MaximumLODLevel;
            QualitySettings.particleRaycastBudget = ParticleRaycastBudget;
            QualitySettings.asyncUploadTimeSlice = AsyncUploadTimeSlice;
            QualitySettings.asyncUploadBufferSize = AsyncUploadBufferSize;
            QualitySettings.asyncUploadPersistentBuffer = AsyncUploadPersistentBuffer;

            // Only listed names are written. A global float not in the list keeps whatever value
            // it had before.
            foreach (QualityData.Keyword keyword in ShaderGlobalKeywords)
            {
                Shader.SetGlobalFloat(keyword.name, keyword.activated ? 1f : 0f);
            }
        }
    }
}
