/*
 * Checks, for the error system, whether no available content provider has a name ending with
 * providerName. The callback gets true (an error exists) when none matches, and false when one
 * does or when the provider access is not initialised.
 */
using NorviMex.Sauron.Database;
using NorviMex.Tools.Errors;
using System;
using UnityEngine;

namespace NorviMex.Sauron
{
    public class ErrorCheckProviderAvailable : ErrorInstanceCheckable
    {
        [Tooltip("Check provider name end with this text")]
        public string providerName = "immersivelicence";
        public override void IsErrorExisting(Action<bool> Callback)
        {
            // Both sides are lowered, so the match ignores case, and the field itself keeps the
            // lowered value.
            providerName = providerName.ToLower();
            ContentProviderAccess contentProviderAccess = new();
            if (contentProviderAccess.IsInitialised())
            {
                string[] providerList = contentProviderAccess.GetAvailableProviders();
                if (providerList != null && providerList.Length > 0)
                {
                    foreach (string provider in providerList)
                    {
                        // E.g. a provider named "Store.ImmersiveLicence" ends with the default
                        // "immersivelicence", so no error is reported.
                        if (provider.ToLower().EndsWith(providerName))
                        {
                            Callback?.Invoke(false);
                            return;
                        }
                    }
                }
                Callback?.Invoke(true);
            }
            else
            {
                Callback?.Invoke(false);
            }
        }
    }
}
