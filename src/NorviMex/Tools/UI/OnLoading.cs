using NorviMex.Tools.Core.Event;
using NorviMex.Tools.Localization;

namespace NorviMex.Tools.UI
{
    /// <summary>Shows the loading screen (with a sentence, or keeping the shown one) or hides it.</summary>
    public class OnLoading : CoreEvent
    {
        private const string _key = "OnLoading";
        public bool show;
        public LanguageCode message;

        public OnLoading() : base()
        {
            show = true;
        }

        public OnLoading(LanguageCode message) : base()
        {
            show = true;
            this.message = message;
        }

        public OnLoading(bool show) : base()
        {
            this.show = show;
        }

        public override string GetKey()
        {
            return _key;
        }
    }
}
