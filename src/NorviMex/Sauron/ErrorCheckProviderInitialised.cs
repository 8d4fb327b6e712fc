/*
 * Reports an error unless the "isDevBackend" shared property holds a value. Any non-blank string,
 * "false" included, counts as initialised and gives false; a blank value, or an exception from the
 * call, gives true.
 */
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Log;
using NorviMex.Tools.Errors;
using System;

namespace NorviMex.Sauron
{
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
