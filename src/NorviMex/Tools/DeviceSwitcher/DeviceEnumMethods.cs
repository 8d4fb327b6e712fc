/*
 * Maps each device to scripting define symbols: one device-specific symbol plus one group symbol
 * for desktop VR, standalone VR or non-VR. GetAllDeviceScriptingSymbols joins the two, and
 * GetAllScriptingSymbols returns every symbol defined here. The three Is... checks sort devices
 * into exactly the same groups that receive each group symbol.
 */
using System.Linq;

namespace NorviMex.Tools.DeviceSwitcher
{
	public static class DeviceEnumMethods
	{
		public const string DesktopScriptingSymbol = "VALSARIO_DESKTOP";
		public const string FocusPlusScriptingSymbol = "VALSARIO_FOCUS_PLUS";
		public const string PicoNeoScriptingSymbol = "VALSARIO_PICO_NEO";
		public const string OculusQuestScriptingSymbol = "VALSARIO_OCULUS_QUEST";
		public const string WindowsScriptingSymbol = "VALSARIO_WINDOWS";
		public const string MacOSScriptingSymbol = "VALSARIO_MACOS";
		public const string WebXRScriptingSymbol = "VALSARIO_WEBXR";
		public const string WebGLNotVRScriptingSymbol = "VALSARIO_WEBGL_NOTVR";

		public const string DesktopVRScriptingSymbol = "VALSARIO_DESKTOP_VR";
		public const string StandaloneVRScriptingSymbol = "VALSARIO_STANDALONE_VR";
		public const string NotVRScriptingSymbol = "VALSARIO_NOTVR";

		/// <summary>
		/// Returns an empty string for a value outside the enum, such as an unlisted integer cast
		/// to DeviceEnum.
		/// </summary>
		public static string GetScriptingSymbol(this DeviceEnum device)
		{
			switch (device)
			{
				case DeviceEnum.Desktop:
					return DesktopScriptingSymbol;
				case DeviceEnum.FocusPlus:
					return FocusPlusScriptingSymbol;
				case DeviceEnum.OculusQuest:
					return OculusQuestScriptingSymbol;
				case DeviceEnum.PicoNeo:
					return PicoNeoScriptingSymbol;
				case DeviceEnum.WebGL_NOTVR:
					return WebGLNotVRScriptingSymbol;
				case DeviceEnum.WebXR:
					return WebXRScriptingSymbol;
				case DeviceEnum.Windows:
					return WindowsScriptingSymbol;
				case DeviceEnum.MacOS:
					return MacOSScriptingSymbol;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Each listed device gets exactly one group symbol. An unlisted value gets an empty array,
		/// never null.
		/// </summary>
		public static string[] GetOptionnalScriptingSymbols(this DeviceEnum device)
		{
			switch (device)
			{
				case DeviceEnum.Desktop:
					return new[] { DesktopVRScriptingSymbol };
				case DeviceEnum.FocusPlus:
				case DeviceEnum.OculusQuest:
				case DeviceEnum.WebXR:
				case DeviceEnum.PicoNeo:
					return new[] { StandaloneVRScriptingSymbol };
				case DeviceEnum.Windows:
				case DeviceEnum.MacOS:
				case DeviceEnum.WebGL_NOTVR:
					return new[] { NotVRScriptingSymbol };
				default:
					return new string[0];
			}
		}

		/// <summary>
		/// The device symbol comes first, then the group symbol, so OculusQuest yields
		/// VALSARIO_OCULUS_QUEST then VALSARIO_STANDALONE_VR. For an unlisted value the result
		/// holds one empty string, since GetScriptingSymbol contributes string.Empty and the group
		/// part is empty.
		/// </summary>
		public static string[] GetAllDeviceScriptingSymbols(this DeviceEnum device)
		{
			return new[] { device.GetScriptingSymbol() }.Concat(device.GetOptionnalScriptingSymbols()).ToArray();
		}

		/// <summary>
		/// True only for Desktop, the one device given the desktop VR group symbol.
		/// </summary>
		public static bool IsDesktopVRDevice(this DeviceEnum device)
		{
			switch (device)
			{
				case DeviceEnum.Desktop: 
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Matches the same four devices that receive the standalone VR group symbol.
		/// </summary>
		public static bool IsStandaloneVRDevice(this DeviceEnum device)
		{
			switch (device)
			{
				case DeviceEnum.FocusPlus:
				case DeviceEnum.OculusQuest:
				case DeviceEnum.WebXR:
				case DeviceEnum.PicoNeo:
					return true;
				default:
					return false;
			}
		}

        /// <summary>
        /// Matches the same three devices that receive the non-VR group symbol.
        /// </summary>
        public static bool IsDeviceCompatibleWithFPS(this DeviceEnum device)
        {
            switch (device)
            {
				case DeviceEnum.Windows:
				case DeviceEnum.MacOS:
				case DeviceEnum.WebGL_NOTVR:
					return true;
                default:
                    return false;
            }
        }

		/// <summary>
		/// Returns a new array each call: the eight device symbols, then the three group symbols. A
		/// new symbol constant has to be added here to be listed.
		/// </summary>
		public static string[] GetAllScriptingSymbols()
		{
			return new[]
			{
				DesktopScriptingSymbol,
				FocusPlusScriptingSymbol,
				OculusQuestScriptingSymbol,
				PicoNeoScriptingSymbol,
				WebXRScriptingSymbol,
				WebGLNotVRScriptingSymbol,
				WindowsScriptingSymbol,
				MacOSScriptingSymbol,
				DesktopVRScriptingSymbol,
				StandaloneVRScriptingSymbol,
				NotVRScriptingSymbol
			};
		}
	}
}
