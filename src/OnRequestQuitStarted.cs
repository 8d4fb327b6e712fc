/*
 * Event raised before quitting, carrying the delay in seconds until the quit.
 */
using NorviMex.Tools.Core.Event;

public class OnRequestQuitStarted : CoreEvent
{
    private const string KEY = "OnRequestQuitStarted";
    public float delay;

    public override string GetKey()
    {
        return KEY;
    }
}
