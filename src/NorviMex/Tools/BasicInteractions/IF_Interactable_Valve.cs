/*
 * Drives a two-handled wheel: each hand that uses one of the two handles turns that handle by the
 * angle its controller sweeps in the handle parent's horizontal plane, and a shared graphic root
 * follows those deltas. LateUpdate runs the per-frame path: it picks a primary and a secondary
 * grab, RotateWheels measures and applies the handle deltas, BlockTurns holds the total angle
 * within the turn limits and raises block events, then the graphic is turned and hands that stray
 * outside the action cube are released. Start waits for both controllers and hooks their unuse and
 * use-release events, which promote the secondary hand or force a stop. With no hand on the wheel,
 * BackToNormal springs it back toward zero.
 */
using System.Collections;
using UnityEngine;
using NorviMex.Tools.VALSARIO;
using UnityEngine.Events;

namespace NorviMex.Tools.BasicInteractions
{
    /// <summary>
    /// Script relatif aux volant
    /// </summary>
    public class IF_Interactable_Valve : MonoBehaviour
    {
        /// <summary>
        /// Duration and pulse interval of the haptic pulse given when a hand is released for
        /// leaving the action area.
        /// </summary>
        private const float DURATION_HAPTICS = 0.3f;
        private const float PULSE_INTERVAL = 0.05f;

        [Tooltip("Transform qui doit subire la rotation visuelle")]
        [SerializeField] private Transform rootRotationTrsm;

        [Tooltip("Vitesse de retour du volant")]
        [SerializeField] private float distanceBackForce = 1f;

        [Tooltip("Angle actuel de la valve")]
        public float currentAngleWheel = 0f;
        
        [SerializeField] private VALSARIO_InteractableObject wheelRight;
        [SerializeField] private VALSARIO_InteractableObject wheelLeft;
        [Tooltip("Nombre maximum du tour avant blocage vers la gauche")]
        [SerializeField] private float nbTurnsMaxLeft;
        [Tooltip("Nombre maximum du tour avant blocage vers la droite")]
        [SerializeField] private float nbTurnsMaxRight;
        [Tooltip("Vibration lorsque la roue physique a parcouru cette distance")]
        [SerializeField] private float distancePointsVibration;
        [Tooltip("Force de vibration lors de l'utilisation du volant")]
        [SerializeField][Range(0.1f, 1f)] private float hapticStrenght;
        [Tooltip("Force de vibration lorsque roue bloquée")]
        [SerializeField][Range(0.1f, 1f)] private float hapticStrenghtBlock;
        [Tooltip("Champ d'action de l'utilisation du volant forme cubique, non lié au collider")]
        [SerializeField] private float limitActionWheel;
        [Tooltip("Display deltaAngle on a GUI near Valve")]
        [SerializeField] public bool displayDeltaGUI;

        [Header("Events")]
        public UnityEvent OnBlockedLeft, OnBlockedRight, OnUnblockedAny;

        /// <summary>
        /// Summed angles of the primary and secondary handles, in degrees, built from their
        /// per-frame deltas.
        /// </summary>
        private float currentAngleWheelPrimary = 0f;
        private float currentAngleWheelSecondary = 0f;
        /// <summary>
        /// Primary angle at the last vibration pulse; the vibration distance is measured from it.
        /// </summary>
        private float lastRotationP;
        private float deltaRotationP;
        /// <summary>
        /// Set when a hand lets go, so the next VibrateOnWheel rebases lastRotationP instead of
        /// pulsing against a stale reference.
        /// </summary>
        private bool deltaRotationToZero;

        /// <summary>
        /// currentAngleWheel clamped to the turn limits, used only by BlockTurns.
        /// </summary>
        private float currentRotation;

        /// <summary>
        /// Per-frame angle deltas from each hand; zeroed at the end of every LateUpdate.
        /// </summary>
        private float deltaAnglePrimary;
        private float deltaAngleSecondary;
        /// <summary>
        /// Last hand positions in the handle parent's local space with y flattened; the next delta
        /// is the signed angle from these.
        /// </summary>
        private Vector3 lastposFirst = Vector3.zero;
        private Vector3 lastposSecond = Vector3.zero;


        private VALSARIO_InteractUse leftUse;
        private VALSARIO_InteractUse rightUse;

        private VALSARIO_InteractableObject firstGrab;
        private VALSARIO_InteractableObject secondGrab;

        private VALSARIO_ControllerReference controllerReferencePrimary;
        private VALSARIO_ControllerReference controllerReferenceSecondary;

