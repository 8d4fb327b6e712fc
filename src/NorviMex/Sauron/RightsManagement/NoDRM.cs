/*
 * An IDRM that grants everything: each login, logout and authorization call invokes only its
 * success callback, and the state queries report connected and idle.
 */
using System;
using UnityEngine;

namespace NorviMex.Sauron.RightsManagement
{
    public class NoDRM : IDRM
    {
        public void Login(Action SuccessCallback, Action<RequestError> ErrorCallback = null) => SuccessCallback?.Invoke();
        public void Logout(Action SuccessCallback, Action<RequestError> ErrorCallback = null) => SuccessCallback?.Invoke();
        public void IsAuthorized(Action SuccessCallback, Action<RequestError> ErrorCallback = null) => SuccessCallback?.Invoke();
        /// <summary>
        /// Delegates to IsAuthorized, so the passive and active checks behave identically.
        /// </summary>
        public void IsAuthorizedPassive(Action SuccessCallback, Action<RequestError> ErrorCallback = null) => IsAuthorized(SuccessCallback, ErrorCallback);

        public bool IsRequestRunning() => false;

        public bool IsConnected() => true;

        public void OnBeginExercice()
        {
        }

        public void OnEndExercice()
        {
        }

        public void OnApplicationClose()
        {
        }

        public DRMEnum GetDRMEnum()
        {
            return DRMEnum.NoDRM;
        }
    }
}
