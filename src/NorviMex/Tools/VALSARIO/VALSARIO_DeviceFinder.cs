/*
 * Static shortcuts to the loaded rig's left-hand controller object and headset transform, each
 * fetched from VALSARIO_SDK_Bridge on every call with nothing cached.
 */
using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Shortcuts to the loaded setup's devices.
    /// </summary>
    public static class VALSARIO_DeviceFinder
    {
        public static GameObject GetControllerLeftHand()
        {
            return VALSARIO_SDK_Bridge.GetControllerByHand(SDK_BaseController.ControllerHand.Left, true);
        }

        public static Transform HeadsetTransform()
        {
            return VALSARIO_SDK_Bridge.GetHeadset();
        }
    }
}
