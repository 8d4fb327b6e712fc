/*
 * Reports error 408 at once when Unity's reachability reports no network; it says nothing about
 * whether a given server answers.
 */
using System;
using UnityEngine;

namespace NorviMex.Tools.Errors
{
    public class ErrorCheckInternet : ErrorInstanceCheckable
    {

        public ErrorCheckInternet()
        {
            data = new ErrorData()
            {
                message = "Application can't connect to internet.",
                code = "408"
            };
        }

        public override void IsErrorExisting(Action<bool> Callback)
        {
            Callback?.Invoke(Application.internetReachability.Equals(NetworkReachability.NotReachable));
        }
    }
}
