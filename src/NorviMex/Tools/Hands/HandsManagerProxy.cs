using UnityEngine;

namespace NorviMex.Tools.Hands
{
	/// <summary>
	/// Proxy to access HandsManager methods from UnityEvents
	/// </summary>
	public class HandsManagerProxy : MonoBehaviour
	{
		/// <summary>
		/// Wrapper for HandsManager.ShowLocalPlayer
		/// </summary>
		/// <param name="show"></param>
		public void ShowBoth(ShowEnum show)
		{
			HandsManager.ShowLocalPlayer(show, HandSide.Both);
		}

		/// <summary>
		/// Wrapper for HandsManager.ShowLocalPlayer
		/// </summary>
		/// <param name="show"></param>
		public void ShowLeft(ShowEnum show)
		{
			HandsManager.ShowLocalPlayer(show, HandSide.Left);
		}

		/// <summary>
		/// Wrapper for HandsManager.ShowLocalPlayer
		/// </summary>
		/// <param name="show"></param>
		public void ShowRight(ShowEnum show)
		{
			HandsManager.ShowLocalPlayer(show, HandSide.Right);
		}

		/// <summary>
		/// Wrapper for HandsManager.ModifyLocalPlayerHands
		/// </summary>
		/// <param name="data"></param>
		public void ModifyBothHands(HandPairData data)
		{
			HandsManager.ModifyLocalPlayerHands(data);
		}

		/// <summary>
		/// Wrapper for HandsManager.ModifyLocalPlayerHand()
		/// </summary>
		/// <param name="data"></param>
		public void ModifyBothHands(HandDataSO data)
		{
			HandsManager.ModifyLocalPlayerHand(data);
		}

		/// <summary>
		/// Wrapper for HandsManager.ModifyLocalPlayerHand(dataSO, HandSide.Left)
		/// </summary>
		/// <param name="data"></param>
		public void ModifyLeftHand(HandDataSO data)
		{
			HandsManager.ModifyLocalPlayerHand(data, HandSide.Left);
		}

		/// <summary>
		/// Wrapper for HandsManager.ModifyLocalPlayerHand(dataSO, HandSide.Right)
		/// </summary>
		/// <param name="data"></param>
		public void ModifyRightHand(HandDataSO data)
		{
			HandsManager.ModifyLocalPlayerHand(data, HandSide.Right);
		}
	}
}
