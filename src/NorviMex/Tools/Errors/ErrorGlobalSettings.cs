/*
 * Asset holding ErrorTool's panel mode and its Unity console logging switch.
 */
using UnityEngine;

namespace NorviMex.Tools.Errors
{
    public class ErrorGlobalSettings : ScriptableObject
    {
        public ErrorTool.UIMode InterfaceMode = ErrorTool.UIMode.Everything;
        public bool logToUnity = false;
    }
}
