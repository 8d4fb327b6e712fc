using UnityEngine;
using NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.Hands.Usage
{
	/// <summary>
	/// Base class for overriding usage of hand data
	/// </summary>
	public abstract class BaseOverrideModifyHandOnInteraction : MonoBehaviour
	{
		[SerializeField]
		protected HandDataSO _override;

		public HandDataSO Override { get { return _override; } }
		
	}
}
