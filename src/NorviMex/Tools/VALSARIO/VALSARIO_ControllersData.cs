using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// The project's control schemes, one per kind of controller (the asset Resources/VALSARIO_ControllersData).
    /// </summary>
    public class VALSARIO_ControllersData : ScriptableObject
    {
        private const string RESOURCE_PATH = "VALSARIO_ControllersData";

        public List<VALSARIO_ControlSchemeData> controlSchemes = new List<VALSARIO_ControlSchemeData>();

        private static VALSARIO_ControllersData _instance;

        /// <summary>The project's asset; null when the project has none.</summary>
        public static VALSARIO_ControllersData Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load<VALSARIO_ControllersData>(RESOURCE_PATH);
                }
                return _instance;
            }
        }

        /// <summary>The scheme of the loaded setup's controllers; null when none fits them.</summary>
        public VALSARIO_ControlSchemeData GetCurrentControlSchemeData()
        {
            VALSARIO_SDKSetup setup = VALSARIO_SDKManager.GetLoadedSDKSetup();
            SDK_BaseController.ControllerType controllerType = setup == null ? SDK_BaseController.ControllerType.Undefined
                : setup.controllerSDK.GetCurrentControllerType(null);
            return controlSchemes.Find(scheme => scheme != null && scheme.controllerType == controllerType);
        }
    }
}
