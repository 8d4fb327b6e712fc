using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.Hands
{
	/// <summary>
	/// Process using a list of modifier 
	/// </summary>
	public abstract class ModifierProcessor : MonoBehaviour
	{
		/// <summary>
		/// Called to do the processus
		/// </summary>
		public abstract void DoProcessus();
	}
}
