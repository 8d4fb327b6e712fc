/*
 * Switches one controller between showing the hand and showing the controller as it starts and
 * stops touching interactable objects. A counter is kept from the touch events: going from zero to
 * one touch shows the hand, and dropping back to zero shows the controller. OnEnable shows
 * whichever one matches the current count. Both display methods first check the local player's
 * left-hand ID against an optional whitelist, then resolve the hand side through HandsManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.Hands.Usage
{
    public class ShowHandsOnTouch : MonoBehaviour
    {
        [Tooltip("List of the hand IDs for which this script is working, script works on all hands if this list is empty. Hand ID is in the root of the hand prefab, with the script AdditionalHandInfo.")]
        [SerializeField] protected List<int> _handIDWhitelist = new List<int>();

        [SerializeField] protected VALSARIO.VALSARIO_InteractTouch _interactTouch;

        /// <summary>
        /// Counts overlapping touches so that only the first touch shows the hand and only the last
        /// untouch shows the controller; for example, touching A and B gives 2, and then untouching
        /// A gives 1 and changes nothing.
        /// </summary>
        protected int _touchCount = 0;
        protected VALSARIO.VALSARIO_ControllerReference _controllerReference;

        #region Monobehaviour Methods.
        private void Awake()
        {
            if (_interactTouch != null)
            {
                // Cached once; the display methods look it up again while its hand is unknown.
                _controllerReference = VALSARIO.VALSARIO_ControllerReference.GetControllerReference(_interactTouch.gameObject);
                _interactTouch.ControllerStartTouchInteractableObject += OnStartTouchInteractableObject;
                _interactTouch.ControllerStartUntouchInteractableObject += OnStartUntouchInteractableObject;
            }
        }

        private void OnDestroy()
        {
            if (_interactTouch != null)
            {
                _interactTouch.ControllerStartTouchInteractableObject -= OnStartTouchInteractableObject;
                _interactTouch.ControllerStartUntouchInteractableObject -= OnStartUntouchInteractableObject;
            }
        }

        private void Reset()
        {
            _interactTouch = GetComponentInParent<VALSARIO.VALSARIO_InteractTouch>(true);
        }

        /// <summary>
        /// Syncs with the count, because touch events received while disabled change the count
        /// without changing what is shown.
        /// </summary>
        private void OnEnable()
        {
            if (_interactTouch == null)
            {
                return;
            }

            if (_touchCount == 0)
            {
                ShowController();
            }
            else
            {
                ShowHand();
            }
        }
        #endregion

        #region Methods.
        protected void ShowHand()
        {
            int leftHandID = HandsManager.GetLocalPlayerLeftHandID();
            if (_handIDWhitelist.Count > 0 && !_handIDWhitelist.Contains(leftHandID))
            {
                return;
            }

            // A reference without a known hand is looked up again before HandsManager is asked for
            // the side.
            if (_controllerReference.hand == VALSARIO.SDK_BaseController.ControllerHand.None)
            {
                _controllerReference = VALSARIO.VALSARIO_ControllerReference.GetControllerReference(_interactTouch.gameObject);
            }

            HandSide? handSide = HandsManager.GetHandSideFromControllerReference(_controllerReference, this);
            if (handSide.HasValue)
            {
                HandsManager.ShowLocalPlayer(ShowEnum.Hand, handSide.Value);
            }
        }

        protected void ShowController()
        {
            int leftHandID = HandsManager.GetLocalPlayerLeftHandID();
            if (_handIDWhitelist.Count > 0 && !_handIDWhitelist.Contains(leftHandID))
            {
                return;
            }

            if (_controllerReference.hand == VALSARIO.SDK_BaseController.ControllerHand.None)
            {
                _controllerReference = VALSARIO.VALSARIO_ControllerReference.GetControllerReference(_interactTouch.gameObject);
            }

            HandSide? handSide = HandsManager.GetHandSideFromControllerReference(_controllerReference, this);
            if (handSide.HasValue)
            {
                HandsManager.ShowLocalPlayer(ShowEnum.Controller, handSide.Value);
            }
        }
        #endregion

        #region Event Methods.
        protected void OnStartTouchInteractableObject(object sender, VALSARIO.ObjectInteractEventArgs e)
        {
            _touchCount++;
            // Counting continues while disabled, so OnEnable can later show the right thing.
            if (enabled && _touchCount == 1)
            {
                ShowHand();
            }
        }

        protected void OnStartUntouchInteractableObject(object sender, VALSARIO.ObjectInteractEventArgs e)
        {
            _touchCount--;
            if (enabled && _touchCount == 0)
            {
                ShowController();
            }
        }
        #endregion
    }
}
