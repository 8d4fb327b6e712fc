/*
 * A test error check that reports a serialized boolean as the error state and supplies a
 * serialized string for the "%value%" placeholder in its preset message.
 */
using System;
using UnityEngine;

namespace NorviMex.Tools.Errors
{
    public class ErrorCheckBoolean : ErrorInstanceCheckable
    {
        [SerializeField]
        private bool triggerError;
        [SerializeField]
        private string dynamicMessage;

        public ErrorCheckBoolean() : base()
        {
            dynamicMessage = "";

            data = new ErrorData()
            {
                message = "[TEST] boolean is checked (%value%)",
                code = "ex-001"
            };
        }

        public override void IsErrorExisting(Action<bool> Callback)
        {
            // The callback runs at once with the stored flag, and is skipped if it is null.
            Callback?.Invoke(triggerError);
        }

        public override DynamicValue GetDynamicValue()
        {
            // The key must match the "%value%" token in the constructor's message.
            return new DynamicValue("%value%", dynamicMessage);
        }
    }
}