        /// <summary>
        /// True after a hand lets go; the next unblocked LateUpdate snaps both handles to the
        /// graphic root instead of turning it, then clears the flag.
        /// </summary>
        private bool physicPrimary;

        /// <summary>
        /// Tracks the blocked state so OnBlocked and OnUnblockedAny fire only on a change, not
        /// every frame.
        /// </summary>
        private bool isBlocked;

        /// <summary>
        /// Shared by every valve: the one last seen in use in OnGUI is the one whose deltas get
        /// drawn.
        /// </summary>
        private static IF_Interactable_Valve displayed;

        /// <summary>
        /// Retourne l'interactible correspondant à la valve
        /// </summary>
        /// <param name="left">boolean way of left wheel</param>
        /// <returns>Return the first grab wheel the boolean way</returns>
        public VALSARIO_InteractableObject GetWheel(bool left)
        {
            return left ? wheelLeft : wheelRight;
        }

        /// <summary>
        /// Polls at the end of each frame until both hand controllers exist, then finds each one's
        /// use component and hooks it. OnEnable can only re-hook once these references are set, so
        /// the first enable does not subscribe a second time.
        /// </summary>
        private IEnumerator Start()
        {
            while (VALSARIO_SDK_Bridge.GetControllerByHand(SDK_BaseController.ControllerHand.Left) == null
                || VALSARIO_SDK_Bridge.GetControllerByHand(SDK_BaseController.ControllerHand.Right) == null)
            {
                yield return new WaitForEndOfFrame();
            }

            leftUse = VALSARIO_SDK_Bridge.GetControllerByHand(SDK_BaseController.ControllerHand.Left).GetComponentInChildren<VALSARIO_InteractUse>();
            rightUse = VALSARIO_SDK_Bridge.GetControllerByHand(SDK_BaseController.ControllerHand.Right).GetComponentInChildren<VALSARIO_InteractUse>();

            leftUse.ControllerStartUnuseInteractableObject += LeftPrimary;
            leftUse.UseButtonReleased += StopUsingLeft;

            rightUse.ControllerStartUnuseInteractableObject += RightPrimary;
            rightUse.UseButtonReleased += StopUsingRight;
        }

        private void OnEnable()
        {
            if (leftUse) {
                leftUse.ControllerStartUnuseInteractableObject += LeftPrimary;
                leftUse.UseButtonReleased += StopUsingLeft;
            }

            if (rightUse) {
                rightUse.ControllerStartUnuseInteractableObject += RightPrimary;
                rightUse.UseButtonReleased += StopUsingRight;
            }
        }

        private void OnDisable()
        {
            if (leftUse) {
                leftUse.ControllerStartUnuseInteractableObject -= LeftPrimary;
                leftUse.UseButtonReleased -= StopUsingLeft;
            }

            if (rightUse) {
                rightUse.ControllerStartUnuseInteractableObject -= RightPrimary;
                rightUse.UseButtonReleased -= StopUsingRight;
            }     
        }

        /// <summary>
        /// For each grabbed handle, converts the hand position into the handle parent's space,
        /// drops y and takes the signed angle around the parent's up from the last position. For
        /// example, moving from (1,0,0) to (0,0,1) gives -90, and rotating by that keeps the handle
        /// under the hand. Only the primary hand drives vibration.
        /// </summary>
        private void RotateWheels()
        {
            if (firstGrab != null)
            {
                Vector3 newposFirst = firstGrab.transform.parent.InverseTransformPoint(firstGrab.GetUsingObject().transform.position);
                newposFirst.y = 0;
                deltaAnglePrimary = Vector3.SignedAngle(lastposFirst, newposFirst, firstGrab.transform.parent.up);
                lastposFirst = newposFirst;
                firstGrab.transform.Rotate(0, deltaAnglePrimary, 0);
                currentAngleWheelPrimary += deltaAnglePrimary;
    			VibrateOnWheel(controllerReferencePrimary, currentAngleWheelPrimary);
            }

            if (secondGrab != null)
            {
                Vector3 newposSecond = secondGrab.transform.parent.InverseTransformPoint(secondGrab.GetUsingObject().transform.position);
                newposSecond.y = 0;
                deltaAngleSecondary = Vector3.SignedAngle(lastposSecond, newposSecond, secondGrab.transform.parent.up);
                lastposSecond = newposSecond;
                secondGrab.transform.Rotate(0, deltaAngleSecondary, 0);
                currentAngleWheelSecondary += deltaAngleSecondary;
            }
        }

        private void DisplayGUI()
        {
            GUILayout.Label("Delta: " + deltaAnglePrimary);
            GUILayout.Label("DeltaS: " + deltaAngleSecondary);
        }

