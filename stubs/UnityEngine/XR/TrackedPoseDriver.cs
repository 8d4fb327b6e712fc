// Stand-in for Unity's TrackedPoseDriver (XR Legacy Input Helpers): sets its transform's local pose from the XR
// device it follows, once a frame before the scripts' Update.
using UnityEngine.XR;

namespace UnityEngine.SpatialTracking
{
    public class TrackedPoseDriver : MonoBehaviour
    {
        public enum TrackedPose { Head = 3, LeftPose = 4, RightPose = 5 }

        public TrackedPose poseSource { get; set; } = TrackedPose.Head;

        protected virtual void OnEnable()
        {
            PlayerLoopStandIn.EarlyUpdate += PerformUpdate;
            PerformUpdate();
        }

        protected virtual void OnDisable() => PlayerLoopStandIn.EarlyUpdate -= PerformUpdate;

        protected virtual void PerformUpdate()
        {
            InputDevice device = InputDevices.GetDeviceAtXRNode(poseSource == TrackedPose.Head ? XRNode.Head
                : poseSource == TrackedPose.LeftPose ? XRNode.LeftHand : XRNode.RightHand);
            if (device.TryGetFeatureValue(CommonUsages.devicePosition, out Vector3 position)) transform.localPosition = position;
            if (device.TryGetFeatureValue(CommonUsages.deviceRotation, out Quaternion rotation)) transform.localRotation = rotation;
        }
    }
}
