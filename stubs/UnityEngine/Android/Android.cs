// Stand-in for Unity's Android bridge. This is not an Android device: every Java call throws
// AndroidJavaException, as it does off-device; permissions are those of a desktop player (all granted).
using System;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected AndroidJavaObject() { }

        public AndroidJavaObject(string className, params object[] args) => throw OffDevice(className);

        protected static AndroidJavaException OffDevice(string what)
            => new AndroidJavaException("java.lang.ClassNotFoundException: " + what + " (no Android runtime on this platform)");

        public void Call(string methodName, params object[] args) => throw OffDevice(methodName);
        public T Call<T>(string methodName, params object[] args) => throw OffDevice(methodName);
        public void CallStatic(string methodName, params object[] args) => throw OffDevice(methodName);
        public T CallStatic<T>(string methodName, params object[] args) => throw OffDevice(methodName);
        public T Get<T>(string fieldName) => throw OffDevice(fieldName);
        public T GetStatic<T>(string fieldName) => throw OffDevice(fieldName);
        /// <summary>
        /// Does nothing, since no Java object is ever made, while Unity's Dispose releases the
        /// object's Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) => throw OffDevice(className);
    }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        public static bool HasUserAuthorizedPermission(string permission) => true;

        public static void RequestUserPermission(string permission, PermissionCallbacks callbacks) => callbacks?.Grant(permission);
    }
}
