using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace NorviMex.Tools.DeviceSwitcher
{
	/// <summary>
	/// Used to set shadowCascades external variable on <see cref="QualityData"/>.
	/// </summary>
	public enum ShadowCascades
	{
		NoCascades,

		TwoCascades,

		FourCascades,
	}
}
