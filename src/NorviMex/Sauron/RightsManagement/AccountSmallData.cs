using System;

namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// The account signed in, as the backend sends it
    /// </summary>
    [Serializable]
    public struct AccountSmallData
    {
        public int id;
        public string mail;
        public string groupBundleName;
    }
}