        /// <summary>
        /// Any valve whose handle is in use claims the shared display slot. Every valve with
        /// displayDeltaGUI set then draws that valve's deltas in a 300 by 600 area placed at a
        /// third of the screen width and a fifth of its height.
        /// </summary>
        private void OnGUI()
        {
            if (wheelRight.IsUsing() || wheelLeft.IsUsing())
            {
                displayed = this;
            }
            if (displayed && displayDeltaGUI)
            {
                GUILayout.BeginArea(new Rect(Screen.width / 3, Screen.height / 5, 300, 600));
                displayed.DisplayGUI();
                GUILayout.EndArea();
            }
        }

        /// <summary>
        /// Rotate the graphical part of the valve around its Y axis. This is theorical move.
        /// </summary>
        /// <param name="deltaAnglePrimary">Delta given by the primary controller</param>
        /// <param name="deltaAngleSecondary">Delta given by the secondary controller</param>
        private void RotateWheelGraphic(float deltaAnglePrimary, float deltaAngleSecondary)
        {
            if (deltaAnglePrimary != 0)
            {
                deltaAnglePrimary = deltaAnglePrimary / 2;
                rootRotationTrsm.Rotate(0, deltaAnglePrimary, 0);
            }

            if (deltaAngleSecondary != 0)
            {
                deltaAngleSecondary = deltaAngleSecondary / 2;
                rootRotationTrsm.Rotate(0, deltaAngleSecondary, 0);
            }

            currentAngleWheel += (deltaAnglePrimary + deltaAngleSecondary);
        }

        /// <summary>
        /// Turns the root by the full delta; it is also called with negative values for the limit
        /// correction and the return spring.
        /// </summary>
        private void RotateWheelGraphic(float deltaAnglePrimary)
        {
            if (deltaAnglePrimary != 0)
            {
                rootRotationTrsm.Rotate(0, deltaAnglePrimary, 0);
            }
            currentAngleWheel += (deltaAnglePrimary);
        }

        /// <summary>
        /// Copies the root's world rotation onto both handles so they line up with the graphic
        /// after a hand change.
        /// </summary>
        private void GraphicPrimary()
        {
            wheelRight.transform.rotation = rootRotationTrsm.rotation;
            wheelLeft.transform.rotation = rootRotationTrsm.rotation;
            physicPrimary = false;
        }

        /// <summary>
        /// Rebases the last position to where the hand is now, so the next delta is measured from
        /// here rather than from an older grab, and refetches the controller reference for haptics.
        /// firstGrab must be set and in use.
        /// </summary>
        private void ResetFirstHand()
        {
            lastposFirst = firstGrab.transform.parent.InverseTransformPoint(firstGrab.GetUsingObject().transform.position);
            lastposFirst.y = 0;
            controllerReferencePrimary = VALSARIO_ControllerReference.GetControllerReference(firstGrab.GetUsingObject());
        }
        private void ResetSecondHand()
        {
            lastposSecond = secondGrab.transform.parent.InverseTransformPoint(secondGrab.GetUsingObject().transform.position);
            lastposSecond.y = 0;
            controllerReferenceSecondary = VALSARIO_ControllerReference.GetControllerReference(secondGrab.GetUsingObject());
        }

        /// <summary>
        /// Hooked to the right controller's use-button release: ends whatever use is active on the
        /// right handle.
        /// </summary>
        public void StopUsingRight(System.Object o, ControllerInteractionEventArgs e)
        {
            if (wheelRight.IsUsing())
                wheelRight.GetUsingScript().ForceStopUsing();
        }

        public void StopUsingLeft(System.Object o, ControllerInteractionEventArgs e)
        {
            if (wheelLeft.IsUsing())
                wheelLeft.GetUsingScript().ForceStopUsing();
        }

        /// <summary>
        /// Runs whenever the right controller starts to unuse an object; the event arguments are
        /// not inspected. If the right handle was primary, it is dropped and the secondary is
        /// promoted, rebased and aligned to the root. The secondary slot is always cleared, and the
        /// two flags make the next frame snap the handles and rebase vibration.
        /// </summary>
        public void RightPrimary(System.Object o, ObjectInteractEventArgs e)
        {
            if (firstGrab == wheelRight)
            {
                firstGrab = null;
            }
            if (secondGrab != null && firstGrab == null)
            {
                firstGrab = secondGrab;
                ResetFirstHand();
                firstGrab.transform.rotation = rootRotationTrsm.rotation;
            }
            secondGrab = null;
            controllerReferenceSecondary = null;
            physicPrimary = true;
            deltaRotationToZero = true;
        }

