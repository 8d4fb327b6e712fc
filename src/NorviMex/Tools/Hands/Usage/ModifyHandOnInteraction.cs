/*
 * Drives the local player's hand data for one controller from its interaction events. Awake
 * subscribes to near-touch, touch, grab and use events from whichever interaction components are
 * assigned. Each handler updates counters or flags and then calls ApplyNeededHandData, which
 * resolves the controller's hand side through HandsManager and sends it the HandDataSO picked by
 * GetNeededHandData. That pick ranks grab-and-use over use, use over grab, grab over touch and
 * touch over near touch, and falls back to the default. Update repairs the state when tracked
 * objects are destroyed without an end event, and a coroutine ends non-hold uses after a set time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.Hands.Usage
{
    public class ModifyHandOnInteraction : MonoBehaviour
    {
        /// <summary>
        /// Each interaction component is optional: null ones are skipped when subscribing, when
        /// unsubscribing and when resolving the controller reference.
        /// </summary>
        [SerializeField] protected VALSARIO.VALSARIO_InteractNearTouch _interactNearTouch;
        [SerializeField] protected VALSARIO.VALSARIO_InteractTouch _interactTouch;
        [SerializeField] protected VALSARIO.VALSARIO_InteractGrab _interactGrab;
        [SerializeField] protected VALSARIO.VALSARIO_InteractUse _interactUse;

        /// <summary>
        /// Hand data for each interaction state; GetNeededHandData returns one of these unless an
        /// override found on the grabbed or used object takes precedence.
        /// </summary>
        [SerializeField] protected HandDataSO _defaultHandData;
        [SerializeField] protected HandDataSO _nearTouchHandData;
        [SerializeField] protected HandDataSO _touchHandData;
        [SerializeField] protected HandDataSO _grabHandData;
        [SerializeField] protected HandDataSO _useHandData;
        [SerializeField] protected HandDataSO _grabAndUseHandData;
        /// <summary>
        /// Seconds that a use of an object not needing the button held keeps the use data; zero or
        /// less skips the use state for such objects entirely.
        /// </summary>
        [SerializeField] protected float _instantUseAnimationTime = 0.2f;

        protected VALSARIO.VALSARIO_ControllerReference _controllerReference;
        /// <summary>
        /// Mirrors _nearTouchObjects.Count; the list keeps the objects themselves so Update can
        /// notice ones destroyed while still near.
        /// </summary>
        protected int _nearTouchCount = 0;
        protected List<VALSARIO.VALSARIO_InteractableObject> _nearTouchObjects = new List<VALSARIO.VALSARIO_InteractableObject>();
        /// <summary>
        /// Number of objects currently touched; GetNeededHandData only checks whether it is above
        /// zero.
        /// </summary>
        protected int _touchCount = 0;
        protected bool _grabbing = false;
        protected bool _using = false;
        /// <summary>
        /// Kept so Update can clear the grab or use state if the object is destroyed before an
        /// ungrab or unuse event arrives.
        /// </summary>
        protected VALSARIO.VALSARIO_InteractableObject _grabbedObject;
        protected VALSARIO.VALSARIO_InteractableObject _usedObject;
        /// <summary>
        /// Timer for a non-hold use, kept so a new use or an unuse can stop it before it ends the
        /// use.
        /// </summary>
        protected Coroutine _usingCoroutine;

        /// <summary>
        /// Components read from the grabbed or used target; when their Override is set, it replaces
        /// the serialized grab, use or grab-and-use data.
        /// </summary>
        protected OverrideGrabModifyHandOnInteraction _grabOverride;
        protected OverrideUseModifyHandOnInteraction _useOverride;
        protected OverrideGrabAndUseModifyHandOnInteraction _grabAndUseOverride;

        #region Monobehaviour Methods.
        private void Awake()
        {
            // Resolved once here, and again in ApplyNeededHandData while it is missing or has no
            // known hand.
            _controllerReference = FindControllerReference();
            if (_interactNearTouch != null)
            {
                _interactNearTouch.ControllerNearTouchInteractableObject += OnNearTouchInteractableObject;
                _interactNearTouch.ControllerNearUntouchInteractableObject += OnNearUntouchInteractableObject;
            }
            if (_interactTouch != null)
            {
                _interactTouch.ControllerStartTouchInteractableObject += OnStartTouchInteractableObject;
                _interactTouch.ControllerStartUntouchInteractableObject += OnStartUntouchInteractableObject;
            }
            if (_interactGrab != null)
            {
                _interactGrab.ControllerStartGrabInteractableObject += OnStartGrabInteractableObject;
                _interactGrab.ControllerStartUngrabInteractableObject += OnStartUngrabInteractableObject;
            }
            if (_interactUse != null)
            {
                _interactUse.ControllerStartUseInteractableObject += OnStartUseInteractableObject;
                _interactUse.ControllerStartUnuseInteractableObject += OnStartUnuseInteractableObject;
            }
        }

        /// <summary>
        /// Removes the same handlers that Awake added, so the interaction components stop calling
        /// into this destroyed behaviour.
        /// </summary>
        private void OnDestroy()
        {
            if (_interactNearTouch != null)
            {
                _interactNearTouch.ControllerNearTouchInteractableObject -= OnNearTouchInteractableObject;
                _interactNearTouch.ControllerNearUntouchInteractableObject -= OnNearUntouchInteractableObject;
            }
            if (_interactTouch != null)
            {
                _interactTouch.ControllerStartTouchInteractableObject -= OnStartTouchInteractableObject;
                _interactTouch.ControllerStartUntouchInteractableObject -= OnStartUntouchInteractableObject;
            }
            if (_interactGrab != null)
            {
                _interactGrab.ControllerStartGrabInteractableObject -= OnStartGrabInteractableObject;
                _interactGrab.ControllerStartUngrabInteractableObject -= OnStartUngrabInteractableObject;
            }
            if (_interactUse != null)
            {
                _interactUse.ControllerStartUseInteractableObject -= OnStartUseInteractableObject;
                _interactUse.ControllerStartUnuseInteractableObject -= OnStartUnuseInteractableObject;
            }
        }

        /// <summary>
        /// In the editor, a reset fills the references from parent objects, inactive ones included.
        /// </summary>
        private void Reset()
        {
            _interactTouch = GetComponentInParent<VALSARIO.VALSARIO_InteractTouch>(true);
            _interactNearTouch = GetComponentInParent<VALSARIO.VALSARIO_InteractNearTouch>(true);
            _interactGrab = GetComponentInParent<VALSARIO.VALSARIO_InteractGrab>(true);
            _interactUse = GetComponentInParent<VALSARIO.VALSARIO_InteractUse>(true);
        }

        /// <summary>
        /// Applies any state gathered while disabled, because ApplyNeededHandData does nothing
        /// while this behaviour is disabled.
        /// </summary>
        private void OnEnable()
        {
            ApplyNeededHandData();
        }

        private void Update()
        {
            // Removes entries that Unity now reports as null, meaning destroyed objects, and steps
            // the index back so the element shifted into the removed slot is still checked. For
            // example, three entries with the second destroyed leave two, so count becomes 2, and
            // the check below lowers _nearTouchCount from 3 to 2 and reapplies.
            int count = _nearTouchObjects.Count;
            for (int i = 0; i < count; i++)
            {
                if (_nearTouchObjects[i] == null)
                {
                    _nearTouchObjects.RemoveAt(i);
                    i--;
                    count--;
                }
            }

            if (_nearTouchCount != _nearTouchObjects.Count)
            {
                _nearTouchCount = count;
                ApplyNeededHandData();
            }

            // A used or grabbed object that is destroyed mid-interaction sends no end event, so
            // its flag is cleared here.
            if (_using && _usedObject == null)
            {
                _using = false;
                ApplyNeededHandData();
            }
            if (_grabbing && _grabbedObject == null)
            {
                _grabbing = false;
                ApplyNeededHandData();
            }
        }
        #endregion

        #region Methods.
        /// <summary>
        /// Takes the controller from the first assigned component in the order near touch, touch,
        /// grab, use; returns null when none is assigned.
        /// </summary>
        protected VALSARIO.VALSARIO_ControllerReference FindControllerReference()
        {
            if (_interactNearTouch != null)
            {
                return VALSARIO.VALSARIO_ControllerReference.GetControllerReference(_interactNearTouch.gameObject);
            }
            else if (_interactTouch != null)
            {
                return VALSARIO.VALSARIO_ControllerReference.GetControllerReference(_interactTouch.gameObject);
            }
            else if (_interactGrab != null)
            {
                return VALSARIO.VALSARIO_ControllerReference.GetControllerReference(_interactGrab.gameObject);
            }
            else if (_interactUse != null)
            {
                return VALSARIO.VALSARIO_ControllerReference.GetControllerReference(_interactUse.gameObject);
            }
            return null;
        }

        /// <summary>
        /// Returns early while disabled, while no controller with a known hand can be found, or
        /// when HandsManager gives no side for it; otherwise sends the chosen data for that side.
        /// </summary>
        protected void ApplyNeededHandData()
        {
            if (!enabled)
            {
                return;
            }


            // A reference whose hand is still unknown is looked up again on each apply, so a
            // controller whose hand is only known after Awake is still picked up.
            if (_controllerReference == null || _controllerReference.hand == VALSARIO.SDK_BaseController.ControllerHand.None)
            {
                _controllerReference = FindControllerReference();
                if (_controllerReference == null || _controllerReference.hand == VALSARIO.SDK_BaseController.ControllerHand.None)
                {
                    return;
                }
            }

            HandSide? handSide = HandsManager.GetHandSideFromControllerReference(_controllerReference, this);
            if (!handSide.HasValue)
            {
                return;
            }

            HandsManager.ModifyLocalPlayerHand(GetNeededHandData(), handSide.Value);
        }

        /// <summary>
        /// Priority from highest to lowest is grabbing and using, using, grabbing, any touch, any
        /// near touch, then default. For example, pressing use while holding a grabbed object, with
        /// no grab-and-use override, returns _grabAndUseHandData; releasing use then returns the
        /// grab data.
        /// </summary>
        protected HandDataSO GetNeededHandData()
        {
            if (_grabbing && _using)
            {
                if (_grabAndUseOverride != null && _grabAndUseOverride.Override != null)
                {
                    return _grabAndUseOverride.Override;
                }
                else
                {
                    return _grabAndUseHandData;
                }
            }
            if (_using)
            {
                if (_useOverride != null && _useOverride.Override != null)
                {
                    return _useOverride.Override;
                }
                else
                {
                    return _useHandData;
                }
            }
            if (_grabbing)
            {
                if (_grabOverride != null && _grabOverride.Override != null)
                {
                    return _grabOverride.Override;
                }
                else
                {
                    return _grabHandData;
                }
            }
            if (_touchCount > 0)
            {
                return _touchHandData;
            }
            if (_nearTouchCount > 0)
            {
                return _nearTouchHandData;
            }
            return _defaultHandData;
        }

        protected void OnNearTouchInteractableObject(object sender, VALSARIO.ObjectInteractEventArgs e)
        {
            // Targets without an interactable object component are ignored, so they are neither
            // counted nor listed.
            VALSARIO.VALSARIO_InteractableObject interactableObject = e.target.GetComponent<VALSARIO.VALSARIO_InteractableObject>();
            if (interactableObject == null)
            {
                return;
            }

            _nearTouchCount += 1;
            _nearTouchObjects.Add(interactableObject);
            ApplyNeededHandData();
        }

        protected void OnNearUntouchInteractableObject(object sender, VALSARIO.ObjectInteractEventArgs e)
        {
            // Uses the same filter as the near-touch handler, so only targets that were counted
            // are uncounted.
            VALSARIO.VALSARIO_InteractableObject interactableObject = e.target.GetComponent<VALSARIO.VALSARIO_InteractableObject>();
            if (interactableObject == null)
            {
                return;
            }

            _nearTouchCount -= 1;
            _nearTouchObjects.Remove(interactableObject);
            ApplyNeededHandData();
        }

        protected void OnStartTouchInteractableObject(object sender, VALSARIO.ObjectInteractEventArgs e)
        {
            // Unlike near touch, every touch event counts, whatever components the target carries.
            _touchCount++;
            ApplyNeededHandData();
        }

        protected void OnStartUntouchInteractableObject(object sender, VALSARIO.ObjectInteractEventArgs e)
        {
            _touchCount--;
            ApplyNeededHandData();
        }

        protected void OnStartGrabInteractableObject(object sender, VALSARIO.ObjectInteractEventArgs e)
        {
            // Overrides are read again on each grab; a target without them sets these fields to
            // null, so the serialized data applies. The use handler also sets the grab-and-use
            // override, and whichever event came later wins.
            _grabbedObject = e.target.GetComponent<VALSARIO.VALSARIO_InteractableObject>();
            _grabbing = true;
            _grabOverride = e.target.GetComponent<OverrideGrabModifyHandOnInteraction>();
            _grabAndUseOverride = e.target.GetComponent<OverrideGrabAndUseModifyHandOnInteraction>();

            ApplyNeededHandData();
        }

        protected void OnStartUngrabInteractableObject(object sender, VALSARIO.ObjectInteractEventArgs e)
        {
            _grabbedObject = null;
            _grabbing = false;
            ApplyNeededHandData();
        }

        protected void OnStartUseInteractableObject(object sender, VALSARIO.ObjectInteractEventArgs e)
        {
            // A target that does not need the button held gets a timed use: the use data stays for
            // _instantUseAnimationTime seconds (0.2 by default), and then StopUseCoroutine ends
            // it.
            _usedObject = e.target.GetComponent<VALSARIO.VALSARIO_InteractableObject>();
            if (!_usedObject.holdButtonToUse)
            {
                if (_instantUseAnimationTime <= 0)
                {
                    // No animation.
                    _usedObject = null;
                    // Returning here leaves _using unchanged and applies nothing, so the hand
                    // keeps its current data.
                    return;
                }

                // A repeated use restarts the timer rather than running a second one alongside it.
                if (_usingCoroutine != null)
                {
                    StopCoroutine(_usingCoroutine);
                }
                _usingCoroutine = StartCoroutine(StopUseCoroutine());
            }
            _using = true;

            _useOverride = e.target.GetComponent<OverrideUseModifyHandOnInteraction>();
            _grabAndUseOverride = e.target.GetComponent<OverrideGrabAndUseModifyHandOnInteraction>();

            ApplyNeededHandData();
        }

        protected void OnStartUnuseInteractableObject(object sender, VALSARIO.ObjectInteractEventArgs e)
        {
            // Stops any pending timer first, so it cannot end a later use.
            if (_usingCoroutine != null)
            {
                StopCoroutine(_usingCoroutine);
                _usingCoroutine = null;
            }

            StopUsing();
        }

        protected IEnumerator StopUseCoroutine()
        {
            yield return new WaitForSeconds(_instantUseAnimationTime);
            StopUsing();
        }

        /// <summary>
        /// This is the shared end path for the unuse event and the timer.
        /// </summary>
        protected void StopUsing()
        {
            _usedObject = null;
            _using = false;
            ApplyNeededHandData();
        }
        #endregion
    }
}
