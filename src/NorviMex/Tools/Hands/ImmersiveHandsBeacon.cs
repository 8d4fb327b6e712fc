using UnityEngine;

namespace NorviMex.Tools.Hands
{

	/// <summary>
	/// Use ImmersiveHands data when this gameObject spawns
	/// </summary>
	public class ImmersiveHandsBeacon : MonoBehaviour
	{
		[SerializeField]
		protected HandPairData _handPairData;
		[SerializeField]
		protected ShowEnum _show;

		private void Awake()
		{
			NorviMex.Tools.Hands.HandsManager.ModifyLocalPlayerHands(_handPairData);
			NorviMex.Tools.Hands.HandsManager.ShowLocalPlayer(_show, HandSide.Both);
		}
	}
}
