/*
 * Has the same feature toggles as AndroidQuality, with a higher default shader LOD cap of 600.
 * KeywordTester reads only that cap from it.
 */
using UnityEngine;

namespace NorviMex.Tools.DeviceSwitcher
{
	[CreateAssetMenu]
	public class PCQuality : ScriptableObject
	{
		[SerializeField]
		public Tesselation TesselationFeature;
		[SerializeField]
		public Translucency TranslucencyFeature;
		[SerializeField]
		public Transmission transmissionFeature;
		[SerializeField]
		public ClearCoat clearCoatFeature;
		[SerializeField]
		public PlanarReflection PlanarReflectionFeature;

		public int LitShaderLodMax = 600;
	}
}
