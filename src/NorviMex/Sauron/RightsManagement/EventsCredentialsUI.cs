/*
 * Declares three event classes, each returning a fixed key string. One carries
 * CredentialsParameters to set up a credentials UI, one asks to show or hide it, and one carries a
 * message with a gravity and a code. MessageGravity is declared in the parent NorviMex.Sauron
 * namespace.
 */
using NorviMex.Sauron.Network.Request;
using NorviMex.Tools.Core.Event;
using static NorviMex.Tools.Core.Event.Listener;
using UnityEngine;

namespace NorviMex.Sauron
{
    public enum MessageGravity
    {
        Error,
        Warning,
        Info
    }
}

namespace NorviMex.Sauron.RightsManagement
{
    public class OnSetupDRMUI : CoreEvent
    {
        private const string _Key = "OnSetupDRMUI";
        /// <summary>
        /// Nothing in this class sets it. OfflineDRM.ShowMessage reads it right after Trigger to
        /// decide whether a UI took the request, so a handler has to set it true to claim the
        /// message.
        /// </summary>
        public bool HasBeenAnswered;
        public CredentialsParameters parameters;

        public OnSetupDRMUI()
        {
            parameters = null;
        }

        public OnSetupDRMUI(CredentialsParameters parameters)
        {
            this.parameters = parameters;
        }

        public override string GetKey()
        {
            return _Key;
        }
    }

    public class OnShowCredentialsUI : CoreEvent
    {
        private const string _Key = "OnAskCredentials";
        public bool show;

        public OnShowCredentialsUI()
        {
            show = false;
        }

        public OnShowCredentialsUI(bool show)
        {
            this.show = show;
        }

        public override string GetKey()
        {
            return _Key;
        }
    }

    public class OnDRMMessageToDisplay : CoreEvent
    {
        private const string _Key = "OnDRMMessageToDisplay";
        public string       message;
        public MessageGravity gravity;
        public int code;

        public OnDRMMessageToDisplay()
        {
            gravity = MessageGravity.Info;
            code= 0;
            message = "";
        }

        /// <summary>
        /// Copies Code and Message from the error and always uses Error gravity.
        /// </summary>
        public OnDRMMessageToDisplay(RequestError error)
        {
            gravity = MessageGravity.Error;
            code = error.Code;
            this.message = error.Message;
        }

        public OnDRMMessageToDisplay(MessageGravity gravity, int code, string message)
        {
            this.gravity = gravity;
            this.code = code;
            this.message = message;
        }

        public override string GetKey()
        {
            return _Key;
        }
    }
}
