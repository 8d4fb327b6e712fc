/*
 * Sets up a VR interactable through a sibling InteractableConfigReferences. Awake copies the
 * haptic settings, and Start subscribes to the interactable's touch, grab and snap-zone events and
 * sets the tooltip text. Touch shows the tooltip and grab hides it. On each touch, grab, untouch
 * and ungrab, the code picks the right or left hand pose for that state and broadcasts it through
 * Get.Event as an OnAnimationUpdate. The Sleeping property swaps which of two referenced objects
 * is active.
 */
using NorviMex.Tools.VALSARIO;
using NorviMex.Tools.Localization;
using UnityEngine;

namespace NorviMex.Tools.BasicInteractions
{
    [RequireComponent(typeof(InteractableConfigReferences))]
    public class InteractableConfig : MonoBehaviour
    {
        [HideInInspector]
        [SerializeField]
        protected InteractableConfigReferences _interactableConfigRefs = null;

        [SerializeField]
        protected bool _sleeping = false;
        public bool Sleeping 
        { 
            get 
            { 
                return _sleeping; 
            } 
            set 
            { 
                // Setting Sleeping shows the sleeping object and hides the grabbable one, or the
                // reverse; setting only the field in the inspector applies neither.
                _sleeping = value;
                _interactableConfigRefs?.GrabbableObject?.SetActive(!_sleeping);
                _interactableConfigRefs?.SleepingObject?.SetActive(_sleeping);
            } 
        }

        /// <summary>
        /// States that CheckHand maps to the touch, grab or idle pose pair.
        /// </summary>
        public enum Type_Interact { TOUCH, GRAB, IDLE }

        [Header("Animation", order = 0)]

        [Header("Right hand animations", order = 1)]
        [Tooltip("Animation pose of the right hand when touching this interactable.")]
        [SerializeField] protected ControllerHand.AnimationPose _animationTouchRight = ControllerHand.AnimationPose.Touch;
        [Tooltip("Animation pose of the right hand when grabbing this interactable.")]
        [SerializeField] protected ControllerHand.AnimationPose _animationGrabRight = ControllerHand.AnimationPose.Grab;
        [Tooltip("Animation pose of the right hand when not touching this interactable.")]
        [SerializeField] protected ControllerHand.AnimationPose _animationIdleRight;

        [Header("Left hand animations")]
        [Tooltip("Animation pose of the left hand when touching this interactable.")]
        [SerializeField] protected ControllerHand.AnimationPose _animationTouchLeft = ControllerHand.AnimationPose.Touch;
        [Tooltip("Animation pose of the left hand when grabbing this interactable.")]
        [SerializeField] protected ControllerHand.AnimationPose _animationGrabLeft = ControllerHand.AnimationPose.Grab;
        [Tooltip("Animation pose of the left hand when not touching this interactable.")]
        [SerializeField] protected ControllerHand.AnimationPose _animationIdleLeft;

        [Header("Grab")]
        [Tooltip("Sound made when grabbed.")]
        [SerializeField] protected AudioClip _soundGrab;

        [Header("Tooltip")]
        [Tooltip("If false, the tooltip will not be shown.")]
        [SerializeField] protected bool _visible = true;
        [SerializeField] LanguageCode _tooltipCode;
        public LanguageCode TooltipCode { get { return _tooltipCode; } }

        [Header("Handles")]
        [Tooltip("If true, gizmos of the hands will appear on the handles (not implemented).")]
        [SerializeField] protected bool _handGizmos = true;

        [Header("Model")]
        [Tooltip("Object that will be generated inside the interactable, must have a collider on it for the interactable to work.")]
        [SerializeField] protected GameObject _objectToGenerate;
        public GameObject ObjectToGenerate { get { return _objectToGenerate; } }

        public bool HandGizmos { get { return _handGizmos; } }

        void Awake()
        {
            // Haptics are copied in Awake, before Start subscribes to interaction events.
            SetHaptics();
        }

        void Start()
        {
            // Subscribing happens in Start, so events raised before Start are not handled here.
            _interactableConfigRefs.VALSARIOInteractable.InteractableObjectEnteredSnapDropZone += EnteredSnapZone;
            _interactableConfigRefs.VALSARIOInteractable.InteractableObjectExitedSnapDropZone += ExitSnapZone;
            _interactableConfigRefs.VALSARIOInteractable.InteractableObjectTouched += TouchObject;
            _interactableConfigRefs.VALSARIOInteractable.InteractableObjectUntouched += UnTouchObject;
            _interactableConfigRefs.VALSARIOInteractable.InteractableObjectGrabbed += GrabbedObject;
            _interactableConfigRefs.VALSARIOInteractable.InteractableObjectUngrabbed += UnGrabbedObject;
            _interactableConfigRefs.ContentText.text = _tooltipCode;
            // The tooltip stays hidden until the first touch.
            _interactableConfigRefs.TooltipContainer.SetActive(false);
        }

        private void Reset()
        {
            // Reset runs in the editor when the component is added or reset; RequireComponent
            // makes sure the sibling exists.
            _interactableConfigRefs = GetComponent<InteractableConfigReferences>();
        }

