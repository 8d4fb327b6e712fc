/*
 * Keeps this object at the far end of a straight "stick" drawn by a LineRenderer from an anchor
 * transform. The anchor is the serialized transform, one passed in from code, or the left or right
 * controller. Headset, play area and controller transforms are cached from the SDK manager's
 * loaded setup, and the cache is refreshed whenever that setup changes. While toggled on, each
 * frame eases or snaps the object ahead of the anchor and keeps it facing away from the headset. A
 * controller button flips the toggle and recolours the line.
 */
using NorviMex.Tools.VALSARIO;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class BezierStickAttach : MonoBehaviour
    {
        public enum TransformToAttachToEnum { UseSettedTransform, GivenExternally, LeftHand, RightHand }
        [Header("Input Toggle")]
        [SerializeField]
        protected VALSARIO_ControllerEvents.ButtonAlias _toggleButton = VALSARIO_ControllerEvents.ButtonAlias.Menu;
        [SerializeField]
        protected SDK_BaseController.ControllerHand _controllerHandForToggle = SDK_BaseController.ControllerHand.Right;
        [SerializeField]
        protected bool _toggledOn = true;

        [Header("Transform to attach to")]
        [SerializeField]
        protected TransformToAttachToEnum _transformToAttachToEnum;
        [SerializeField]
        protected Transform _settedTransform;
        protected Transform _transformToAttachTo;
        protected Transform _transformGivenExternally;

        [Header("Tweaking")]
        [SerializeField]
        protected float _distanceFromTransformToAttachTo = 1;
        [SerializeField]
        [Range(0, 1)]
        protected float _lerpSpeed = 0.01f;
        [SerializeField]
        [Range(0, 3)]
        protected float _minY = 0.5f;
        [SerializeField]
        [Range(0, 3)]
        protected float _maxY = 2;

        [Header("Renderer")]
        [SerializeField]
        protected LineRenderer _stickRenderer;
        [SerializeField]
        protected Color _stickColorOn;
        [SerializeField]
        protected Color _stickColorOff;

        protected Transform _head;
        protected Transform _playArea;
        protected Transform _leftHand;
        protected Transform _rightHand;

        /// <summary>
        /// Update compares against this last seen source, so changing the enum in the inspector
        /// triggers a refresh without a setter call.
        /// </summary>
        protected TransformToAttachToEnum _previousEnumValue;
        protected VALSARIO_ControllerEvents _controllerEvents;

        private void Start()
        {
            _previousEnumValue = _transformToAttachToEnum;
            if (VALSARIO_SDKManager.ValidInstance())
            {
                // OnEnable already ran before Start, when no controller events were known, so this
                // SetControllerHand call is what first subscribes the toggle; with no setup yet,
                // OnLoadedSetupChanged fills the cache later.
                if (VALSARIO_SDKManager.instance.loadedSetup != null)
                {
                    _head = VALSARIO_SDKManager.instance.loadedSetup.actualHeadset.transform;
                    _playArea = VALSARIO_SDKManager.instance.loadedSetup.actualBoundaries.transform;
                    _leftHand = VALSARIO_SDKManager.instance.loadedSetup.actualLeftController.transform;
                    _rightHand = VALSARIO_SDKManager.instance.loadedSetup.actualRightController.transform;
                    SetControllerHand(_controllerHandForToggle);
                    RefreshTransformToAttachTo();
                }
                VALSARIO_SDKManager.instance.LoadedSetupChanged += OnLoadedSetupChanged;
            }
        }

        private void OnDestroy()
        {
            if (VALSARIO_SDKManager.ValidInstance())
            {
                VALSARIO_SDKManager.instance.LoadedSetupChanged -= OnLoadedSetupChanged;
            }
        }

        private void OnEnable()
        {
            SuscribeToggle();
            _toggledOn = true;
            RefreshStickColor();
            // On the first enable this runs before Start, so only the serialized or externally
            // given transform can resolve here.
            if (_transformToAttachTo == null)
            {
                RefreshTransformToAttachTo();
            }
            // On re-enable the object snaps to the stick end instead of drifting from where it was
            // left; the facing step reads the headset, so this waits until the headset is known.
            if (_transformToAttachTo != null && _head != null)
            {
                GoToEndOfStickInstantaneous();
            }
            _stickRenderer.enabled = true;
        }
        private void OnDisable()
        {
            UnsuscribeToggle();
            _stickRenderer.enabled = false;
        }

        private void Update()
        {
            if (_toggledOn)
            {
                if (_previousEnumValue != _transformToAttachToEnum)
                {
                    RefreshTransformToAttachTo();
                    _previousEnumValue = _transformToAttachToEnum;
                }
                // With no anchor or no headset the object holds still, but the line below is still
                // drawn if an anchor exists.
                if (_transformToAttachTo == null || _head == null)
                {
                    return;
                }
                // Past the stick length plus 3 units the object teleports instead of easing; with
                // the default length of 1, any gap of 4 or more snaps.
                if (Vector3.Distance(_transformToAttachTo.position, transform.position) < _distanceFromTransformToAttachTo + 3)
                {
                    GoToEndOfStick();
                }
                else
                {
                    GoToEndOfStickInstantaneous();
                }
            }
            // This runs even when toggled off, so the line keeps joining the frozen object to the
            // moving anchor.
            if (_transformToAttachTo != null)
            {
                _stickRenderer.SetPositions(new Vector3[] { transform.position, _transformToAttachTo.position });
            }
        }

        public void SetControllerHand(SDK_BaseController.ControllerHand controllerHandForToggle)
        {
            _controllerHandForToggle = controllerHandForToggle;
            // "this != null" is Unity's destroyed-object check; the old subscription must be
            // removed before _controllerEvents is replaced.
            if (this != null && enabled)
            {
                UnsuscribeToggle();
            }
            switch (_controllerHandForToggle)
            {
                case SDK_BaseController.ControllerHand.Left:
                    // The events component is searched for on the hand and its children; a null
                    // hand, or None, leaves no source, so subscribe and unsubscribe do nothing.
                    _controllerEvents = _leftHand == null ? null : _leftHand.GetComponentInChildren<VALSARIO_ControllerEvents>();
                    break;
                case SDK_BaseController.ControllerHand.Right:
                    _controllerEvents = _rightHand == null ? null : _rightHand.GetComponentInChildren<VALSARIO_ControllerEvents>();
                    break;
                case SDK_BaseController.ControllerHand.None:
                    _controllerEvents = null;
                    break;
            }
            if (this != null && enabled)
            {
                SuscribeToggle();
            }
        }

        public void SetToggleButtonAlias(VALSARIO_ControllerEvents.ButtonAlias toggleButton)
        {
            // The unsubscribe must use the old alias, so it runs before _toggleButton changes.
            if (this != null && enabled)
            {
                UnsuscribeToggle();
            }
            _toggleButton = toggleButton;
            if (this != null && enabled)
            {
                SuscribeToggle();
            }
        }

        public void SetTypeOfTransformToAttachTo(TransformToAttachToEnum transformToAttachToEnum)
        {
            _transformToAttachToEnum = transformToAttachToEnum;
            RefreshTransformToAttachTo();
        }

        public void SetTransformGivenExternally(Transform transformGivenExternally)
        {
            _transformGivenExternally = transformGivenExternally;
            RefreshTransformToAttachTo();
        }

        protected void OnLoadedSetupChanged(VALSARIO_SDKManager sender, VALSARIO_SDKManager.LoadedSetupChangeEventArgs e)
        {
            // A null current setup clears every cached transform, and Update stops moving the
            // object until a new setup arrives.
            if (e.currentSetup != null)
            {
                _head = e.currentSetup.actualHeadset.transform;
                _playArea = e.currentSetup.actualBoundaries.transform;
                _leftHand = e.currentSetup.actualLeftController.transform;
                _rightHand = e.currentSetup.actualRightController.transform;
            }
            else
            {
                _head = null;
                _playArea = null;
                _leftHand = null;
                _rightHand = null;
            }
            SetControllerHand(_controllerHandForToggle);
            RefreshTransformToAttachTo();
        }

        protected void OnToggleButtonPressed(object sender, ControllerInteractionEventArgs e)
        {
            // Each button event flips the state; while off, Update stops repositioning and the
            // line uses _stickColorOff.
            _toggledOn = !_toggledOn;
            RefreshStickColor();
        }

        protected void RefreshStickColor()
        {
            _stickRenderer.startColor = _toggledOn ? _stickColorOn : _stickColorOff;
            _stickRenderer.endColor = _toggledOn ? _stickColorOn : _stickColorOff;
        }

        protected void SuscribeToggle()
        {
            if (_controllerEvents != null)
            {
                _controllerEvents.SubscribeToButtonAliasEvent(_toggleButton, true, OnToggleButtonPressed);
            }
        }

        protected void UnsuscribeToggle()
        {
            if (_controllerEvents != null)
            {
                _controllerEvents.UnsubscribeToButtonAliasEvent(_toggleButton, true, OnToggleButtonPressed);
            }
        }

        protected void GoToEndOfStick()
        {
            Vector3 headPosition = _head.position;
            Vector3 areaPosition = _playArea.position;
            // The object eases toward the stick end and then only its height is clamped to the
            // play-area band.
            Vector3 finalPosition = Vector3.Lerp(transform.position, _transformToAttachTo.position + (_transformToAttachTo.forward * _distanceFromTransformToAttachTo), _lerpSpeed);
            finalPosition.y = Mathf.Clamp(finalPosition.y, areaPosition.y + _minY, areaPosition.y + _maxY);
            transform.position = finalPosition;
            // The object looks at the point mirrored through itself from the headset, so forward
            // points away from the head; for example, head (0,0,0) and object (0,0,2) make it look
            // at (0,0,4).
            transform.LookAt(transform.position - (headPosition - transform.position));
        }

        protected void GoToEndOfStickInstantaneous()
        {
            Vector3 headPosition = _head.position;
            // Unlike the eased version, this does not clamp the height, and it updates the line at
            // once so it matches on the same frame.
            transform.position = _transformToAttachTo.position + (_transformToAttachTo.forward * _distanceFromTransformToAttachTo);
            transform.LookAt(transform.position - (headPosition - transform.position));
            _stickRenderer.SetPositions(new Vector3[] { transform.position, _transformToAttachTo.position });
        }

        protected void RefreshTransformToAttachTo()
        {
            switch (_transformToAttachToEnum)
            {
                case TransformToAttachToEnum.UseSettedTransform:
                    _transformToAttachTo = _settedTransform;
                    break;
                case TransformToAttachToEnum.GivenExternally:
                    _transformToAttachTo = _transformGivenExternally;
                    break;
                case TransformToAttachToEnum.LeftHand:
                    _transformToAttachTo = _leftHand;
                    break;
                case TransformToAttachToEnum.RightHand:
                    _transformToAttachTo = _rightHand;
                    break;
            }
        }
    }
}
