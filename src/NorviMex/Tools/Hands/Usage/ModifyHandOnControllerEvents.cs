/*
 * Applies a hand data asset to the local player's hand on this controller's side whenever the
 * chosen button event fires. It also applies the asset once on enable if the button is already in
 * the listened state.
 */
using UnityEngine;
using NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.Hands.Usage
{
	/// <summary>
	/// Modify hand from a specified scriptable object when button contained in an VALSARIO_ContollerEvents
	/// </summary>
	public class ModifyHandOnControllerEvents : MonoBehaviour
	{
		[SerializeField]
		protected VALSARIO_ControllerEvents _controllerEvents;
		[SerializeField]
		protected VALSARIO_ControllerEvents.ButtonAlias _buttonToListen;
		[SerializeField]
		protected bool _listenToButtonPress = true;

		[SerializeField]
		protected HandDataSO _handData;

		protected VALSARIO_ControllerReference _controllerReference;

		private void Awake()
		{
			if (_controllerEvents != null)
			{
				_controllerReference = VALSARIO_ControllerReference.GetControllerReference(_controllerEvents.gameObject);
				_controllerEvents.SubscribeToButtonAliasEvent(_buttonToListen, _listenToButtonPress, OnButtonEvent);
			}
		}
		private void OnDestroy()
		{
			if(_controllerEvents != null)
			{
				_controllerEvents.UnsubscribeToButtonAliasEvent(_buttonToListen, _listenToButtonPress, OnButtonEvent);
			}
		}

		private void Reset()
		{
			_controllerEvents = GetComponentInParent<VALSARIO_ControllerEvents>(true);
		}

		private void OnEnable()
		{
			if (_controllerEvents == null) { return; }

			// This fires when the button's current state equals _listenToButtonPress; for example,
			// with the flag false it fires when the button is not held.
			if (_controllerEvents.IsButtonPressed(_buttonToListen) == _listenToButtonPress)
				ModifyHand();
		}

		protected void ModifyHand()
		{
			// The reference resolved in Awake can lack a hand side, so it is resolved again here
			// before use.
			if (_controllerReference.hand == SDK_BaseController.ControllerHand.None)
				_controllerReference = VALSARIO_ControllerReference.GetControllerReference(_controllerEvents.gameObject);

			var side = HandsManager.GetHandSideFromControllerReference(_controllerReference, this);
			// If the local player's controller is not registered yet, HandsManager queues the
			// change until it is.
			if (side != null)
				HandsManager.ModifyLocalPlayerHand(_handData, side.Value);
		}

		protected void OnButtonEvent(object sender, ControllerInteractionEventArgs e)
		{
			ModifyHand();
		}
	}
}
