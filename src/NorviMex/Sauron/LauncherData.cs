/*
 * Defines a Unity asset, created from the Tools/Launcher menu, that holds per-OS default
 * installation paths, DRM settings, product icons and the log filter applied at setup. It also
 * holds fourteen product ids, a production and a development id for each of seven device kinds.
 * The ids are private serialized fields exposed read-only by property and written only by name:
 * SetDeviceProductID and LoadExternalProductID go through GetDeviceProductID, which maps a name to
 * a reference to the matching field. DEVICES_PRODUCT_ID_VARIABLES lists the same fourteen names
 * for DoesLineContainProductID.
 */
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Network;
using NorviMex.Sauron.RightsManagement;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static NorviMex.Sauron.Launcher.ProductPatch;
using static NorviMex.Sauron.Launcher.TaskPilot;
using Application = UnityEngine.Application;

namespace NorviMex.Sauron
{
    [CreateAssetMenu(fileName = "LauncherData", menuName = "Tools/Launcher/LauncherData")]
    public class LauncherData : ScriptableObject
    {
        /// <summary>
        /// Each entry must keep matching one StartsWith test in GetDeviceProductID; adding a device
        /// means adding a field, a property, a test there and a name here.
        /// </summary>
        public static readonly string[] DEVICES_PRODUCT_ID_VARIABLES = { "desktopProd", "desktopDev", "notvrProd", "notvrDev", "focusProd", "focusDev", "oculusProd", "oculusDev", "picoNeoProd", "picoNeoDev", "webGLProd", "webGLDev", "webXRProd", "webXRDev" };
        /// <summary>
        /// Read by ImplementationSelector.DefaultInstallationPath for Windows and Linux, with the
        /// mac path used only for OSXPlayer and the Android path on Android.
        /// </summary>
        public string windowsDefaultInstallationPath;
        public string macDefaultInstallationPath;
        public string androidDefaultInstallationPath;
        [SerializeField] protected UnityEngine.Object _keyZipFile;
        public UnityEngine.Object KeyZipFile { get => _keyZipFile; set => _keyZipFile = value; }
        [SerializeField] protected UnityEngine.Object _keystoreFile;
        public UnityEngine.Object KeystoreFile { get => _keystoreFile; set => _keystoreFile = value; }
        #region DEVICE_PRODUCT_ID
        // Product ID
        [SerializeField] private int desktopProdProductId;
        [SerializeField] private int desktopDevProductId;
        [SerializeField] private int notvrProdProductId;
        [SerializeField] private int notvrDevProductId;
        [SerializeField] private int focusProdProductId;
        [SerializeField] private int focusDevProductId;
        [SerializeField] private int oculusProdProductId;
        [SerializeField] private int oculusDevProductId;
        [SerializeField] private int picoNeoProdProductId;
        [SerializeField] private int picoNeoDevProductId;
        [SerializeField] private int webGLProdProductId;
        [SerializeField] private int webGLDevProductId;
        [SerializeField] private int webXRProdProductId;
        [SerializeField] private int webXRDevProductId;
        public int DesktopProdProductId { get => desktopProdProductId; }
        public int DesktopDevProductId { get => desktopDevProductId; }
        public int NotvrProdProductId { get => notvrProdProductId; }
        public int NotvrDevProductId { get => notvrDevProductId; }
        public int FocusProdProductId { get => focusProdProductId; }
        public int FocusDevProductId { get => focusDevProductId; }
        public int OculusProdProductId { get => oculusProdProductId; }
        public int OculusDevProductId { get => oculusDevProductId; }
        public int PicoNeoProdProductId { get => picoNeoProdProductId; }
        public int PicoNeoDevProductId { get => picoNeoDevProductId; }
        public int WebGLProdProductId { get => webGLProdProductId; }
        public int WebGLDevProductId { get => webGLDevProductId; }
        public int WebXRProdProductId { get => webXRProdProductId; }
        public int WebXRDevProductId { get => webXRDevProductId; }
        #endregion

        /// <summary>
        /// Creates the settings on first access if the serialized field is null, so this property
        /// never returns null.
        /// </summary>
        public DRMSettings DRMSettings { get { if (_drmSettings == null) _drmSettings = new DRMSettings(); return _drmSettings; } }
        /// <summary>
        /// Both aliases read the oculus ids, not the desktop or any other device ids.
        /// </summary>
        public int ProductIdProd { get => oculusProdProductId; }
        public int ProductIdDev { get => oculusDevProductId; }
        /// <summary>
        /// Unlike DRMSettings, these two read _drmSettings directly and do not create it when it is
        /// null.
        /// </summary>
        public bool DisableProtection { get => _drmSettings.DRMToUse == DRMEnum.NoDRM; }
        public bool UsingImmersiveDRM { get => _drmSettings.DRMToUse == DRMEnum.ImmersiveDRM; }


