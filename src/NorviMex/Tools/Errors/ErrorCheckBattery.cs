/*
 * Raises error 407 when the device reports a battery level at or under an Inspector-set fraction,
 * and supplies the current percentage for the %battery% key in its message.
 */
using System;
using UnityEngine;

namespace NorviMex.Tools.Errors
{
    public class ErrorCheckBattery : ErrorInstanceCheckable
    {
        private const string BATTERY_KEY = "%battery%";

        [Range(0, 1)]
        [SerializeField]
        private float batteryLevelThreshold = 0.2f;


        public ErrorCheckBattery()
        {
            data = new ErrorData()
            {
                code = "407",
                message = "Battery level is low "+ BATTERY_KEY+"%"
            };
        }

        public override void IsErrorExisting(Action<bool> Callback)
        {
            bool error = false;
            // Negative readings are excluded, so a device reporting no level never raises the
            // error; with threshold 0.2, a level of 0.15 does.
            if (SystemInfo.batteryLevel >= 0f && SystemInfo.batteryLevel <= batteryLevelThreshold)
            {
                error = true;
            }
            Callback?.Invoke(error);
        }


        #region Dynamic
        public override DynamicValue GetDynamicValue()
        {
            DynamicValue val = new DynamicValue();
            // A level of 0.153 becomes "15.3", giving "Battery level is low 15.3%".
            val.Push(BATTERY_KEY, (SystemInfo.batteryLevel*100f).ToString("F1"));
            return val;
        }
        #endregion
    }
}