        private void UnGrabbedObject(object sender, VALSARIO.InteractableObjectEventArgs e)
        {
            // Ungrabbing returns the hand to the idle pose, not the touch pose.
            CheckHand(e.interactingObject, Type_Interact.IDLE);
        }

        private void GrabbedObject(object sender, VALSARIO.InteractableObjectEventArgs e)
        {
            if (_soundGrab != null)
                AudioSource.PlayClipAtPoint(_soundGrab, transform.position);
            // Grabbing hides the tooltip that the touch showed.
            ShowTooltip(false);
            CheckHand(e.interactingObject, Type_Interact.GRAB);
        }

        private void UnTouchObject(object sender, VALSARIO.InteractableObjectEventArgs e)
        {
            ShowTooltip(false);
            CheckHand(e.interactingObject, Type_Interact.IDLE);
        }

        private void TouchObject(object sender, VALSARIO.InteractableObjectEventArgs e)
        {
            ShowTooltip(true);
            CheckHand(e.interactingObject, Type_Interact.TOUCH);
        }

        private void ExitSnapZone(object sender, VALSARIO.InteractableObjectEventArgs e)
        {}

        private void EnteredSnapZone(object sender, VALSARIO.InteractableObjectEventArgs e)
        {}

        private void CheckHand(GameObject interactingObject, Type_Interact interactType)
        {
            switch (interactType)
            {
                case Type_Interact.TOUCH:
                    SelectHand(_animationTouchRight, _animationTouchLeft, interactingObject);
                    break;
                case Type_Interact.GRAB:
                    SelectHand(_animationGrabRight, _animationGrabLeft, interactingObject);
                    break;
                case Type_Interact.IDLE:
                    SelectHand(_animationIdleRight, _animationIdleLeft, interactingObject);
                    break;
                // Reached only by a value outside the three members, such as a cast integer.
                default:
                    Debug.Log("Not an interactable");
                    break;
            }
        }

        private void SelectHand(ControllerHand.AnimationPose animationRight, ControllerHand.AnimationPose animationLeft, GameObject interactingObject)
        {
            // Both hands are looked up again on every event; the interacting object is compared
            // with the GameObject of each controller's VALSARIO_InteractTouch child.
            GameObject rightHand = VALSARIO.VALSARIO_SDK_Bridge.GetControllerByHand(VALSARIO.SDK_BaseController.ControllerHand.Right, true).GetComponentInChildren<VALSARIO.VALSARIO_InteractTouch>().gameObject;
            GameObject leftHand = VALSARIO.VALSARIO_SDK_Bridge.GetControllerByHand(VALSARIO.SDK_BaseController.ControllerHand.Left, true).GetComponentInChildren<VALSARIO.VALSARIO_InteractTouch>().gameObject;

            if (interactingObject == rightHand)
            {
                SendSignalToHand(animationRight, ControllerHand.Hand.RIGHT);
            }
            else if (interactingObject == leftHand)
            {
                SendSignalToHand(animationLeft, ControllerHand.Hand.LEFT);
            }
            else
            {
                // Any other interacting object gets no pose update.
                Debug.Log("Interacting object is not a hand");
            }
        }

        private void SendSignalToHand(ControllerHand.AnimationPose _animationType, ControllerHand.Hand _typeHand)
        {
            // The pose and the hand travel together in one OnAnimationUpdate event instead of
            // through a direct call on a hand.
            Get.Event.Trigger(new OnAnimationUpdate(_animationType, _typeHand));
        }

        private void ShowTooltip(bool _showTooltip)
        {
            // _visible gates every show, so a tooltip turned off in the inspector never appears,
            // while hiding always works.
            _interactableConfigRefs.TooltipContainer.SetActive(_visible && _showTooltip);
        }

        private void SetHaptics()
        {
            // Copies the touch, grab and use haptics field by field from the config data to the
            // haptics component; a new haptic field takes effect only if it is also copied here.
            _interactableConfigRefs.InteractableHaptics.strengthOnTouch = _interactableConfigRefs.InteractableConfigData.strengthOnTouch;
            _interactableConfigRefs.InteractableHaptics.durationOnTouch = _interactableConfigRefs.InteractableConfigData.durationOnTouch;
            _interactableConfigRefs.InteractableHaptics.intervalOnTouch = _interactableConfigRefs.InteractableConfigData.intervalOnTouch;

            _interactableConfigRefs.InteractableHaptics.strengthOnGrab = _interactableConfigRefs.InteractableConfigData.strengthOnGrab;
            _interactableConfigRefs.InteractableHaptics.durationOnGrab = _interactableConfigRefs.InteractableConfigData.durationOnGrab;
            _interactableConfigRefs.InteractableHaptics.intervalOnGrab = _interactableConfigRefs.InteractableConfigData.intervalOnGrab;

            _interactableConfigRefs.InteractableHaptics.strengthOnUse = _interactableConfigRefs.InteractableConfigData.strengthOnUse;
            _interactableConfigRefs.InteractableHaptics.durationOnUse = _interactableConfigRefs.InteractableConfigData.durationOnUse;
            _interactableConfigRefs.InteractableHaptics.intervalOnUse = _interactableConfigRefs.InteractableConfigData.intervalOnUse;
        }
    }
}