        /// <summary>
        /// Same as RightPrimary for the left handle. It also clears the primary controller
        /// reference, which the blocked haptics path refetches when needed.
        /// </summary>
        public void LeftPrimary(System.Object o, ObjectInteractEventArgs e)
        {
            if (firstGrab == wheelLeft)
            {
                controllerReferencePrimary = null;
                firstGrab = null;
            }
            if (secondGrab != null && firstGrab == null)
            {
                firstGrab = secondGrab;
                ResetFirstHand();
                firstGrab.transform.rotation = rootRotationTrsm.rotation;
            }
            secondGrab = null;
            controllerReferenceSecondary = null;
            physicPrimary = true;
            deltaRotationToZero = true;
        }

        /// <summary>
        /// Returns true while the wheel is held at a limit. Limits are turn counts times 360: with
        /// nbTurnsMaxRight 2 the limit is 720, so an angle of 725 stays blocked unless the primary
        /// hand turns negative. Block events fire once per transition. The left branch also needs a
        /// negative angle, so exactly zero never counts as the left limit.
        /// </summary>
        private bool BlockTurns()
        {
            int direction = CheckDirection();

            currentRotation = Mathf.Clamp(currentAngleWheel, (-nbTurnsMaxLeft * 360), (nbTurnsMaxRight * 360));
           
            if (currentRotation >= (nbTurnsMaxRight * 360))
            {
                if (direction == -1)
                {
                    if (isBlocked)
                    {
                        isBlocked = false;
                        OnUnblockedAny?.Invoke();
                    }
                    return false;
                }
                else
                {
                    if (!isBlocked)
                    {
                        isBlocked = true;
                        OnBlockedRight?.Invoke();
                    }
                    return true;
                }
            }
            else if ((currentRotation <= (-nbTurnsMaxLeft * 360)) && currentAngleWheel < 0)
            {
                if (direction == 1)
                {
                    if (isBlocked)
                    {
                        isBlocked = false;
                        OnUnblockedAny?.Invoke();
                    }
                    return false;
                }
                else
                {
                    if (!isBlocked)
                    {
                        isBlocked = true;
                        OnBlockedLeft?.Invoke();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sign of the primary hand's delta this frame: -1, 1, or 0 when it did not move.
        /// </summary>
        private int CheckDirection()
        {
            if (deltaAnglePrimary < 0)
            {
                return -1;
            }
            else if (deltaAnglePrimary > 0)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Measures the hand's offset from the root along each of the root's up, right and forward
        /// axes (the offset minus its projection onto the plane normal to that axis). If any of
        /// these exceeds limitActionWheel, the hand is outside the action cube, so it gets a pulse
        /// and its use is forced to stop. With a limit of 0.3, an offset of 0.4 along right
        /// releases it.
        /// </summary>
        private void UnHookWithDistance(VALSARIO_InteractableObject grab, VALSARIO_ControllerReference controllerReference)
        {
            float distY = (grab.GetUsingObject().transform.position - rootRotationTrsm.position - Vector3.ProjectOnPlane(grab.GetUsingObject().transform.position - rootRotationTrsm.position, rootRotationTrsm.up)).magnitude;
            float distX = (grab.GetUsingObject().transform.position - rootRotationTrsm.position - Vector3.ProjectOnPlane(grab.GetUsingObject().transform.position - rootRotationTrsm.position, rootRotationTrsm.right)).magnitude;
            float distZ = (grab.GetUsingObject().transform.position - rootRotationTrsm.position - Vector3.ProjectOnPlane(grab.GetUsingObject().transform.position - rootRotationTrsm.position, rootRotationTrsm.forward)).magnitude;
            if (distY > limitActionWheel || distX > limitActionWheel || distZ > limitActionWheel)
            {
                VALSARIO_ControllerHaptics.TriggerHapticPulse(controllerReference, hapticStrenght, DURATION_HAPTICS, PULSE_INTERVAL);
                grab.GetUsingScript().ForceStopUsing();
            }
        }

        /// <summary>
        /// The parameter is the primary handle's angle, not the field of the same name. It pulses
        /// each time that angle has moved more than distancePointsVibration from the last pulse;
        /// with 15, going from 0 to 16 pulses and moves the reference to 16. No pulse is given
        /// without a valid controller reference.
        /// </summary>
        private void VibrateOnWheel(VALSARIO_ControllerReference controllerReference, float currentAngleWheel)
        {
    		if (deltaRotationToZero)
    		{
    			lastRotationP = currentAngleWheel;
    			deltaRotationToZero = false;
    		}

            deltaRotationP = Mathf.Abs(lastRotationP - currentAngleWheel);

    		if (deltaRotationP > distancePointsVibration && VALSARIO_ControllerReference.IsValid(controllerReference))
    		{
    			lastRotationP = currentAngleWheel;
    			VALSARIO_ControllerHaptics.TriggerHapticPulse(controllerReference, hapticStrenght);
            }
        }

        /// <summary>
        /// Steps the graphic back toward zero by distanceBackForce each call. With 1 and an angle
        /// of 3.5 it goes 2.5, 1.5, 0.5; once within one step, it zeroes the angle and the x, y and
        /// z parts of the root's local rotation.
        /// </summary>
        private void BackToNormal()
        {
    		if (currentAngleWheel != 0)
    		{
    			if (currentAngleWheel >= distanceBackForce)
    			{
    				RotateWheelGraphic(-distanceBackForce);
    				
    			}
    			else if (currentAngleWheel <= -distanceBackForce)
    			{
    				RotateWheelGraphic(distanceBackForce);
    				
    			}
    			else
    			{
    				rootRotationTrsm.localRotation = new Quaternion(0f, 0f, 0f, rootRotationTrsm.localRotation.w);
    				currentAngleWheel = 0f;
    			}
            }
        }

        /// <summary>
        /// Per-frame driver. When no handle is used, the grab slots are cleared and the wheel
        /// springs back.
        /// </summary>
        private void LateUpdate()
        {
            if (!wheelRight.IsUsing() && !wheelLeft.IsUsing())
            {
                firstGrab = null;
                secondGrab = null;
                BackToNormal();
                return;
            }

            // A secondary that is no longer used is dropped before the slots are refilled.
            if (secondGrab != null)
            {
                if (!secondGrab.IsUsing())
                    secondGrab = null;
            }

            // Right is checked before left, so when both are used the left handle becomes primary.
            if (firstGrab == null)
            {
                if (wheelRight.IsUsing())
                    firstGrab = wheelRight;
                if (wheelLeft.IsUsing())
                    firstGrab = wheelLeft;
                if (firstGrab != null)
                    ResetFirstHand();
            }

            // The other used handle becomes secondary and is rebased so its first delta is
            // measured from its current position.
            if (secondGrab == null)
            {
                if (wheelRight.IsUsing() && firstGrab != wheelRight)
                    secondGrab = wheelRight;
                if (wheelLeft.IsUsing() && firstGrab != wheelLeft)
                    secondGrab = wheelLeft;

                if (secondGrab != null)
                    ResetSecondHand();
            }

            RotateWheels();

            // When not blocked, the graphic follows the hands; when blocked, the hands feel a
            // stronger pulse instead.
            if (!BlockTurns())
            {
                if (physicPrimary)
                {
                    GraphicPrimary();
                }
                else if (secondGrab != null)
                {
                    RotateWheelGraphic(deltaAnglePrimary, deltaAngleSecondary);
                }
                else
                {
                    RotateWheelGraphic(deltaAnglePrimary);
                }
                // The wheel stops at its limits.
                RotateWheelGraphic(Mathf.Clamp(currentAngleWheel, -nbTurnsMaxLeft * 360, nbTurnsMaxRight * 360) - currentAngleWheel);
            }
            else if (controllerReferenceSecondary != null)
            {
                // With two hands blocked, the primary reference may have been cleared by
                // LeftPrimary, so it is refetched before both hands pulse.
                if (controllerReferencePrimary == null)
                    controllerReferencePrimary = VALSARIO_ControllerReference.GetControllerReference(firstGrab.GetUsingObject());
                VALSARIO_ControllerHaptics.TriggerHapticPulse(controllerReferencePrimary, hapticStrenghtBlock);
                VALSARIO_ControllerHaptics.TriggerHapticPulse(controllerReferenceSecondary, hapticStrenghtBlock);
            }
            else if (controllerReferencePrimary != null)
            {
                VALSARIO_ControllerHaptics.TriggerHapticPulse(controllerReferencePrimary, hapticStrenghtBlock);
            }

            // Deltas are cleared so that a value is applied only in the frame that measured it.
            deltaAnglePrimary = 0;
            deltaAngleSecondary = 0;
            // The primary hand's distance is checked every frame; the secondary's only when
            // present.
            UnHookWithDistance(firstGrab, controllerReferencePrimary);
            if (secondGrab != null)
                UnHookWithDistance(secondGrab, controllerReferenceSecondary);
        }
    }
}
