using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace NorviMex.Tools.DeviceSwitcher
{
    /// <summary>
    /// Three quality levels with explicit values 0 to 2. Low is the default.
    /// </summary>
    public enum QualityLevelEnum
    {
        Low = 0,

        Medium = 1,

        High = 2
    }
}
