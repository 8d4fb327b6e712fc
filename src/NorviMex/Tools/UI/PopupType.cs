/*
 * The kinds of popup: good, warning, error and info.
 */
namespace NorviMex.Tools.UI
{
    public enum PopupType
    {
        Good,
        Warning,
        Error,
        Info
    }
}
