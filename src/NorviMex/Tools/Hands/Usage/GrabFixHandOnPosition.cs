/*
 * Holds the local player's hand at a fixed pose while this object is grabbed. Grab events from the
 * interactable pick the hand side, store the hand root's parent transform with its current local
 * pose, and choose the matching fixed transform. LateUpdate then copies that transform's world
 * position and rotation onto the hand every frame. Ungrabbing or disabling restores the stored
 * local pose.
 */
using UnityEngine;
using NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.Hands.Usage
{
	/// <summary>
	/// Fix the hand to position when the object is grabbed
	/// </summary>
	public class GrabFixHandOnPosition : MonoBehaviour
	{
		[SerializeField]
		protected VALSARIO_InteractableObject _interactableObject = null;
		[SerializeField]
		protected Transform _leftFixedHandTransform;
		[SerializeField]
		protected Transform _rightFixedHandTransform;

        /// <summary>
        /// The local pose, not the world pose, is stored, so the hand returns to its place relative
        /// to its parent even after the player has moved.
        /// </summary>
        protected Vector3 _originalHandLocalPosition = Vector3.zero;
        protected Quaternion _originalHandLocalRotation = Quaternion.identity;

		protected Transform _fixedHandTransform;
		/// <summary>
		/// This is the parent of the hand root, not the root itself; null means no hand is being
		/// held.
		/// </summary>
		protected Transform _grabbingHand;

		private void OnEnable()
		{
			if (_interactableObject != null)
			{
				// Subscribing in OnEnable and unsubscribing in OnDisable keeps the handlers from
				// being added twice when the component is toggled.
				_interactableObject.InteractableObjectGrabbed += OnGrabbedObject;
				_interactableObject.InteractableObjectUngrabbed += OnUngrabbedObject;
			}
		}
		private void OnDisable()
		{
			if (_interactableObject != null)
			{
				_interactableObject.InteractableObjectGrabbed -= OnGrabbedObject;
				_interactableObject.InteractableObjectUngrabbed -= OnUngrabbedObject;
			}
			// The hand is put back where it was; LateUpdate holds it again if re-enabled while grabbed.
			if (_grabbingHand != null)
			{
				_grabbingHand.localPosition = _originalHandLocalPosition;
				_grabbingHand.localRotation = _originalHandLocalRotation;
			}
		}

		/// <summary>
		/// LateUpdate runs after every Update, so the fixed pose is written after other Update code
		/// has moved the hand that frame.
		/// </summary>
		private void LateUpdate()
		{
			if (_grabbingHand != null && _fixedHandTransform != null)
			{
				_grabbingHand.position = _fixedHandTransform.position;
				_grabbingHand.rotation = _fixedHandTransform.rotation;
			}
		}

		void OnGrabbedObject(object sender, InteractableObjectEventArgs e)
		{
			SelectHand(e.interactingObject, true);
		}
		void OnUngrabbedObject(object sender, InteractableObjectEventArgs e)
		{
			SelectHand(e.interactingObject, false);
		}
		void SelectHand(GameObject interactingObject, bool grabbing)
		{
			// The side comes from the interacting controller. If that controller is neither left
			// nor right, an error is logged and nothing changes.
			var hand = HandsManager.GetHandSideFromControllerReference(VALSARIO_ControllerReference.GetControllerReference(interactingObject), this);
			if (hand.HasValue)
			{
				if (hand.Value == HandSide.Right)
				{
					if (grabbing)
					{
						_fixedHandTransform = _rightFixedHandTransform;
						_grabbingHand = HandsManager.GetLocalPlayerRightHandReferences().handRoot.transform.parent;
						_originalHandLocalPosition = _grabbingHand.localPosition;
						_originalHandLocalRotation = _grabbingHand.localRotation;
                    }
					else if (_grabbingHand != null)
					{
                        _grabbingHand.localPosition = _originalHandLocalPosition;
                        _grabbingHand.localRotation = _originalHandLocalRotation;
						_grabbingHand = null;
					}
				}
				else if (hand.Value == HandSide.Left)
				{
					if (grabbing)
					{
						_fixedHandTransform = _leftFixedHandTransform;
						_grabbingHand = HandsManager.GetLocalPlayerLeftHandReferences().handRoot.transform.parent;
						_originalHandLocalPosition = _grabbingHand.localPosition;
						_originalHandLocalRotation = _grabbingHand.localRotation;
					}
					else if (_grabbingHand != null)
					{
						_grabbingHand.localPosition = _originalHandLocalPosition;
						_grabbingHand.localRotation = _originalHandLocalRotation;
						_grabbingHand = null;
					}
				}
			}
		}
	}
}
