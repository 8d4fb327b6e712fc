using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// An object the controllers interact with. It is touched while a controller's collider overlaps one of its
    /// colliders; when grabbable, a touching controller grabs it with its grab button and it follows that controller
    /// until the button is released; when usable, a touching (or grabbing) controller uses it with its use button,
    /// for as long as the button is held, or from one press to the next when holdButtonToUse is off.
    /// Each interaction raises its event, with the controller as the interacting object.
    /// </summary>
    public class VALSARIO_InteractableObject : MonoBehaviour
    {
        public enum InteractionType
        {
            None,
            Touch,
            Untouch,
            Grab,
            Ungrab,
            Use,
            Unuse,
            // The use button is pressed on the object (each press, usable or not).
            OnPressed
        }

        [Tooltip("A touching controller can grab the object with its grab button.")]
        public bool isGrabbable = false;
        [Tooltip("A touching controller can use the object with its use button.")]
        public bool isUsable = false;
        [Tooltip("The object is used while the use button is held; otherwise each press starts or stops using it.")]
        public bool holdButtonToUse = true;

        public event InteractableObjectEventHandler InteractableObjectTouched;
        public event InteractableObjectEventHandler InteractableObjectUntouched;
        public event InteractableObjectEventHandler InteractableObjectGrabbed;
        public event InteractableObjectEventHandler InteractableObjectUngrabbed;
        public event InteractableObjectEventHandler InteractableObjectUsed;
        public event InteractableObjectEventHandler InteractableObjectUnused;
        public event InteractableObjectEventHandler InteractableObjectEnteredSnapDropZone;
        public event InteractableObjectEventHandler InteractableObjectExitedSnapDropZone;

        protected InteractableObjectEventHandler interactableObjectPressed;
        protected InteractableObjectEventHandler noInteraction;

        protected readonly List<VALSARIO_InteractTouch> touchingScripts = new List<VALSARIO_InteractTouch>();
        protected VALSARIO_InteractGrab grabbingScript;
        protected VALSARIO_InteractUse usingScript;
        // The object's pose in the grabbing controller's space, kept while it is held.
        protected Vector3 grabbedPosition;
        protected Quaternion grabbedRotation;

        public bool IsGrabbed()
        {
            return grabbingScript != null;
        }

        public bool IsUsing()
        {
            return usingScript != null;
        }

        /// <summary>The controller using the object; null when none is.</summary>
        public GameObject GetUsingObject()
        {
            return usingScript != null ? usingScript.gameObject : null;
        }

        public VALSARIO_InteractUse GetUsingScript()
        {
            return usingScript;
        }

        public void SubscribeToInteractionEvent(InteractionType givenType, InteractableObjectEventHandler methodCallback)
        {
            EventOf(givenType) += methodCallback;
        }

        public void UnsubscribeFromInteractionEvent(InteractionType givenType, InteractableObjectEventHandler methodCallback)
        {
            EventOf(givenType) -= methodCallback;
        }

        protected ref InteractableObjectEventHandler EventOf(InteractionType givenType)
        {
            switch (givenType)
            {
                case InteractionType.Touch: return ref InteractableObjectTouched;
                case InteractionType.Untouch: return ref InteractableObjectUntouched;
                case InteractionType.Grab: return ref InteractableObjectGrabbed;
                case InteractionType.Ungrab: return ref InteractableObjectUngrabbed;
                case InteractionType.Use: return ref InteractableObjectUsed;
                case InteractionType.Unuse: return ref InteractableObjectUnused;
                case InteractionType.OnPressed: return ref interactableObjectPressed;
                default: return ref noInteraction;
            }
        }

        // A held object keeps its pose relative to the controller, ahead of the physics and the scripts' Update.
        protected virtual void FixedUpdate()
        {
            if (grabbingScript != null)
            {
                Transform controller = grabbingScript.transform;
                transform.SetPositionAndRotation(controller.TransformPoint(grabbedPosition), controller.rotation * grabbedRotation);
            }
        }

        // A disabled object is let go by the controllers.
        protected virtual void OnDisable()
        {
            if (usingScript != null)
            {
                usingScript.ForceStopUsing();
            }
            if (grabbingScript != null)
            {
                grabbingScript.ForceRelease();
            }
            foreach (VALSARIO_InteractTouch touch in touchingScripts.ToArray())
            {
                touch.ForceStopTouching();
            }
        }

        internal void StartTouching(VALSARIO_InteractTouch touch)
        {
            touchingScripts.Add(touch);
            Raise(InteractableObjectTouched, touch.gameObject);
        }

        internal void StopTouching(VALSARIO_InteractTouch touch)
        {
            touchingScripts.Remove(touch);
            Raise(InteractableObjectUntouched, touch.gameObject);
        }

        internal void Grabbed(VALSARIO_InteractGrab grab)
        {
            grabbingScript = grab;
            grabbedPosition = grab.transform.InverseTransformPoint(transform.position);
            grabbedRotation = Quaternion.Inverse(grab.transform.rotation) * transform.rotation;
            Raise(InteractableObjectGrabbed, grab.gameObject);
        }

        internal void Ungrabbed(VALSARIO_InteractGrab grab)
        {
            grabbingScript = null;
            Raise(InteractableObjectUngrabbed, grab.gameObject);
        }

        internal void Pressed(VALSARIO_InteractUse use)
        {
            Raise(interactableObjectPressed, use.gameObject);
        }

        internal void StartUsing(VALSARIO_InteractUse use)
        {
            usingScript = use;
            Raise(InteractableObjectUsed, use.gameObject);
        }

        internal void StopUsing(VALSARIO_InteractUse use)
        {
            usingScript = null;
            Raise(InteractableObjectUnused, use.gameObject);
        }

        internal void EnteredSnapDropZone(VALSARIO_SnapDropZone snapDropZone)
        {
            Raise(InteractableObjectEnteredSnapDropZone, snapDropZone.gameObject);
        }

        internal void ExitedSnapDropZone(VALSARIO_SnapDropZone snapDropZone)
        {
            Raise(InteractableObjectExitedSnapDropZone, snapDropZone.gameObject);
        }

        protected void Raise(InteractableObjectEventHandler handlers, GameObject interactingObject)
        {
            handlers?.Invoke(this, new InteractableObjectEventArgs { interactingObject = interactingObject });
        }
    }
}
