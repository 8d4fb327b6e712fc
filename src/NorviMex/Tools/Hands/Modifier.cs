using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.Hands
{
	[CreateAssetMenu(menuName = "Tools/Hands/Modifier", fileName = "Modifier")]
	public class Modifier : ScriptableObject
	{
		/// <summary>
		/// Get all modifiers contained in the modifier
		/// </summary>
		/// <returns></returns>
		public virtual List<Modifier> GetModifiers()
		{
			return new List<Modifier>() { this };
		}

		/// <summary>
		/// Is this modifier a group
		/// </summary>
		/// <returns></returns>
		public virtual bool IsGroup()
		{
			return false;
		}
	}
}
