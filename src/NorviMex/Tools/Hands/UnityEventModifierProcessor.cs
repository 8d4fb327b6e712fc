using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.Hands
{
	public class UnityEventModifierProcessor : ModifierProcessor
	{
		/// <summary>
		/// Called when a modifier is applied
		/// </summary>
		public UnityEvent OnProcessed = new UnityEvent();

		public override void DoProcessus()
		{
			OnProcessed?.Invoke();
		}
	}
}
