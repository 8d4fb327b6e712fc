using NorviMex.Sauron.Network.Request;
using NativeWebSocket;
using UnityEngine;

namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// DRM that can be used
    /// </summary>
    public enum DRMEnum
    {
        NoDRM,
        [InspectorName("IF DRM")]
        ImmersiveDRM,
        ViveportDRM,
        ImmerseDRM,
        OfflineDRM
    }
}
