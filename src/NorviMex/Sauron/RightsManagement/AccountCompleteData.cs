/*
 * Flat, logic-free record of account fields. Most numeric and boolean fields are nullable, so a
 * value that is never assigned stays null instead of reading as zero or false. Callers must test
 * HasValue before reading them.
 */
using UnityEngine;
using NativeWebSocket;
using NorviMex.Sauron.Network.Request;


namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// Structure with all data provides by the backend about a user
    /// </summary>
    public struct AccountCompleteData
    {
        public int? id;
        public string name;
        public string phone;
        public string companyName;
        public string mail;
        public string pic;
        public int? accessLevel;
        public string tokens;
        public string registerDate;
        public int? newsletter;
        public string groupId;
        public string groupBundleName;
        public string preferredLanguage;
        public string country;
        public string notes;
        public int? gotFreeTrial;
        public int? gotFreeTrialAsked;
        public int? activated;
        public int? disabled;
        public int? activity;
        public bool? firstConnectionPassed;
        public bool? tutorialPassed;
        public string token;
    }
}
