/*
 * Stores, as an asset, the device and render pipeline the project is set up for now and the ones
 * the next switch targets. It also keeps boolean flags for the stages of a switch. Each value is a
 * serialized field behind a plain get/set property with no checks or coupling, so setting Device
 * leaves CurrentlyUsedDevice untouched. Settings matches both the current pair and the switch pair
 * against its DeviceData list to find the matching entries.
 */
using UnityEngine;

namespace NorviMex.Tools.DeviceSwitcher
{
    [CreateAssetMenu(menuName = "Tools/DeviceSwitcher/ConfigurationData")]
    public class ConfigurationData : ScriptableObject
    {
        public const string fileName = "ConfigurationData";

        /// <summary>
        /// These values describe the setup already applied, and
        /// Settings.CurrentlyUsedProjectSettingsData searches for the DeviceData entry with this
        /// device and pipeline.
        /// </summary>
        [Header("Current Values")]
        [Tooltip("Device the project is currently setup to work on.")]
        [SerializeField]
        protected DeviceEnum _currentlyUsedDevice;
        [Tooltip("Render pipeline the project is currently using.")]
        [SerializeField]
        protected RenderPipelineEnum _currentlyUsedRenderPipeline;

        /// <summary>
        /// Settings.DeviceData matches these two values to pick the DeviceData entry for the next
        /// switch.
        /// </summary>
        [Header("Switch Values")]
        [Tooltip("Device targeted by the next switch.")]
        [SerializeField]
        protected DeviceEnum _device;
        [Tooltip("Render pipeline targeted by the next switch.")]
        [SerializeField]
        protected RenderPipelineEnum _renderPipeline;

        /// <summary>
        /// All transitory flags start false, and nothing here sets or clears one when another
        /// changes, so each caller handles its own flag.
        /// </summary>
        [Header("Transitory Values")]
        [SerializeField]
        protected bool _switchSRP = false;
        [SerializeField]
        protected bool _manageSRPScritpingSymbols = false;
        [SerializeField]
        protected bool _afterSwitchProcess = false;
        [SerializeField]
        protected bool _afterSwitchProcessRecompilationInProgress = false;
        [SerializeField]
        protected bool _switchProcessDone = false;

        /// <summary>
        /// Starts at zero for a newly created asset.
        /// </summary>
        [Header("Other Values")]
		[SerializeField]
		protected int _assetsVersion;
		
		public DeviceEnum CurrentlyUsedDevice
		{
			get => _currentlyUsedDevice;
			set => _currentlyUsedDevice = value;
		}

		public RenderPipelineEnum CurrentlyUsedRenderPipeline
		{
			get => _currentlyUsedRenderPipeline;
			set => _currentlyUsedRenderPipeline = value;
		}

		public DeviceEnum Device
		{
			get => _device;
			set => _device = value;
		}

		public RenderPipelineEnum RenderPipeline
		{
			get => _renderPipeline;
			set => _renderPipeline = value;
		}

		public bool SwitchSRP
		{
			get => _switchSRP;
			set => _switchSRP = value;
		}

		public bool ManageSRPScritpingSymbols
		{
			get => _manageSRPScritpingSymbols;
			set => _manageSRPScritpingSymbols = value;
		}

		public bool AfterSwitchProcess
		{
			get => _afterSwitchProcess;
			set => _afterSwitchProcess = value;
		}
		
		public bool AfterSwitchProcessRecompilationInProgress
		{
			get => _afterSwitchProcessRecompilationInProgress;
			set => _afterSwitchProcessRecompilationInProgress = value;
		}
		
		public bool SwitchProcessDone
		{
			get => _switchProcessDone;
			set => _switchProcessDone = value;
		}

        public int AssetsVersion
        {
            get => _assetsVersion;
            set => _assetsVersion = value;
        }
    }
}
