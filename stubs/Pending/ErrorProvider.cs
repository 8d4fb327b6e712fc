// Stands in for 006's ErrorProvider until the error tool (issue 3) compiles: only the calls 012 makes.
// Delete this folder (and its line in NorviMex.csproj) once 006 and the localisation module are built.
using System;
using UnityEngine;

namespace NorviMex.Tools.Errors
{
    public static class ErrorProvider
    {
        public static bool TriggerErrorByCode(string code, DynamicValue @dynamic = null)
        {
            Debug.LogError("[ErrorProvider] " + code);
            return false;
        }

        public static bool CheckErrorByCode(string code, Action<bool> Callback)
        {
            Callback?.Invoke(false);
            return false;
        }
    }
}
