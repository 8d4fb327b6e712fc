using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace NorviMex.Tools.DeviceSwitcher
{
    public enum MemorylessDepthEnum
    {
        Unused,

        Forced,

        Automatic
    }
}
