// Stand-in for Unity's Android PermissionCallbacks: a desktop player grants every permission it is asked for.
using System;

namespace UnityEngine.Android
{
    public class PermissionCallbacks
    {
        public event Action<string> PermissionGranted;
        public event Action<string> PermissionDenied;
        public event Action<string> PermissionDeniedAndDontAskAgain;

        internal void Grant(string permission) => PermissionGranted?.Invoke(permission);
    }
}
