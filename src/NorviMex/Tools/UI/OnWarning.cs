using System;
using NorviMex.Tools.Core.Event;
using NorviMex.Tools.Localization;

namespace NorviMex.Tools.UI
{
    /// <summary>Shows a warning (a sentence or a text); its callback runs once the user closes it.</summary>
    public class OnWarning : CoreEvent
    {
        private const string _key = "OnWarning";
        public LanguageCode code;
        public string message;
        public Action callback;

        public OnWarning() : base() { }

        public OnWarning(LanguageCode code, Action callback) : base()
        {
            this.code = code;
            this.callback = callback;
        }

        public OnWarning(string message, Action callback) : base()
        {
            this.message = message;
            this.callback = callback;
        }

        public override string GetKey()
        {
            return _key;
        }
    }
}
