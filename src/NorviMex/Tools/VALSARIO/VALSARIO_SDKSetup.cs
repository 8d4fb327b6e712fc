using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// One rig the SDK manager can load: the tracked objects of the VR device (Unity XR) as the scene holds them.
    /// </summary>
    public class VALSARIO_SDKSetup : MonoBehaviour
    {
        [Tooltip("The headset: the tracked head, which holds the camera.")]
        public GameObject actualHeadset;
        [Tooltip("The play area: the tracking space that holds the head and the controllers; a teleport moves it.")]
        public GameObject actualBoundaries;
        public GameObject actualLeftController;
        public GameObject actualRightController;

        private readonly SDK_BaseController _controllerSDK = new SDK_BaseController();

        /// <summary>What this setup knows of its controllers.</summary>
        public SDK_BaseController controllerSDK => _controllerSDK;
    }
}
