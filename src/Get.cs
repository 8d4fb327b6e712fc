/// <summary>
/// Static shortcut to the single EventManager; reading Event may create it, while
/// IsEventInstanciated checks without creating one.
/// </summary>
public static class Get
{
    public static NorviMex.Tools.Core.Event.EventManager Event
    {
        get
        {
            return NorviMex.Tools.Core.Event.EventManager.Instance;
        }
    }

    public static bool IsEventInstanciated
    {
        get
        {
            return NorviMex.Tools.Core.Event.EventManager.IsInstanciated;
        }
    }
}
