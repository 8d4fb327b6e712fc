using System.Collections.Generic;
using NorviMex.Tools.VALSARIO;

using UnityEngine;

namespace NorviMex.Tools.Hands
{

	/// <summary>
	/// Manages hand references
	/// </summary>
	public static class HandsManager
	{
		/// <summary>
		/// Adds a HandsController to the manager
		/// </summary>
		/// <param name="handsController"></param>
		public static void AddHandsController(HandsController handsController)
		{
			if (handsController == null) { return; }

			int id = handsController.Identifier;

			if (id < 0)
				_localController = handsController;
			else
			{
				if (_networkControllers.ContainsKey(id))
				{
					// Check if the returned controller has a valid game object first, otherwise no need to destroy
					HandsController resultedData = _networkControllers[id];
					if (resultedData != null && resultedData.gameObject != null)
						GameObject.Destroy(resultedData.gameObject);
					_networkControllers[id] = handsController;
				}
				else
					_networkControllers.Add(id, handsController);
			}

			TryExecutePendingCommands();
		}

		/// <summary>
		/// Removes a HandsController from the manager
		/// </summary>
		/// <param name="handsController"></param>
		public static void RemoveHandsController(HandsController handsController)
		{
			if (handsController == null) { return; }

			RemoveHandsController(handsController.Identifier);
		}

		/// <summary>
		/// Removes a HandsController from the manager
		/// </summary>
		/// <param name="handsController"></param>
		public static void RemoveHandsController(int identifier)
		{
			if (identifier < 0)
				_localController = null;
			else
			{
				if (_networkControllers.ContainsKey(identifier))
					_networkControllers.Remove(identifier);
			}
		}

		/// <summary>
		/// Get an hand controller at a specified identifier in the manager
		/// </summary>
		/// <param name="identifier"></param>
		/// <returns></returns>
		public static HandsController GetHandsController(int identifier)
		{
			if (identifier < 0) { return _localController; }
			return _networkControllers.GetValueOrDefault(identifier, null);
		}

		/// <summary>
		/// Helper method to get the left HandReferences of the local player
		/// </summary>
		/// <returns></returns>
		public static HandsController.HandReferences GetLocalPlayerLeftHandReferences()
		{
			return GetLeftHandReferences(-1);
		}

		/// <summary>
		/// Helper method to get the right HandReferences of the local player
		/// </summary>
		/// <returns></returns>
		public static HandsController.HandReferences GetLocalPlayerRightHandReferences()
		{
			return GetRightHandReferences(-1);
		}

		/// <summary>
		/// Helper method to get the left hand identifier of the local player
		/// </summary>
		/// <returns></returns>
		public static int GetLocalPlayerLeftHandID()
		{
			return GetLeftHandID(-1);
		}

		/// <summary>
		/// Helper method to get the right hand identifier of the local player
		/// </summary>
		/// <returns></returns>
		public static int GetLocalPlayerRightHandID()
		{
			return GetRightHandID(-1);
		}

		/// <summary>
		/// Helper method to show the shown object of the local player's hands
		/// </summary>
		public static void ShowLocalPlayer(ShowEnum show, HandSide handSide = HandSide.Both)
		{
			Show(-1, show, handSide);
		}

		/// <summary>
		/// Helper method to modify both hands of the local player at once
		/// </summary>
		/// <param name="data"></param>
		public static void ModifyLocalPlayerHands(HandPairData data)
		{
			ModifyHands(-1, data);
		}

		/// <summary>
		/// Helper method to modify a hand of the local player
		/// </summary>
		/// <param name="data"></param>
		public static void ModifyLocalPlayerHand(HandDataSO dataSO, HandSide handSide = HandSide.Both)
		{
			ModifyHand(-1, dataSO, handSide);
		}

		/// <summary>
		/// Helper method to modify a hand of the local player from a HandData
		/// </summary>
		/// <param name="data"></param>
		/// <param name="handSide"></param>
		public static void ModifyLocalPlayerHand(HandData data, HandSide handSide = HandSide.Both)
		{
			ModifyHand(-1, data, handSide);
		}

