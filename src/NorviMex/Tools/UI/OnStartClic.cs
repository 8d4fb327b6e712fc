using NorviMex.Tools.Core.Event;

namespace NorviMex.Tools.UI
{
    /// <summary>Sent when the main menu's start button is clicked.</summary>
    public class OnStartClic : CoreEvent
    {
        private const string _key = "OnStartClic";

        public override string GetKey()
        {
            return _key;
        }
    }
}
