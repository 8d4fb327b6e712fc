/*
 * Puts a given sprite on the assigned Image, or else on the first Image found on this object or
 * its children.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.Core.AddSystem
{
	public class LoadSpriteByAddress : LoadByAddress<Sprite>
	{
		public Image image;

		protected override void OnLoadedAsset(Sprite obj)
		{
			if (image == null)
			{
				image = GetComponentInChildren<Image>();
			}

			if (image != null)
			{
				image.sprite = obj;
			}
		}

		private void Reset()
		{
			image = GetComponentInChildren<Image>();
		}
	}
}
