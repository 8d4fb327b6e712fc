/*
 * Two write locations. Internal is value 0 and the default, and External carries a Description
 * label for display.
 */
using UnityEngine;
using System;
using System.ComponentModel;
using Object = UnityEngine.Object;

namespace NorviMex.Tools.DeviceSwitcher
{

	public enum WritePermissionEnum
	{
		Internal,

		[Description("External (SDCard)")]
		External
	}
}
