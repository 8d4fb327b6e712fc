namespace NorviMex.Sauron
{
    /// <summary>
    /// Codes of the errors raised on the device (not by the server)
    /// </summary>
    public static class ErrorCode
    {
        public const int Unkown = 0;
        public const int Deserializing = 1;
        public const int USERDATABASE_NOT_INITIALIZED = 2;
        public const int INVALID_LICENSE_INACTIVE_OFFLINE = 3;
        public const int INVALID_LICENSE_EXPIRED_OFFLINE = 4;
        public const int INVALID_LICENSE_UNKNOWN_OFFLINE = 5;
        public const int INVALID_LICENSE_INACTIVE_ONLINE = 6;
        public const int REQUEST_UNAVAILABLE = 7;
    }
}
