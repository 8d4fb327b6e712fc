using NorviMex.Sauron.Log;

namespace NorviMex.Sauron
{
    /// <summary>
    /// Error when request failed
    /// </summary>
    public abstract class RequestError
    {
        /// <summary>
        /// true if the device can't join the server
        /// </summary>
        public bool IsNetworkError { get; private set; }
        /// <summary>
        /// true if the server refuse the request and return an error
        /// </summary>
        public bool IsServerError { get; protected set; }
        /// <summary>
        /// error code
        /// </summary>
        public int Code { get; private set; }
        /// <summary>
        /// error message wich explain the problem
        /// </summary>
        public string Message { get; private set; }

        public RequestError(bool isNetwork, int code, string message)
        {
            IsNetworkError = isNetwork;
            IsServerError = !isNetwork;
            Code = code;
            Message = message;
        }
    }

    public class RequestErrorNetwork : RequestError
    {
        public RequestErrorNetwork(int code, string message) : base(true, code, message)
        {
            IFLog.Error = "[Request Network Error] " + code + " - " + message;
        }
    }
    
    public class RequestErrorServer : RequestError
    {
        public RequestErrorServer(int code, string message) : base(false, code, message)
        {
            IFLog.Error = "[Request Server Error] " + code + " - " + message;
        }
    }
    
    public class RequestErrorLocal : RequestError
    {
        public RequestErrorLocal() : this(ErrorCode.Unkown, "")
        {
        }

        public RequestErrorLocal(int code, string message) : base(false, code, message)
        {
            IsServerError = false;
            IFLog.Error = "[Request Local Error] " + code + " - " + message;
        }
    }
}
