/*
 * Event that carries the token and mail of a fresh login, raised by AppLicense after the session
 * is set up; its key is OnLoggedIn, not the class name.
 */
using NorviMex.Sauron.Network.Command;
using NorviMex.Tools.Core.Event;
using NorviMex.Tools.Core.Services;

public class OnLoggedInWithCredential : CoreEvent
{
    #region Static and constant stuff
    private const string KEY = "OnLoggedIn";
    #endregion
    public string mail;
    public string token;
    public OnLoggedInWithCredential(string t, string m)
    {
        token = t;
        mail = m;
    }

    public OnLoggedInWithCredential()
    {
        token = "";
        mail = "";
    }

    public override string GetKey()
    {
        return KEY;
    }
}
