using UnityEngine;

namespace NorviMex.Tools.DeviceSwitcher
{
	/// <summary>
	/// Used to set masterTextureLimit external variable on <see cref="QualityData"/>.
	/// </summary>
	public enum TextureQuality
	{
		FullRes = 0,

		HalfRes = 1,

		QuarterRes = 2,

		EighthRes = 3
	}
}
