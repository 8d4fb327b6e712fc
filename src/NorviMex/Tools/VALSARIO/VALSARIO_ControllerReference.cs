/*
 * Wraps a GameObject together with the hand of the loaded setup's controller that it sits under.
 * GetControllerReference tests the object against the left controller first, then the right one.
 * The hand stays None when no setup is loaded or the object is under neither controller. IsValid
 * rejects such a reference, a null one, or one whose object has since been destroyed.
 */
using UnityEngine;
using UnityEngine.XR;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Which controller of the loaded setup an object belongs to: the controller itself or anything under it.
    /// </summary>
    public class VALSARIO_ControllerReference
    {
        private readonly GameObject _controller;

        private VALSARIO_ControllerReference(GameObject controller, SDK_BaseController.ControllerHand hand)
        {
            _controller = controller;
            this.hand = hand;
        }

        /// <summary>The hand of the controller; None while no setup holds the object.</summary>
        public SDK_BaseController.ControllerHand hand { get; }

        /// <summary>The XR device of the controller.</summary>
        internal InputDeviceWrapper device => new InputDeviceWrapper(hand == SDK_BaseController.ControllerHand.Left ? XRNode.LeftHand : XRNode.RightHand);

        public static VALSARIO_ControllerReference GetControllerReference(GameObject controller)
        {
            if (controller == null)
            {
                return null;
            }
            // Stays None unless a branch below finds the object under a controller; IsChildOf is
            // also true for the controller transform itself, so passing the controller itself
            // matches.
            SDK_BaseController.ControllerHand hand = SDK_BaseController.ControllerHand.None;
            VALSARIO_SDKSetup setup = VALSARIO_SDKManager.GetLoadedSDKSetup();
            // Left is tested first, so an object under both controllers counts as left.
            if (setup != null && setup.actualLeftController != null && controller.transform.IsChildOf(setup.actualLeftController.transform))
            {
                hand = SDK_BaseController.ControllerHand.Left;
            }
            else if (setup != null && setup.actualRightController != null && controller.transform.IsChildOf(setup.actualRightController.transform))
            {
                hand = SDK_BaseController.ControllerHand.Right;
            }
            // A reference is returned even when the hand is None, so a non-null result does not
            // mean a controller was found; IsValid tells.
            return new VALSARIO_ControllerReference(controller, hand);
        }

        public static bool IsValid(VALSARIO_ControllerReference controllerReference)
        {
            return controllerReference != null && controllerReference.hand != SDK_BaseController.ControllerHand.None
                && controllerReference._controller != null;
        }
    }
}
