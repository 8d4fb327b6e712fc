using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Finds the loaded setup's tracked objects. Each is null while no setup is loaded.
    /// </summary>
    public static class VALSARIO_SDK_Bridge
    {
        /// <summary>
        /// The controller of a hand. The controller's toolkit components sit on the actual controller, so
        /// the actual one and the one holding the scripts are the same object.
        /// </summary>
        public static GameObject GetControllerByHand(SDK_BaseController.ControllerHand hand, bool actual = false)
        {
            VALSARIO_SDKSetup setup = VALSARIO_SDKManager.GetLoadedSDKSetup();
            if (setup == null)
            {
                return null;
            }
            switch (hand)
            {
                case SDK_BaseController.ControllerHand.Left:
                    return setup.actualLeftController;
                case SDK_BaseController.ControllerHand.Right:
                    return setup.actualRightController;
                default:
                    return null;
            }
        }

        public static Transform GetHeadset()
        {
            VALSARIO_SDKSetup setup = VALSARIO_SDKManager.GetLoadedSDKSetup();
            return setup == null || setup.actualHeadset == null ? null : setup.actualHeadset.transform;
        }

        /// <summary>The headset's camera; the camera sits on the tracked head.</summary>
        public static Transform GetHeadsetCamera()
        {
            return GetHeadset();
        }
    }
}
