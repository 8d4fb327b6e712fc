/*
 * Scene component that runs one assigned checkable through ErrorTool.HasError, at Start when
 * enabled or on demand, so a failing check is logged and displayed.
 */
using System;
using UnityEngine;

namespace NorviMex.Tools.Errors
{
    public class ErrorChecker : MonoBehaviour
    {
        [SerializeField]
        private bool checkErrorOnStart = false;
        [SerializeField]
        private ErrorInstanceCheckable selectedError;

        public void Start()
        {
            if(checkErrorOnStart)
            {
                IsErrorExisting();
            }
        }

        public void IsErrorExisting(Action<bool> Callback = null)
        {
            ErrorTool.HasError(selectedError, Callback);
        }
    }
}
