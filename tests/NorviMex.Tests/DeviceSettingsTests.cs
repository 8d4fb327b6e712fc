/*
 * Tests device and quality settings. The Asset helper creates a ScriptableObject and overwrites
 * its serialized fields from JSON, as the inspector would. The tests then check what
 * QualityData.ApplyQuality writes to QualitySettings and to shader globals, what KeywordTester
 * applies on each frame, each device's scripting symbols and flags, how Settings finds device
 * data, and DecalManager's OnValidate.
 */
using System.Collections.Generic;
using LuxURPEssentials;
using NorviMex.Tools.DeviceSwitcher;
using UnityEngine;
using Xunit;

namespace NorviMex.Tests
{
    public class DeviceSettingsTests : EngineTest
    {
        private static T Asset<T>(string json) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            JsonUtility.FromJsonOverwrite(json, asset);
            return asset;
        }

        [Fact]
        public void ApplyQualityWritesQualitySettingsAndGlobalKeywords()
        {
            // In Unity's ShadowQuality, _shadows 2 is All, which is what the test expects.
            var quality = Asset<QualityData>("{\"_shadowDistance\": 35, \"_shadows\": 2, \"_vSyncCount\": 1, \"_shadowCascades\": 4, \"_lodBias\": 1.5}");
            // A keyword set to true is expected to become global float 1, and one set to false to
            // become 0.
            quality.ShaderGlobalKeywords.Add(new QualityData.Keyword("_Android", true));
            quality.ShaderGlobalKeywords.Add(new QualityData.Keyword("_HDRP", false));

            quality.ApplyQuality();

            Assert.Equal(35f, QualitySettings.shadowDistance);
            Assert.Equal(ShadowQuality.All, QualitySettings.shadows);
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.Equal(4, QualitySettings.shadowCascades);
            Assert.Equal(1.5f, QualitySettings.lodBias);
            // skinWeights is not in the JSON, so TwoBones comes from QualityData itself.
            Assert.Equal(SkinWeights.TwoBones, QualitySettings.skinWeights);
            Assert.Equal(1f, Shader.GetGlobalFloat("_Android"));
            Assert.Equal(0f, Shader.GetGlobalFloat("_HDRP"));
        }

        [Fact]
        public void KeywordTesterSetsKeywordsAndShaderLodsEachFrame()
        {
            var tester = new GameObject("Tester").AddComponent<KeywordTester>();
            tester.androidQuality = ScriptableObject.CreateInstance<AndroidQuality>();
            tester.pcQuality = ScriptableObject.CreateInstance<PCQuality>();
            tester.androidQuality.TesselationFeature = Tesselation.Off;
            tester.androidQuality.PlanarReflectionFeature = PlanarReflection.On;

            // The tester is a fresh component, and its first frame selects the Android asset:
            // _qualityST is on, _qualityPC is off.
            PlayerLoopStandIn.Frame();
            Assert.True(Shader.IsKeywordEnabled("_qualityST"));
            Assert.False(Shader.IsKeywordEnabled("_qualityPC"));
            Assert.Equal(PlanarReflection.On, tester.PlanarReflectionFeature);
            // With tesselation off, the tesselation shader's maximum LOD is 300.
            Assert.Equal(300, Shader.Find("IF/Standard/Tesselation").maximumLOD);

            // The setting changes on the asset mid-run, and the next frame picks it up. The tester
            // therefore reads the asset each frame, not once.
            tester.androidQuality.TesselationFeature = Tesselation.On;
            PlayerLoopStandIn.Frame();
            Assert.Equal(600, Shader.Find("IF/Standard/Tesselation").maximumLOD);
            // Only the tesselation shader moves to 600, while Lit stays at 300.
            Assert.Equal(300, Shader.Find("IF/Standard/Lit").maximumLOD);
        }

        [Theory]
        [InlineData(DeviceEnum.Desktop, "VALSARIO_DESKTOP", "VALSARIO_DESKTOP_VR", true, false, false)]
        [InlineData(DeviceEnum.OculusQuest, "VALSARIO_OCULUS_QUEST", "VALSARIO_STANDALONE_VR", false, true, false)]
        [InlineData(DeviceEnum.WebGL_NOTVR, "VALSARIO_WEBGL_NOTVR", "VALSARIO_NOTVR", false, false, true)]
        public void EachDeviceHasItsSymbolsAndClass(DeviceEnum device, string symbol, string optional, bool desktopVR, bool standaloneVR, bool fps)
        {
            Assert.Equal(new[] { symbol, optional }, device.GetAllDeviceScriptingSymbols());
            Assert.Equal(desktopVR, device.IsDesktopVRDevice());
            Assert.Equal(standaloneVR, device.IsStandaloneVRDevice());
            Assert.Equal(fps, device.IsDeviceCompatibleWithFPS());
            // Each device's main symbol must also appear in the list of every symbol.
            Assert.Contains(symbol, DeviceEnumMethods.GetAllScriptingSymbols());
        }

        [Fact]
        public void SettingsFindTheTargetAndCurrentDeviceData()
        {
            var quest = Asset<DeviceData>("{\"_device\": 2, \"_SRP\": 0}");
            var windows = Asset<DeviceData>("{\"_device\": 3, \"_SRP\": 2}");
            // The configuration targets device 2 with pipeline 0 (quest) and currently uses device
            // 3 with pipeline 2 (windows). The null first entry must be skipped by the lookup.
            var settings = new Settings
            {
                configurationData = Asset<ConfigurationData>("{\"_device\": 2, \"_renderPipeline\": 0, \"_currentlyUsedDevice\": 3, \"_currentlyUsedRenderPipeline\": 2}"),
                allDeviceData = new List<DeviceData> { null, windows, quest }
            };
            Assert.Same(quest, settings.DeviceData);
            Assert.Same(windows, settings.CurrentlyUsedProjectSettingsData);

            settings.configurationData.RenderPipeline = RenderPipelineEnum.HDRP;
            // After the change, no entry pairs device 2 with the target pipeline any more, so the
            // lookup gives null.
            Assert.Null(settings.DeviceData);
        }

        [Fact]
        public void DecalManagerCopiesItsGizmosFlagOnValidate()
        {
            var decals = new GameObject("Decals").AddComponent<DecalManager>();
            decals.Gizmos = false;
            // Validating copies the instance's flag to the static one. The false and then true
            // steps show that it is copied both ways.
            PlayerLoopStandIn.Validate(decals);
            Assert.False(DecalManager.DrawDecalGizmos);
            decals.Gizmos = true;
            PlayerLoopStandIn.Validate(decals);
            Assert.True(DecalManager.DrawDecalGizmos);
        }
    }
}
