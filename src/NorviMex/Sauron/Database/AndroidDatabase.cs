/*
 * Places the AbstractDatabase file, named by GetDBName, inside the device temporary folder
 * returned by ImplementationSelector.
 */
using System.IO;
using UnityEngine;

namespace NorviMex.Sauron.Database
{
    internal class AndroidDatabase : AbstractDatabase
    {
        #region Constructor

        public AndroidDatabase()
        {
        }

        #endregion

        #region Public Methods

        public override string GetDBFilePath()
        {
            return Path.Combine(ImplementationSelector.DeviceTemporaryFolder(), GetDBName());
        }

        #endregion
    }
}
