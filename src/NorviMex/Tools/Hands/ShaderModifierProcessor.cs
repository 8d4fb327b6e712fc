/*
 * Sets material properties on chosen renderers when a ModifierController triggers this processor.
 * DoProcessus walks the serialized PropertyChange entries in order. Each entry reaches the
 * materials of its skinned and/or plain mesh renderer and keeps only the material indexes it
 * lists. Its subclass then writes one color, texture, int, float or vector value, or toggles a
 * keyword, by name. OnValidate keeps each entry's cached shader property ID in step with its name.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.Hands
{
	/// <summary>
	/// Called when a modifier is applied
	/// </summary>
	public class ShaderModifierProcessor : ModifierProcessor
	{
		/// <summary>
		/// SerializeReference lets this single list hold the different PropertyChange subclasses
		/// polymorphically, which a plain serialized list of an abstract type would not keep.
		/// </summary>
		[SerializeReference]
		protected List<PropertyChange> _propertyChanges = new List<PropertyChange>();
		/// <summary>
		/// Abstract Property Change class
		/// </summary>
		[System.Serializable]
		public abstract class PropertyChange
		{
			public SkinnedMeshRenderer skinnedMeshRendererToAffect;
			public MeshRenderer meshRendererToAffect;
			public List<int> indexesOfMaterialsToAffect;
			public string propertyName;
			/// <summary>
			/// Holds Shader.PropertyToID of propertyName, or -1 while the name is blank; it is
			/// refreshed by OnValidate.
			/// </summary>
			public int propertyNameHash;

			public abstract void DoChange(Material materialToAffect);

			protected PropertyChange()
			{
				// New entries affect only the first material by default.
				indexesOfMaterialsToAffect = new List<int> { 0 };
				propertyName = "";
				propertyNameHash = -1;
			}
		}

		/// <summary>
		/// Set Mesh color value
		/// </summary>
		[System.Serializable]
		public class ColorPropertyChange : PropertyChange
		{
			public Color valueToApply = Color.white;

			public override void DoChange(Material materialToAffect)
			{
				materialToAffect.SetColor(propertyName, valueToApply);
			}
		}

		/// <summary>
		/// Set Mesh texture value
		/// </summary>
		[System.Serializable]
		public class TexturePropertyChange : PropertyChange
		{
			public Texture valueToApply;

			public override void DoChange(Material materialToAffect)
			{
				materialToAffect.SetTexture(propertyName, valueToApply);
			}
		}

		/// <summary>
		/// Set Int value
		/// </summary>
		[System.Serializable]
		public class IntPropertyChange : PropertyChange
		{
			public int valueToApply = 0;

			public override void DoChange(Material materialToAffect)
			{
				materialToAffect.SetInt(propertyName, valueToApply);
			}
		}

		/// <summary>
		/// Set Float value
		/// </summary>
		[System.Serializable]
		public class FloatPropertyChange : PropertyChange
		{
			public float valueToApply = 0f;

			public override void DoChange(Material materialToAffect)
			{
				materialToAffect.SetFloat(propertyName, valueToApply);
			}
		}

		/// <summary>
		/// Set Vector value
		/// </summary>
		[System.Serializable]
		public class VectorPropertyChange : PropertyChange
		{
			public Vector4 valueToApply;

			public override void DoChange(Material materialToAffect)
			{
				materialToAffect.SetVector(propertyName, valueToApply);
			}
		}

		/// <summary>
		/// Set Textures keyword
		/// </summary>
		[System.Serializable]
		public class KeywordPropertyChange : PropertyChange
		{
			public bool enable = true;

			public override void DoChange(Material materialToAffect)
			{
				// Keywords are toggled rather than set: enable true turns the keyword on, false
				// turns it off.
				if (enable)
					materialToAffect.EnableKeyword(propertyName);
				else
					materialToAffect.DisableKeyword(propertyName);
			}
		}

		/// <summary>
		/// Entries run in list order, so when two entries write the same property on the same
		/// material, the later one wins.
		/// </summary>
		public override void DoProcessus()
		{
			foreach (var propertyChange in _propertyChanges)
			{
				DoPropertyChange(propertyChange);
			}
		}

		/// <summary>
		/// Do material propertyChange
		/// </summary>
		/// <param name="propertyChange"></param>
		protected void DoPropertyChange(PropertyChange propertyChange)
		{
			// Both renderers are checked independently, so one entry can affect a skinned and a
			// plain mesh at once. Reading Renderer.materials gives the renderer its own material
			// instances, so the change stays on this renderer rather than on the shared asset.
			if (propertyChange.skinnedMeshRendererToAffect != null)
				DoPropertyChange(propertyChange, propertyChange.skinnedMeshRendererToAffect.materials);
			if (propertyChange.meshRendererToAffect != null)
				DoPropertyChange(propertyChange, propertyChange.meshRendererToAffect.materials);
		}
		/// <summary>
		/// Do material propertyChange
		/// </summary>
		/// <param name="propertyChange"></param>
		/// <param name="materialsToAffect"></param>
		protected void DoPropertyChange(PropertyChange propertyChange, Material[] materialsToAffect)
		{
			foreach (var index in propertyChange.indexesOfMaterialsToAffect)
			{
				// Out-of-range indexes are skipped silently; for example, indexes {0, 3} on a
				// renderer with two materials change only material 0.
				if (index >= 0 && index < materialsToAffect.Length)
				{
					Material materialToAffect = materialsToAffect[index];
					if (materialToAffect != null)
						propertyChange.DoChange(materialToAffect);
				}
			}
		}

		/// <summary>
		/// Entries added here take effect on the next DoProcessus call.
		/// </summary>
		public void AddPropertyChange(PropertyChange propertyChange)
		{
			_propertyChanges.Add(propertyChange);
		}

		private void OnValidate()
		{
			foreach (var propertyChange in _propertyChanges)
			{
				// Blank or whitespace-only names map to -1 instead of asking the shader system for
				// an ID.
				if (string.IsNullOrWhiteSpace(propertyChange.propertyName))
					propertyChange.propertyNameHash = -1;
				else
					propertyChange.propertyNameHash = Shader.PropertyToID(propertyChange.propertyName);
			}
		}
	}
}
