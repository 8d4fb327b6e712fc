/*
 * Ties a grabbable VALSARIO object to the hand visuals. When the object is grabbed, the code works
 * out which controller grabbed it and sends an OnAnimationUpdate with the configured pose. It also
 * stores that hand's transform so that LateUpdate pins the hand to fixedHandTransform every frame.
 * When the object is released, it sends Idle, snaps the stored hand back to its parent's origin
 * and stops pinning it. The grab events are subscribed in OnEnable and unsubscribed in OnDisable.
 */
using NorviMex.Tools.VALSARIO;
using UnityEngine;

namespace NorviMex.Tools.BasicInteractions
{
    public class InteractableHandPose : MonoBehaviour
    {
        public VALSARIO_InteractableObject interactableObject;
        /// <summary>
        /// The pose sent when the object is grabbed; a release always sends Idle.
        /// </summary>
        public ControllerHand.AnimationPose pose;
        /// <summary>
        /// Optional; when null the hand is animated but never moved.
        /// </summary>
        public Transform fixedHandTransform;

        private ControllerHand controllerHandManager;
        /// <summary>
        /// The transform being pinned, or null while no hand is grabbing. Only one is held, so a
        /// second grab replaces the first.
        /// </summary>
        private Transform grabbingHand;

        private void OnEnable()
        {
            interactableObject.InteractableObjectGrabbed += GrabbedObject;
            interactableObject.InteractableObjectUngrabbed += UngrabbedObject;
            // Takes the first active ControllerHand in the scene; its hand objects are read on
            // every grab.
            controllerHandManager = FindObjectOfType<ControllerHand>();
        }

        private void OnDisable()
        {
            interactableObject.InteractableObjectGrabbed -= GrabbedObject;
            interactableObject.InteractableObjectUngrabbed -= UngrabbedObject;
        }

        /// <summary>
        /// LateUpdate runs after every Update of the frame, so this position overrides any movement
        /// applied to the hand in Update.
        /// </summary>
        private void LateUpdate()
        {
            if (grabbingHand != null && fixedHandTransform != null)
            {
                // Only the position is copied; the hand's rotation is left as it is.
                grabbingHand.position = fixedHandTransform.position;
            }
        }

        void GrabbedObject(object sender, InteractableObjectEventArgs e)
        {
            SelectHand(e.interactingObject, pose, true);
        }

        void UngrabbedObject(object sender, InteractableObjectEventArgs e)
        {
            SelectHand(e.interactingObject, ControllerHand.AnimationPose.Idle, false);
        }

        void SelectHand(GameObject interactingObject, ControllerHand.AnimationPose pose, bool grabing)
        {
            // Both hand objects are looked up on each call, and each is the object that carries
            // VALSARIO_InteractTouch under its controller; the grabber is matched against these.
            GameObject rightHand = VALSARIO_SDK_Bridge.GetControllerByHand(SDK_BaseController.ControllerHand.Right, true).GetComponentInChildren<VALSARIO_InteractTouch>().gameObject;
            GameObject leftHand = VALSARIO_SDK_Bridge.GetControllerByHand(SDK_BaseController.ControllerHand.Left, true).GetComponentInChildren<VALSARIO_InteractTouch>().gameObject;

            if (interactingObject == rightHand)
            {
                SendSignalToHand(pose, ControllerHand.Hand.RIGHT);

                if (grabing)
                {
                    grabbingHand = controllerHandManager.rightHand.transform;
                }
                else if (grabbingHand != null)
                {
                    // Whichever transform is stored gets reset here, even if it belongs to the
                    // other hand.
                    grabbingHand.localPosition = Vector3.zero;
                    grabbingHand = null;
                }

            }
            else if (interactingObject == leftHand)
            {
                SendSignalToHand(pose, ControllerHand.Hand.LEFT);

                if (grabing)
                {
                    grabbingHand = controllerHandManager.leftHand.transform;
                }
                else if (grabbingHand != null)
                {
                    grabbingHand.localPosition = Vector3.zero;
                    grabbingHand = null;
                }
            }
            else
            {
                // For a grabber that is neither hand, no event is sent and nothing is pinned.
                Debug.Log("Interacting object is not a hand");
            }
        }

        private void SendSignalToHand(ControllerHand.AnimationPose _animationType, ControllerHand.Hand _typeHand)
        {
            // ControllerHand.SetAnimation listens for this event.
            Get.Event.Trigger(new OnAnimationUpdate(_animationType, _typeHand));
        }
    }
}
