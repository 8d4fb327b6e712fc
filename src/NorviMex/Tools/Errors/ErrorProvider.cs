/*
 * Loads global settings and all error assets from Resources under ErrorTool/, runs the checks
 * flagged for app start after the first scene loads, and lets callers raise or check errors by
 * code or asset name. Loading happens once on first need and is tried again on the next call if it
 * threw. Raising goes through ErrorTool.Log and checking through ErrorTool.HasError, except the
 * silent check, which only runs the check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TextCore;

namespace NorviMex.Tools.Errors
{
    public static class ErrorProvider
    {
        private static string RESOURCE_PATH = "ErrorTool/";
        private const string ERROR_INSTANCE_FOLDER = @"Errors/";
        private const string ERROR_INSTANCE_CHECKABLE_FOLDER = @"ErrorsCheckable/";
        private const string ERROR_GLOBAL_SETTINGS = @"ErrorGlobalSettings";
        private const string ERROR_SCRIPT_FOLDER = @"Scripts/";

        private static ErrorInstance[] availableErrors;
        private static ErrorInstanceCheckable[] checkableErrors;

        /// <summary>
        /// Stays false after a failed Load, so each later entry point tries loading again.
        /// </summary>
        private static bool IsLoaded = false;
        private static void Load()
        {
            try
            {
                // Replaces ErrorTool's lazily made default settings; a missing asset leaves null,
                // and the getter then makes a default again.
                ErrorTool.Settings = Resources.Load<ErrorGlobalSettings>(RESOURCE_PATH + ERROR_GLOBAL_SETTINGS);
                Debug.Log("[ERR_TOOL] load checkable: "+ RESOURCE_PATH + ERROR_INSTANCE_CHECKABLE_FOLDER);
                checkableErrors = Resources.LoadAll<ErrorInstanceCheckable>(RESOURCE_PATH + ERROR_INSTANCE_CHECKABLE_FOLDER);
                // Checkables come first in the combined array, so a code or name lookup finds a
                // checkable before a plain instance with the same value.
                List<ErrorInstance> lst=new List<ErrorInstance>(checkableErrors);
                lst.AddRange(Resources.LoadAll<ErrorInstance>(RESOURCE_PATH + ERROR_INSTANCE_FOLDER));
                availableErrors=lst.ToArray();
            }
            catch (Exception ex)
            {
                Debug.LogError("[ErrorProvider.Load] " + ex.Message);
                return;
            }
            IsLoaded = true;
        }

        /// <summary>
        /// Called when game started.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Initialise()
        {
            if (!IsLoaded)
            {
                Load();
            }

            // Handle Errors Check by Priority
            List<ErrorInstanceCheckable> start_errors = new List<ErrorInstanceCheckable>();
            for (int i = 0; i < checkableErrors.Length; i++)
            {
                ErrorInstanceCheckable errCheck = checkableErrors[i];
                if (errCheck.IsCheckedOnAppStart())
                {
                    start_errors.Add(errCheck);
                }
            }

            // OrderByDescending is stable, so priority 2000 starts before 0 and equal priorities
            // keep load order. Checks only start in this order; one that answers later, such as a
            // web request, may reach the panel after a lower one.
            start_errors = start_errors.OrderByDescending(e => e.GetErrorPriority()).ToList();
            foreach (ErrorInstanceCheckable errCheckable in start_errors)
            {
                // No callback: a positive result is just logged and displayed.
                ErrorTool.HasError(errCheckable);
            }
        }
        /// <summary>
        /// Trigger Error by Code
        /// </summary>
        public static bool TriggerErrorByCode(string code, DynamicValue @dynamic=null)
        {
            if(!IsLoaded)
            {
                Load();
            }
            for (int i = 0; i < availableErrors.Length; i++)
            {
                // Case-insensitive, and the first match wins; the error is logged without running
                // any check.
                if (availableErrors[i].GetData().code.Equals(code, StringComparison.OrdinalIgnoreCase))
                {
                    ErrorTool.Log(availableErrors[i].GetData(), @dynamic);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Trigger Error by Script Name
        /// </summary>
        public static bool TriggerErrorByName(string errName, DynamicValue @dynamic = null)
        {
            if (!IsLoaded)
            {
                Load();
            }
            for (int i = 0; i < availableErrors.Length; i++)
            {
                // Prints each asset name it scans until a match is found.
                Debug.Log(availableErrors[i].name);
                if (availableErrors[i].name.Equals(errName, StringComparison.OrdinalIgnoreCase))
                {
                    ErrorTool.Log(availableErrors[i].GetData(), @dynamic);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check Error based on ERROR INSTANCE CHECKABLE CODE
        /// </summary>
        public static bool CheckErrorByCode(string code, Action<bool> Callback)
        {
            if (!IsLoaded)
            {
                Load();
            }
            for (int i = 0; i < checkableErrors.Length; i++)
            {
                if (checkableErrors[i].GetData().code.Equals(code, StringComparison.OrdinalIgnoreCase))
                {
                    ErrorTool.HasError(checkableErrors[i], Callback);
                    return true;
                }
            }
            // Callers always get an answer, false when the code is unknown.
            Callback?.Invoke(false);
            return false;
        }


        /// <summary>
        /// Check Error based on ERROR INSTANCE CHECKABLE CODe, no behaviour change (no error display). Only return exist or not
        /// </summary>
        public static bool CheckErrorByCodeSilent(string code, Action<bool> Callback)
        {
            if (!IsLoaded)
            {
                Load();
            }
            for (int i = 0; i < checkableErrors.Length; i++)
            {
                if (checkableErrors[i].GetData().code.Equals(code, StringComparison.OrdinalIgnoreCase))
                {
                    // Bypasses ErrorTool, so a positive result is neither added to History nor
                    // shown.
                    checkableErrors[i].IsErrorExisting(Callback);
                    return true;
                }
            }
            Callback?.Invoke(false);
            return false;
        }
    }
}
