/*
 * The mail and password body that POST_DRM_Login sends to sign in.
 */
using System;

namespace NorviMex.Sauron.RightsManagement
{
    [Serializable]
    public struct LoginInput
    {
        public string mail;
        public string password;
    }
}
