using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Makes a controller buzz.
    /// </summary>
    public static class VALSARIO_ControllerHaptics
    {
        // A single pulse: one short buzz.
        private const float PulseDuration = 0.05f;

        public static void TriggerHapticPulse(VALSARIO_ControllerReference controllerReference, float strength)
        {
            TriggerHapticPulse(controllerReference, strength, PulseDuration, PulseDuration);
        }

        /// <summary>
        /// Buzzes for the duration. The XR device keeps an impulse up for as long as it is asked to, so the
        /// interval between pulses needs no pulses of its own.
        /// </summary>
        public static void TriggerHapticPulse(VALSARIO_ControllerReference controllerReference, float strength, float duration, float pulseInterval)
        {
            if (VALSARIO_ControllerReference.IsValid(controllerReference))
            {
                controllerReference.device.SendHapticImpulse(0, Mathf.Clamp01(strength), duration);
            }
        }
    }
}
