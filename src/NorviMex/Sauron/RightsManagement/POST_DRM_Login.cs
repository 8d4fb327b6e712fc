using System;
using NorviMex.Sauron.Network.Command;

namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// Sign in with mail and password: the backend gives the account and its session token
    /// </summary>
    public class POST_DRM_Login : PostCommand<LoginInput, POST_DRM_Login.Output>
    {
        public POST_DRM_Login(LoginInput input) : base(input)
        {
        }

        public override string RequestURL => "drm/login";

        [Serializable]
        public struct Output
        {
            public string token;
            public AccountSmallData account;
        }
    }
}
