using System;

namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// A licence as the backend sends it (dates in ms since epoch)
    /// </summary>
    [Serializable]
    public struct LicenseData
    {
        public int? id;
        public int userAccountID;
        public int[] authorizedProducts;
        public Product? product;
        public bool? canBeUsed;
        public bool? active;
        public bool? linkedToThisDevice;
        public long? beginDate;
        public long? endDate;
        public Validity? validityTime;
        public string licenceType;

        [Serializable]
        public struct Product
        {
            public int id;
            public string img;
            public Name name;
        }

        [Serializable]
        public struct Name
        {
            public string fr;
            public string en;
        }

        /// <summary>
        /// How long the licence lasts once activated
        /// </summary>
        [Serializable]
        public struct Validity
        {
            public int y;
            public int m;
            public int d;
        }
    }
}
