namespace NorviMex.Sauron
{
    /// <summary>
    /// Codes of the errors raised on the device (not by the server)
    /// </summary>
    public static class ErrorCode
    {
        public const int Unkown = 0;
        public const int Deserializing = 1;
    }
}
