/*
 * Wraps a serializable Settings object in an asset, loading data saved under the earlier field
 * name customSettings through FormerlySerializedAs. Settings ties a ConfigurationData to a list of
 * DeviceData assets and resolves two lookups from them: the entry for the next switch and the
 * entry for the setup already applied. It also stores product identity fields, package repository
 * links with optional revisions, and folder paths. Two static helpers pick a custom link over a
 * default and append a revision to a link.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace NorviMex.Tools.DeviceSwitcher
{
    public class SettingsData : ScriptableObject
    {
        public const string outlineLayerName = "Outline";
        public const string postProcessLayerName = "PostProcess"; 

        [FormerlySerializedAs("customSettings")]
        [Tooltip("The settings for the project.")]
        [SerializeField]
        private Settings settings;

        /// <summary>
        /// Settings is a class, so this returns the instance stored in the asset, and changing its
        /// fields changes the asset's data.
        /// </summary>
        public Settings Settings => settings;
    }

	[System.Serializable]
	public class Settings
	{
		[Tooltip("The configuration data to do a switch.")]
		public ConfigurationData configurationData;
		[Tooltip("List of all the DeviceData available to make a switch.")]
		public List<DeviceData> allDeviceData;

		/// <summary>
		/// Returns the first entry whose pipeline and device equal ConfigurationData's switch
		/// values, skipping null entries. It returns null when the configuration or list is missing
		/// or nothing matches. With two matching entries, the earlier one in the list wins.
		/// </summary>
		public DeviceData DeviceData
		{
			get
			{
				if (configurationData != null && allDeviceData != null)
				{
					foreach (DeviceData deviceData in allDeviceData)
					{
						if (deviceData != null &&
							deviceData.SRP == configurationData.RenderPipeline &&
							deviceData.Device == configurationData.Device)
							return deviceData;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Uses the same first-match search, but against CurrentlyUsedRenderPipeline and
		/// CurrentlyUsedDevice, so it finds the entry for the setup already applied.
		/// </summary>
		public DeviceData CurrentlyUsedProjectSettingsData
		{
			get
			{
				if (configurationData != null && allDeviceData != null)
				{
					foreach (DeviceData deviceData in allDeviceData)
					{
						if (deviceData != null &&
							deviceData.SRP == configurationData.CurrentlyUsedRenderPipeline &&
							deviceData.Device == configurationData.CurrentlyUsedDevice)
							return deviceData;
					}
				}

				return null;
			}
		}

		public const string BASE_GIT_REPO_SSH = "http://repo.example/tools-api/";

		public const string GIT_REPO_EXTENSION = ".git";
		/// <summary>
		/// Appends '#' and the revision only when the revision has non-whitespace text. Base x with
		/// revision v2 gives x#v2, while a null or blank revision returns baseLink unchanged. The
		/// revision is not trimmed, so ' v2' gives 'x# v2'.
		/// </summary>
		public static string GetLinkWithRevision(string baseLink, string revision)
		{
			string revisionString = "";
			if (!string.IsNullOrWhiteSpace(revision))
			{
				revisionString = "#" + revision;
			}
			return baseLink + revisionString;
		}

		/// <summary>
		/// A null or whitespace-only customLink falls back to defaultLink. Otherwise customLink is
		/// returned as given, untrimmed.
		/// </summary>
		public static string GetRepoLink(string defaultLink, string customLink)
		{
			return string.IsNullOrWhiteSpace(customLink) ? defaultLink : customLink;
		}

		[Tooltip("The name of the company.")]
		public string companyName = "NorviMex";
		[Tooltip("The name of the project.")]
		public string productName = "SN_PROJECT_NAME";
		[Tooltip("The version of the project.")]
		public string version = "0.0.1";
		[Tooltip("The application identifier for the currently selected build target.")]
		public string packageName = "com.norvimex.xyz";
		[Tooltip("Android bundle version code. Should be less than 100000 for split APKs to generate valid version codes.")]
		public int bundleVersionCode = 1;

		/// <summary>
		/// These links and revisions default to empty, which GetRepoLink and GetLinkWithRevision
		/// both treat as unset.
		/// </summary>
		[Tooltip("Link of the git repository of the IF HDRP package.")]
		public string HDRPShaderGitLink = "";
		[Tooltip("Revision of the git repository of the IF HDRP package, allows to point a specific element to get instead of the master/main branch.")]
		public string HDRPShaderGitRevision = "";

		[Tooltip("Link of the git repository of the IF URP package.")]
		public string URPShaderGitLink = "";
		[Tooltip("Revision of the git repository of the IF URP package, allows to point a specific element to get instead of the master/main branch.")]
		public string URPShaderGitRevision = "";

		[Tooltip("Link of the git repository of the OpenVR Plugin package.")]
		public string OpenVRPluginGitLink = "";
		[Tooltip("Revision of the git repository of the OpenVR Plugin package, allows to point a specific element to get instead of the master/main branch.")]
		public string OpenVRPluginGitRevision = "";

		[Tooltip("Link of the git repository of the WaveXR Plugin package.")]
		public string WaveXRPluginGitLink = "";
		[Tooltip("Link of the git repository of the WaveXR Native Plugin package.")]
		public string WaveXRNativePluginGitLink = "";
		[Tooltip("Link of the git repository of the WaveXR Essence Plugin package.")]
		public string WaveXREssencePluginGitLink = "";
		[Tooltip("Revision of the git repository of the WaveXR Plugin packages (all 3), allows to point a specific element to get instead of the master/main branch.")]
		public string WaveXRPluginGitRevision = "";

		[Tooltip("Link of the git repository of the OculusXR Plugin package.")]
		public string OculusXRPluginGitLink = "";
		[Tooltip("Revision of the git repository of the OculusXR Plugin package, allows to point a specific element to get instead of the master/main branch.")]
		public string OculusXRPluginGitRevision = "";

		[Tooltip("Link of the git repository of the PicoXR Plugin package.")]
		public string PicoXRPluginGitLink = "";
		[Tooltip("Revision of the git repository of the PicoXR Plugin package, allows to point a specific element to get instead of the master/main branch.")]
		public string PicoXRPluginGitRevision = "";

		[Tooltip("Link of the git repository of the WebXR Plugin package.")]
		public string WebXRPluginGitLink = "";
		[Tooltip("Revision of the git repository of the WebXR Plugin package, allows to point a specific element to get instead of the master/main branch.")]
		public string WebXRPluginGitRevision = "";

		/// <summary>
		/// Both default paths start and end with '/'.
		/// </summary>
		[Tooltip("Path to the folder containing the switchable prefabs for the graphs.")]
		public string ArtSwitchablePrefabsFolderPath = "/_ART/";
		[Tooltip("Path to the folder containing the switchable prefabs for the devs.")]
		public string DevSwitchablePrefabsFolderPath = "/_DEV/Gameplay/SwitchablePrefabs/";
	}
}
