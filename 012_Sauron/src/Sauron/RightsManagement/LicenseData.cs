using System;

namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// A licence as the backend sends it
    /// </summary>
    [Serializable]
    public struct LicenseData
    {
        public bool? canBeUsed;
    }
}
