/*
 * Switches the local player's hand data for the pointer's controller between two assets as the
 * pointer's activation button is pressed and released. Awake caches the controller reference and
 * subscribes to the button events. OnEnable applies the asset that matches whether the pointer is
 * active right now. ModifyHand resolves the hand side through HandsManager before applying.
 */
using UnityEngine;

namespace NorviMex.Tools.Hands.Usage
{
    public class ModifyHandOnPointer : MonoBehaviour
    {
        [SerializeField] protected VALSARIO.VALSARIO_Pointer _pointer;
        [SerializeField] protected HandDataSO _activatedPointerHandData;
        [SerializeField] protected HandDataSO _deactivatedPointerHandData;

        protected VALSARIO.VALSARIO_ControllerReference _controllerReference;
        protected HandsController.HandReferences _handReferences;

        #region Monobehaviour Methods.
        private void Awake()
        {
            if (_pointer != null)
            {
                // Cached here; ModifyHand looks it up again when it is missing or its hand is not
                // yet known.
                _controllerReference = VALSARIO.VALSARIO_ControllerReference.GetControllerReference(_pointer.gameObject);

                _pointer.ActivationButtonPressed += OnActivationButtonPressed;
                _pointer.ActivationButtonReleased += OnActivationButtonReleased;
            }
        }

        private void OnDestroy()
        {
            if (_pointer != null)
            {
                _pointer.ActivationButtonPressed -= OnActivationButtonPressed;
                _pointer.ActivationButtonReleased -= OnActivationButtonReleased;
            }
        }

        private void Reset()
        {
            _pointer = GetComponentInParent<VALSARIO.VALSARIO_Pointer>(true);
        }

        /// <summary>
        /// Brings the hand in line with the pointer's current state whenever this behaviour is
        /// enabled.
        /// </summary>
        private void OnEnable()
        {
            if (_pointer == null)
            {
                return;
            }

            if (_pointer.IsPointerActive())
            {
                ModifyHand(_activatedPointerHandData);
            }
            else
            {
                ModifyHand(_deactivatedPointerHandData);
            }
        }
        #endregion

        #region Methods.
        /// <summary>
        /// The refreshed reference is used even if its hand is still unknown; nothing is applied
        /// unless HandsManager returns a side for it.
        /// </summary>
        protected void ModifyHand(HandDataSO handData)
        {
            if (_controllerReference == null || _controllerReference.hand == VALSARIO.SDK_BaseController.ControllerHand.None)
            {
                _controllerReference = VALSARIO.VALSARIO_ControllerReference.GetControllerReference(_pointer.gameObject);
            }

            HandSide? handSide = HandsManager.GetHandSideFromControllerReference(_controllerReference, this);
            if (handSide.HasValue)
            {
                HandsManager.ModifyLocalPlayerHand(handData, handSide.Value);
            }
        }
        #endregion

        #region Event Methods.
        /// <summary>
        /// These handlers are not gated by enabled, so they apply whether or not this behaviour is
        /// enabled.
        /// </summary>
        protected void OnActivationButtonPressed(object sender, VALSARIO.ControllerInteractionEventArgs e)
        {
            ModifyHand(_activatedPointerHandData);
        }

        protected void OnActivationButtonReleased(object sender, VALSARIO.ControllerInteractionEventArgs e)
        {
            ModifyHand(_deactivatedPointerHandData);
        }
        #endregion
    }
}
