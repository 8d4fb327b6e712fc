/*
 * Reports an error when the stored user account is missing or incomplete. It reads the
 * "useraccount" shared property as JSON, and the callback gets false only for an account with an
 * id of zero or more and a non-blank mail; every other case is logged and passes true.
 */
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.RightsManagement;
using NorviMex.Tools.Errors;
using Newtonsoft.Json;
using System;

namespace NorviMex.Sauron
{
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
                // An exception thrown by the call is logged and reported as an error.
                IFLog.Error = e.Message;
                Callback?.Invoke(true);
            }
        }
    }
}
