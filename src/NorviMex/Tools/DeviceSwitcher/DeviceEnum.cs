/*
 * Lists target devices. Values are explicit and not in declaration order, and Unity stores enum
 * fields as their integers, so renumbering a member changes what existing assets mean. Inspector
 * labels differ from member names.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace NorviMex.Tools.DeviceSwitcher
{
	/// <summary>
	/// Device on which the project is worked.
	/// </summary>
	public enum DeviceEnum
	{
		[InspectorName("Windows VR")]
		Desktop = 0,

		[InspectorName("Windows NoVR")]
		Windows = 3,

		[InspectorName("Focus")]
		FocusPlus = 1,

		[InspectorName("Oculus Quest")]
		OculusQuest = 2,

		[InspectorName("Pico Neo")]
		PicoNeo = 7,

		[InspectorName("WebGL VR")]
		WebXR = 5,

		[InspectorName("WebGL NoVR")]
		WebGL_NOTVR = 6,

		[InspectorName("Mac NoVR")]
		MacOS = 4,
	}
}
