/*
 * Builds a PostCommand for the logs request URL, passing the log text to the base constructor and
 * the mail to AddUrlVariable.
 */
using NorviMex.Sauron.Network.Command;
using NorviMex.Sauron.Network;

namespace NorviMex.Sauron.Log
{
    public class POST_UserLogs : PostCommand<string, bool>
    {
        public POST_UserLogs(string mail, string logs) : base(logs)
        {
            AddUrlVariable(mail);
        }

        public override string RequestURL => "logs";
    }
}
