using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace NorviMex.Tools.DeviceSwitcher
{
	/// <summary>
	/// Used to set vSyncCount external variable on <see cref="QualityData"/>.
	/// </summary>
	public enum VSyncCount
	{
		DontSync = 0, // not syncing is default

		EveryVBlank = 1,

		EverySecondVBlank = 2,
	}
}
