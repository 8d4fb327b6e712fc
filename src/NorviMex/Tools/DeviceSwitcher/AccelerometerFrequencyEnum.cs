/*
 * Lists accelerometer sampling rates. Each member's integer value equals its rate in hertz, and
 * Disabled is zero.
 */
using UnityEngine;
using System;
using System.ComponentModel;
using Object = UnityEngine.Object;

namespace NorviMex.Tools.DeviceSwitcher
{
    public enum AccelerometerFrequencyEnum
    {
        Disabled = 0,

        [Description("15Hz")]
        _15Hz = 15,

        [Description("30Hz")]
        _30Hz = 30,

        [Description("60Hz")]
        _60Hz = 60,

		[Description("100Hz")]
		_100Hz = 100
    }
}