		/// <summary>
		/// Get HandSide from ControllerReference
		/// </summary>
		/// <param name="controllerReference"></param>
		/// <param name="sender"></param>
		/// <returns></returns>
		public static HandSide? GetHandSideFromControllerReference(VALSARIO_ControllerReference controllerReference, UnityEngine.Object sender = null)
		{
			if (controllerReference.hand == SDK_BaseController.ControllerHand.Left)
			{
				return HandSide.Left;
			}
			else if (controllerReference.hand == SDK_BaseController.ControllerHand.Right)
			{
				return HandSide.Right;
			}
			else
			{
				Debug.LogError("No hand type referenced in interacting hand", sender);
			}

			return null;
		}

		public static HandsController.HandReferences GetLeftHandReferences(int identifier)
		{
			HandsController handsController = GetHandsController(identifier);
			if (handsController != null) { return handsController.LeftHandReferences; }
			return null;
		}
		public static HandsController.HandReferences GetRightHandReferences(int identifier)
		{
			HandsController handsController = GetHandsController(identifier);
			if (handsController != null) { return handsController.RightHandReferences; }
			return null;
		}
		public static int GetLeftHandID(int identifier)
		{
			HandsController handsController = GetHandsController(identifier);
			if (handsController != null) { return handsController.GetLeftHandID(); }
			return -1;
		}
		public static int GetRightHandID(int identifier)
		{
			HandsController handsController = GetHandsController(identifier);
			if (handsController != null) { return handsController.GetRightHandID(); }
			return -1;
		}
		public static void Show(int identifier, ShowEnum show, HandSide handSide = HandSide.Both)
		{
			var handController = GetHandsController(identifier);
			if (handController != null)
				handController.Show(show, handSide);
			else
				AddCommand(identifier, show, handSide);
		}
		public static void ModifyHands(int identifier, HandPairData data)
		{
			if (data == null) { return; }

			var controller = GetHandsController(identifier);
			if (controller != null)
				controller.ModifyAll(data);
			else
			{
				if (data.leftData != null)
					AddCommand(identifier, data.leftData.data, HandSide.Left);
				if (data.rightData != null)
					AddCommand(identifier, data.rightData.data, HandSide.Right);
			}
		}
		public static void ModifyHand(int identifier, HandDataSO dataSO, HandSide handSide = HandSide.Both)
		{
			if (dataSO != null)
				ModifyHand(identifier, dataSO.data, handSide);
		}
		public static void ModifyHand(int identifier, HandData data, HandSide handSide = HandSide.Both)
		{
			var controller = GetHandsController(identifier);
			if (controller != null)
				controller.ModifyAll(data, handSide);
			else
				AddCommand(identifier, data, handSide);
		}

		/// <summary>
		/// Modify all data on a specific hand controller
		/// </summary>
		/// <param name="controller"></param>
		/// <param name="data"></param>
		/// <param name="handSide"></param>
		public static void ModifyHand(HandsController controller, HandData data, HandSide handSide = HandSide.Both)
		{
			if (controller != null)
				controller.ModifyAll(data, handSide);
		}

		// Private methods

		//the local controller, used for the local player only
		static HandsController _localController = null;
		//network controllers, used for other players
		static Dictionary<int, HandsController> _networkControllers = new Dictionary<int, HandsController>();
		//commands to try to execute each time a hand controller is added
		static List<HandCommand> _handCommands = new List<HandCommand>();
		struct HandCommand
		{
			public int identifier;
			public HandData? data;
			public ShowEnum? show;
			public HandSide handSide;
		}

		static void AddCommand(int identifier, HandData? data, HandSide handSide = HandSide.Both)
		{
			AddCommand(identifier, data, null, handSide);
		}
		static void AddCommand(int identifier, ShowEnum? show, HandSide handSide = HandSide.Both)
		{
			AddCommand(identifier, null, show, handSide);
		}
		static void AddCommand(int identifier, HandData? data, ShowEnum? show = null, HandSide handSide = HandSide.Both)
		{
			_handCommands.Add(new HandCommand()
			{
				identifier = identifier,
				data = data,
				show = show,
				handSide = handSide
			});
		}
		static void TryExecutePendingCommands()
		{
			int count = _handCommands.Count;
			for (int i = 0; i < count; i++)
			{
				var command = _handCommands[i];
				var controller = GetHandsController(command.identifier);
				if (controller != null)
				{
					if (command.data.HasValue)
						controller.ModifyAll(command.data.Value, command.handSide);
					if (command.show.HasValue)
						controller.Show(command.show.Value, command.handSide);
					
					_handCommands.RemoveAt(i);
					i--;
					count--;
				}
			}
		}
	}
}
