using NorviMex.Sauron.Network.Command;

namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// The account of the session token sent (fails when the token is no longer valid)
    /// </summary>
    public class GET_LoginWithoutCredential : GetCommand<AccountSmallData>
    {
        public override string RequestURL => "drm/account";
    }
}