        /// <summary>
        /// Defaults to Error; InitialiseSetup copies it into IFLog.currentLogLevel before anything
        /// else is set up.
        /// </summary>
        [SerializeField] private IFLog.FilterLevel logFilter = IFLog.FilterLevel.Error;
        public IFLog.FilterLevel LoggerFilter => logFilter;

        [SerializeField] private DRMSettings _drmSettings = new();


        [SerializeField] protected Texture2D _defaultProductIcon;
        [SerializeField] protected Texture2D _immerseProductIcon;
        public Texture2D DefaultProductIcon { get => _defaultProductIcon; set => _defaultProductIcon = value; }
        public Texture2D ImmerseProductIcon { get => _immerseProductIcon; set => _immerseProductIcon = value; }





        /// <summary>
        /// Replace current ID with the ID given
        /// </summary>
        /// <param name="productIDs"></param>
        public void LoadExternalProductID(Dictionary<string, int> productIDs)
        {
            // Each pair is applied on its own, and an unknown name throws ArgumentException, which
            // is logged and skipped. Example: {"focusProd": 12, "bad": 3} sets focusProdProductId
            // to 12 and logs one error for "bad". A null dictionary throws before any pair is
            // applied and is not caught.
            foreach (KeyValuePair<string, int> pair in productIDs)
            {
                try
                {
                    SetDeviceProductID(pair.Key, pair.Value);
                }
                catch (ArgumentException e)
                {
                    Debug.LogError(e.ToString());
                }
            }
        }

        /// <summary>
        /// <para>Get the product ID corresponding the the given string name</para>
        /// </summary>
        /// <param name="deviceProductIDName">one of <see cref="DEVICES_PRODUCT_ID_VARIABLES"/></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">Invalid name given</exception>
        public ref int GetDeviceProductID(string deviceProductIDName)
        {
            // Returning a ref lets callers write the field itself. Matching is by prefix, so both
            // "desktopProd" and "desktopProdProductId" reach desktopProdProductId. No listed name
            // is a prefix of another, so the order of the tests does not matter.
            if (deviceProductIDName.StartsWith("desktopProd")) return ref desktopProdProductId;
            if (deviceProductIDName.StartsWith("desktopDev")) return ref desktopDevProductId;
            if (deviceProductIDName.StartsWith("notvrProd")) return ref notvrProdProductId;
            if (deviceProductIDName.StartsWith("notvrDev")) return ref notvrDevProductId;
            if (deviceProductIDName.StartsWith("focusProd")) return ref focusProdProductId;
            if (deviceProductIDName.StartsWith("focusDev")) return ref focusDevProductId;
            if (deviceProductIDName.StartsWith("oculusProd")) return ref oculusProdProductId;
            if (deviceProductIDName.StartsWith("oculusDev")) return ref oculusDevProductId;
            if (deviceProductIDName.StartsWith("picoNeoProd")) return ref picoNeoProdProductId;
            if (deviceProductIDName.StartsWith("picoNeoDev")) return ref picoNeoDevProductId;
            if (deviceProductIDName.StartsWith("webGLProd")) return ref webGLProdProductId;
            if (deviceProductIDName.StartsWith("webGLDev")) return ref webGLDevProductId;
            if (deviceProductIDName.StartsWith("webXRProd")) return ref webXRProdProductId;
            if (deviceProductIDName.StartsWith("webXRDev")) return ref webXRDevProductId;
            // Reached when no prefix matches; a null name throws NullReferenceException earlier,
            // at the first StartsWith.
            throw new ArgumentException("Couldn't find corresponding Device Product ID from given argument : " + deviceProductIDName);
        }
        /// <summary>
        /// <para>Set the product ID associated to the given string name</para>
        /// </summary>
        /// <param name="deviceProductIDName">one of <see cref="DEVICES_PRODUCT_ID_VARIABLES"/></param>
        /// <param name="deviceProductID"></param>
        /// <exception cref="ArgumentException">Invalid name given</exception>
        public void SetDeviceProductID(string deviceProductIDName, int deviceProductID)
        {
            // An invalid name throws here, before anything is written.
            ref int p = ref GetDeviceProductID(deviceProductIDName);
            p = deviceProductID;
        }

        /// <summary>
        /// Checks if the given line contains a device product ID variable declaration <br/>
        /// NOTE : Only supports when line starts by product ID variable name <br/>
        /// "    desktopProdProductId = 75;" <- returns true <br/>
        /// " desktop = 75;" <- returns false
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static bool DoesLineContainProductID(string line)
        {
            // Only leading whitespace is removed, so "  webGLDev = 3;" matches, while "// webGLDev
            // = 3;" does not because it starts with the comment marker. The name may be followed
            // by anything, so "desktopProdX" also matches.
            line = line.TrimStart();
            foreach (string productIDVarName in DEVICES_PRODUCT_ID_VARIABLES)
            {
                if (line.StartsWith(productIDVarName))
                {
                    return true;
                }
            }
            return false;
        }

    }
}
