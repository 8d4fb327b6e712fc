/*
 * Asset pairing a device and render pipeline with the QualityData to use for them. It has the same
 * identification fields as DeviceData plus a quality reference, all read-only from code.
 */
using UnityEngine;

namespace NorviMex.Tools.DeviceSwitcher
{
    [CreateAssetMenu(menuName = "Tools/DeviceSwitcher/ProjectSettingsData")]
    public class ProjectSettingsData : ScriptableObject
    {
        [Header("Identification settings")]
        [Tooltip("Device these settings are working with.")]
        [SerializeField]
        protected DeviceEnum _device;

        [Tooltip("Render pipeline these settings are working with.")]
        [SerializeField]
        protected RenderPipelineEnum _SRP;

        /// <summary>
        /// Null until assigned in the inspector, so anything reading QualityData has to handle
        /// null.
        /// </summary>
        [Header("Quality Data")]
        [Tooltip("Quality data for the default quality level.")]
		[SerializeField]
		protected QualityData _qualityData = null;

        public DeviceEnum Device => _device;

        public RenderPipelineEnum SRP => _SRP;

        public QualityData QualityData => _qualityData;
    }
}
