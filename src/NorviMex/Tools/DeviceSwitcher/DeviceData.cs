/*
 * Asset that labels one device and render pipeline pair. Settings finds an entry by matching both
 * values against a ConfigurationData.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace NorviMex.Tools.DeviceSwitcher
{
	[CreateAssetMenu(menuName = "Tools/DeviceSwitcher/DeviceData")]
	public class DeviceData : ScriptableObject
	{
		[Header("Identification settings")]
		[Tooltip("Device these settings are working with.")]
		[SerializeField]
		protected DeviceEnum _device;

		[Tooltip("Render pipeline these settings are working with.")]
		[SerializeField]
		protected RenderPipelineEnum _SRP;

		public DeviceEnum Device => _device;

		public RenderPipelineEnum SRP => _SRP;
	}
}
