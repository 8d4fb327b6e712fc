using System;
using NorviMex.Sauron.Network.Command;

/// <summary>
/// Asks the backend to send a new-password mail to the account of this mail
/// </summary>
public class POST_ForgotPassword : PostCommand<POST_ForgotPassword.Input, bool>
{
    [Serializable]
    public struct Input
    {
        public string mail;
    }

    public POST_ForgotPassword(Input i) : base(i)
    {
    }

    public override string RequestURL => "drm/forgot-password";
}
