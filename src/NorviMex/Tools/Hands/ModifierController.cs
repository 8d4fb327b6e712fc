using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace NorviMex.Tools.Hands
{
	/// <summary>
	/// Controll modifiers
	/// </summary>
	public class ModifierController : MonoBehaviour
	{
		// Serialized fields

		/// <summary>
		/// Processus correspondance field
		/// </summary>
		[SerializeField]
		protected List<ModifierCorrespondance> _modifierCorrespondances = new List<ModifierCorrespondance>();
		/// <summary>
		/// Get a correspondence for an processus
		/// </summary>
		[System.Serializable]
		public class ModifierCorrespondance
		{
			public List<Modifier> modifiers;
			public ModifierProcessor modifierProcessor;
		}

		/// <summary>
		/// Modifiers currently active
		/// </summary>
		[SerializeField]
		protected List<Modifier> _currentModifiers = new List<Modifier>();

		private void Start()
		{
			ApplyModifiers();
		}

		/// <summary>
		/// Get current applied modifiers
		/// </summary>
		/// <returns></returns>
		public List<Modifier> GetModifiers()
		{
			return new List<Modifier>(_currentModifiers);
		}

		/// <summary>
		/// Change current modifiers
		/// </summary>
		/// <param name="modifiers"></param>
		/// <param name="applyAfter"></param>
		public void AddModifiers(List<Modifier> modifiers, bool applyAfter = true)
		{
			foreach (var modifier in modifiers)
				AddModifier(modifier, false);
			if (applyAfter)
				ApplyModifiers();
		}
		/// <summary>
		/// Change current modifiers
		/// </summary>
		/// <param name="modifiers"></param>
		/// <param name="applyAfter"></param>
		public void AddModifier(Modifier modifier, bool applyAfter = true)
		{
			List<Modifier> modifiers = new List<Modifier>();
			GetAllModifiersRecursively(modifier, ref modifiers);
			foreach (var modi in modifiers)
				if (!_currentModifiers.Contains(modi))
					_currentModifiers.Add(modi);
			if (applyAfter)
				ApplyModifiers();
		}
		/// <summary>
		/// Change current modifiers
		/// </summary>
		/// <param name="modifiers"></param>
		/// <param name="applyAfter"></param>
		public void RemoveModifiers(List<Modifier> modifiers, bool applyAfter = true)
		{
			foreach (var modifier in modifiers)
				RemoveModifier(modifier, false);
			if (applyAfter)
				ApplyModifiers();
		}
		/// <summary>
		/// Remove a modifier and apply after changes
		/// </summary>
		/// <param name="modifier"></param>
		/// <param name="applyAfter"></param>
		public void RemoveModifier(Modifier modifier, bool applyAfter = true)
		{
			List<Modifier> modifiers = new List<Modifier>();
			GetAllModifiersRecursively(modifier, ref modifiers);
			foreach (var modif in modifiers)
				if (_currentModifiers.Contains(modif))
					_currentModifiers.Remove(modif);
			if (applyAfter)
				ApplyModifiers();
		}
		/// <summary>
		/// Apply modifiers to the processor
		/// </summary>
		public void ApplyModifiers()
		{
			foreach(var modifierCorrespondance in _modifierCorrespondances)
			{
				//List to keep in count the modifiers of the processus
				List<Modifier> corrListModifiers = new List<Modifier>();

				//For each modifier in correspondance
				foreach (Modifier modifier in modifierCorrespondance.modifiers) 
					GetAllModifiersRecursively(modifier, ref corrListModifiers);

				//List to keep in count all of the processus used
				List<Modifier> currentListModifiers = new List<Modifier>();
				
				//For all current modifiers
				foreach (Modifier curModifier in _currentModifiers)
					GetAllModifiersRecursively(curModifier, ref currentListModifiers);

				// If the current modifiers have all the modifier contained in the correspondance
				if (currentListModifiers.Intersect(corrListModifiers).ToList().Count == corrListModifiers.Count)
					modifierCorrespondance.modifierProcessor.DoProcessus();
			}
		}

		/// <summary>
		/// Recursively check for modifiers in a modifier
		/// </summary>
		/// <param name="modifier"></param>
		/// <param name="resultList"></param>
		/// <param name="encounteredGroups"></param>
		public static void GetAllModifiersRecursively(Modifier modifier, ref List<Modifier> resultList, List<Modifier> encounteredGroups = null)
		{
			// If we encounter a group
			if (modifier.IsGroup())
			{
				// If we already encountered the same group
				// This is to protect us from an infinite loop caused by referencing a modifier group in another group
				if (encounteredGroups == null)
					encounteredGroups = new List<Modifier>();

				if (encounteredGroups.Contains(modifier))
					return;

				encounteredGroups.Add(modifier);

				// If not add all of it's modifiers using GetAllModifiersRecursively
				foreach (Modifier modif in modifier.GetModifiers())
					GetAllModifiersRecursively(modif, ref resultList, encounteredGroups);
			}
			else
			{
				// Add it to the result
				if (!resultList.Contains(modifier))
					resultList.Add(modifier);
			}
		}
	}
}
