/*
 * Runs in edit mode and, on every Update, copies feature values from the Android quality asset and
 * flips two global quality keywords. It then sets the maximum LOD of two shaders looked up by
 * name. The tesselation value just copied from androidQuality decides whether the tesselation
 * shader gets the PC cap or the Android cap.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace NorviMex.Tools.DeviceSwitcher
{
	[ExecuteInEditMode]
	public class KeywordTester : MonoBehaviour
	{
		public Tesselation TesselationFeature;
		public Translucency TranslucencyFeature;
		public Transmission transmissionFeature;
		public ClearCoat clearCoatFeature;
		public PlanarReflection PlanarReflectionFeature;

		Shader tesselationShader;
		Shader litShader;

		/// <summary>
		/// SetQuality runs first so that SetFeature sees the TesselationFeature just copied from
		/// androidQuality.
		/// </summary>
		void Update()
		{
			SetQuality();
			SetFeature(this.TesselationFeature);
		}

		public bool Android;
		public AndroidQuality androidQuality;
		public PCQuality pcQuality; 

		void SetFeature(Tesselation TesselationFeature)
		{
			// Both shaders are looked up again each frame. If a name is not found, Shader.Find
			// returns null and the maximumLOD assignment throws.
			tesselationShader = Shader.Find("IF/Standard/Tesselation");
			litShader = Shader.Find("IF/Standard/Lit");

			if (TesselationFeature == Tesselation.Off)
			{
				tesselationShader.maximumLOD = androidQuality.LitShaderLodMax;
				litShader.maximumLOD = androidQuality.LitShaderLodMax;
			}

			// With tesselation On, only the tesselation shader takes the PC cap, 600 by default.
			// The lit shader gets the Android cap, 300 by default, in both branches.
			if (TesselationFeature == Tesselation.On)
			{
				tesselationShader.maximumLOD = pcQuality.LitShaderLodMax;
				litShader.maximumLOD = androidQuality.LitShaderLodMax;
			}
		}

		/// <summary>
		/// Enables _qualityST and disables _qualityPC every time, whatever the Android flag holds.
		/// </summary>
		void SetQuality()
		{
			Shader.EnableKeyword("_qualityST");
			Shader.DisableKeyword("_qualityPC");
			TesselationFeature = androidQuality.TesselationFeature;
			PlanarReflectionFeature = androidQuality.PlanarReflectionFeature;
		}
	}
}
