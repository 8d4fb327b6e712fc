using NorviMex.Sauron.Database;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.RightsManagement;
using NorviMex.Tools.Core.Async;
using NorviMex.Tools.Errors;
using Newtonsoft.Json;
using System;
using UnityEngine;
using static UnityEngine.Application;

namespace NorviMex.Sauron
{
    public static class MessageGravityExtension
    {
        private static Color White = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
        private static Color Yellow = new Color(219f / 255f, 172f / 255f, 27f / 255f, 255f / 255f);
        private static Color Red = new Color(220f / 255f, 53f / 255f, 69f / 255f, 255f / 255f);
        public static Color GetColor(this MessageGravity msgGravity)
        {
            switch (msgGravity)
            {
                case MessageGravity.Info:
                    return White;
                case MessageGravity.Warning:
                    return Yellow;
                case MessageGravity.Error:
                    return Red;
            }
            Debug.LogError("GetColor of a MessageGravity not supported: " + msgGravity.ToString());
            return White;
        }
    }


    /// <summary>
    /// Script and GameObject for Initialisation, exist during lifetime
    /// </summary>
    public class CoroutineRunner : MonoBehaviour
    {
        public Action action;

        public void Update()
        {
            if(action != null)
            {
                action?.Invoke();
                action = null;
            }
        }
    }

    public class ErrorCheckProviderAvailable : ErrorInstanceCheckable
    {
        [Tooltip("Check provider name end with this text")]
        public string providerName = "immersivelicence";
        public override void IsErrorExisting(Action<bool> Callback)
        {
            providerName = providerName.ToLower();
            ContentProviderAccess contentProviderAccess = new();
            if (contentProviderAccess.IsInitialised())
            {
                string[] providerList = contentProviderAccess.GetAvailableProviders();
                if (providerList != null && providerList.Length > 0)
                {
                    foreach (string provider in providerList)
                    {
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

    public class ErrorCheckProviderConnected : ErrorInstanceCheckable
    {
        public override void IsErrorExisting(Action<bool> Callback)
        {
            try
            {
                SharedData.GetPropertyString("useraccount", (result) =>
                {
                    if (string.IsNullOrWhiteSpace(result))
                    {
                        IFLog.Error = "[ErrorCheckProviderConnected] user account not found in DB";
                        Callback?.Invoke(true);
                        return;
                    }
                    var rslt = JsonConvert.DeserializeObject<AccountSmallData>(result);
                    if (rslt.id >= 0 && !string.IsNullOrWhiteSpace(rslt.mail))
                    {
                        Callback?.Invoke(false);
                    }
                    else
                    {
                        IFLog.Error = "[ErrorCheckProviderConnected] user account is empty";
                        Callback?.Invoke(true);
                    }
                });
            }
            catch (Exception e)
            {
                IFLog.Error = e.Message;
                Callback?.Invoke(true);
            }
        }
    }

    public class ErrorCheckProviderInitialised : ErrorInstanceCheckable
    {
        public override void IsErrorExisting(Action<bool> Callback)
        {
            try
            {
                SharedData.GetPropertyString("isDevBackend", (result) =>
                {
                    if (string.IsNullOrWhiteSpace(result))
                    {
                        Callback?.Invoke(true);
                    }
                    else
                    {
                        Callback?.Invoke(false);
                    }
                });
            }
            catch (Exception e)
            {
                IFLog.Error = e.Message;
                Callback?.Invoke(true);
            }
        }
    }
}
