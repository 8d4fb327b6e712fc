/*
 * Puts a given texture on a material of the chosen renderer, under the named shader property, or
 * as the main texture when the name is blank.
 */
using UnityEngine;

namespace NorviMex.Tools.Core.AddSystem
{
	public class LoadTextureByAddress : LoadByAddress<Texture>
	{
		public string textureProperty = "";
		public Renderer materialRenderer;
		public bool setSharedMaterial;
		public int materialIndex;

		protected override void OnLoadedAsset(Texture obj)
		{
			Material material = null;

			if (materialRenderer != null)
			{
				if (setSharedMaterial)
				{
					// An index of 0 or below uses the first material; a larger index is clamped to
					// the last slot, so 5 with three materials picks index 2.
					if (materialIndex > 0)
					{
						int index = Mathf.Clamp(materialIndex, 0, materialRenderer.sharedMaterials.Length - 1);
						material = materialRenderer.sharedMaterials[index];
					}
					else
					{
						material = materialRenderer.sharedMaterial;
					}
				}
				else if (materialIndex > 0)
				{
					// materials and material give this renderer's own instances rather than the
					// shared ones.
					int index = Mathf.Clamp(materialIndex, 0, materialRenderer.materials.Length - 1);
					material = materialRenderer.materials[index];
				}
				else
				{
					material = materialRenderer.material;
				}
			}

			if (material != null)
			{
				if (string.IsNullOrWhiteSpace(textureProperty))
				{
					material.mainTexture = obj;
				}
				else
				{
					material.SetTexture(textureProperty, obj);
				}
			}
		}
	}
}
