/*
 * Applies hand data to the local player when a chosen interaction type fires on one interactable
 * object. A pair asset, if set, is applied to both hands first. Per-hand assets are applied after
 * it, so they take over for the hand they target. The interacting hand's side comes from the
 * controller that caused the event, and the other hand is the opposite side. Each change can
 * optionally switch the changed hands to show hands.
 */
using UnityEngine;
using VALSARIO = NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.Hands.Usage
{
    public class ModifyHandsOnInteractableObjectInteraction : MonoBehaviour
    {
        [Tooltip("Interactable Object to listen to.")]
        [SerializeField] protected VALSARIO.VALSARIO_InteractableObject _interactableObject;

        [Tooltip("Apply modifications on both hands if not null.")]
        [SerializeField] protected HandPairData _handPairData;

        [Tooltip("Apply modifications on interacting hand if not null. This is used after Hand Pair Data.")]
        [SerializeField] protected HandDataSO _interactingHandData;
        [Tooltip("Apply modifications on the other hand if not null. This is used after Hand Pair Data.")]
        [SerializeField] protected HandDataSO _otherHandData;

        [Tooltip("Interaction type to listen to from Interactable Object.")]
        [SerializeField] protected VALSARIO.VALSARIO_InteractableObject.InteractionType _interactionType = VALSARIO.VALSARIO_InteractableObject.InteractionType.OnPressed;

        [Tooltip("If true, hands that are modified (both if Hand Pair Data) will be shown afterward. Usefull if going from controller/nothing to new hands.")]
        [SerializeField] protected bool _showModifiedHands;

        #region Monobehaviour Methods.
        private void Awake()
        {
            if (_interactableObject != null)
            {
                // OnDestroy unsubscribes with the same _interactionType, so both calls must see
                // the same value for the handler to be removed.
                _interactableObject.SubscribeToInteractionEvent(_interactionType, OnInteractionDone);
            }
        }

        private void OnDestroy()
        {
            if (_interactableObject != null)
            {
                _interactableObject.UnsubscribeFromInteractionEvent(_interactionType, OnInteractionDone);
            }
        }

        private void Reset()
        {
            _interactableObject = GetComponentInParent<VALSARIO.VALSARIO_InteractableObject>(true);
        }
        #endregion

        #region Methods.
        protected void OnInteractionDone(object sender, VALSARIO.InteractableObjectEventArgs e)
        {
            // Applied before the per-hand assets below, so those assets win for the hands they
            // modify.
            if (_handPairData != null)
            {
                HandsManager.ModifyLocalPlayerHands(_handPairData);
                if (_showModifiedHands)
                {
                    HandsManager.ShowLocalPlayer(ShowEnum.Hand, HandSide.Both);
                }
            }

            // The interacting controller is only resolved when a per-hand asset is set; if
            // HandsManager gives no side for it, neither per-hand asset is applied.
            if (_interactingHandData != null || _otherHandData != null)
            {
                VALSARIO.VALSARIO_ControllerReference controllerReference = VALSARIO.VALSARIO_ControllerReference.GetControllerReference(e.interactingObject);

                HandSide? handSide = HandsManager.GetHandSideFromControllerReference(controllerReference, this);
                if (handSide.HasValue)
                {
                    if (_interactingHandData != null)
                    {
                        HandsManager.ModifyLocalPlayerHand(_interactingHandData, handSide.Value);
                        if (_showModifiedHands)
                        {
                            HandsManager.ShowLocalPlayer(ShowEnum.Hand, handSide.Value);
                        }
                    }

                    if (_otherHandData != null)
                    {
                        // Left maps to Right, and any other side maps to Left; for example, an
                        // interaction by the right controller applies _otherHandData to the left
                        // hand.
                        HandSide otherHandSide = handSide.Value == HandSide.Left ? HandSide.Right : HandSide.Left;

                        HandsManager.ModifyLocalPlayerHand(_otherHandData, otherHandSide);
                        if (_showModifiedHands)
                        {
                            HandsManager.ShowLocalPlayer(ShowEnum.Hand, otherHandSide);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
