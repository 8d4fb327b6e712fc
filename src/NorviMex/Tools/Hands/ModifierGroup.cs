using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.Hands
{
	[CreateAssetMenu(menuName = "Tools/Hands/ModifierGroup", fileName = "ModifierGroup")]
	public class ModifierGroup : Modifier
	{
		/// <summary>
		/// Modifiers that will be added by the group modifier
		/// </summary>
		public List<Modifier> modifiers = new List<Modifier>();

		/// <summary>
		/// Get all modifiers contained in the modifier
		/// </summary>
		/// <returns></returns>
		public override List<Modifier> GetModifiers()
		{
			return new List<Modifier>(modifiers);
		}

		/// <summary>
		/// Is this modifier a group
		/// </summary>
		/// <returns></returns>
		public override bool IsGroup()
		{
			return true;
		}
	}
}
