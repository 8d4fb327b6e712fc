/*
 * Listens to the touch, grab and use events of the VALSARIO_InteractableObject on this same object
 * and answers each with a haptic pulse on the controller that caused it. Each interaction has its
 * own strength, duration and interval. Strength and duration default to 0, so nothing buzzes until
 * both are set. The event's controller GameObject is turned into a VALSARIO_ControllerReference
 * before the pulse is sent.
 */
using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Buzzes the controller that touches, grabs or uses the interactable object on this object, when the
    /// interaction's strength and duration are above 0.
    /// </summary>
    public class VALSARIO_InteractHaptics : MonoBehaviour
    {
        [Header("Haptics On Touch")]
        [Range(0f, 1f)]
        public float strengthOnTouch = 0f;
        /// <summary>
        /// Duration and interval go to VALSARIO_ControllerHaptics unchanged; only duration is
        /// checked here, so an interval needs no change while a pulse is off.
        /// </summary>
        public float durationOnTouch = 0f;
        public float intervalOnTouch = 0.05f;

        [Header("Haptics On Grab")]
        [Range(0f, 1f)]
        public float strengthOnGrab = 0f;
        public float durationOnGrab = 0f;
        public float intervalOnGrab = 0.05f;

        [Header("Haptics On Use")]
        [Range(0f, 1f)]
        public float strengthOnUse = 0f;
        public float durationOnUse = 0f;
        public float intervalOnUse = 0.05f;

        protected VALSARIO_InteractableObject interactableObject;

        protected virtual void OnEnable()
        {
            // The interactable object must be on this same object; the handlers are attached on
            // each enable and detached on disable, so toggling the component never doubles them.
            interactableObject = GetComponent<VALSARIO_InteractableObject>();
            interactableObject.InteractableObjectTouched += OnTouched;
            interactableObject.InteractableObjectGrabbed += OnGrabbed;
            interactableObject.InteractableObjectUsed += OnUsed;
        }

        protected virtual void OnDisable()
        {
            interactableObject.InteractableObjectTouched -= OnTouched;
            interactableObject.InteractableObjectGrabbed -= OnGrabbed;
            interactableObject.InteractableObjectUsed -= OnUsed;
        }

        protected virtual void OnTouched(object sender, InteractableObjectEventArgs e)
        {
            Pulse(e.interactingObject, strengthOnTouch, durationOnTouch, intervalOnTouch);
        }

        protected virtual void OnGrabbed(object sender, InteractableObjectEventArgs e)
        {
            Pulse(e.interactingObject, strengthOnGrab, durationOnGrab, intervalOnGrab);
        }

        protected virtual void OnUsed(object sender, InteractableObjectEventArgs e)
        {
            Pulse(e.interactingObject, strengthOnUse, durationOnUse, intervalOnUse);
        }

        protected virtual void Pulse(GameObject controller, float strength, float duration, float interval)
        {
            // Both must be positive: strength 0.6 with duration 0, or strength 0 with duration
            // 0.2, skips the call.
            if (strength > 0f && duration > 0f)
            {
                VALSARIO_ControllerHaptics.TriggerHapticPulse(VALSARIO_ControllerReference.GetControllerReference(controller), strength, duration, interval);
            }
        }
    }
}
