/*
 * Places the AbstractDatabase file in the device temporary folder, like the Android file storage,
 * but first creates that folder. CreateDirectory does nothing if the folder already exists.
 */
using System.IO;
using NorviMex.Sauron.Network.Command;
using UnityEngine;

namespace NorviMex.Sauron.Database
{
    internal class PCDatabase : AbstractDatabase
    {
        #region Constructor

        public PCDatabase()
        {
        }

        #endregion

        #region Public Methods

        public override string GetDBFilePath()
        {
            Directory.CreateDirectory(ImplementationSelector.DeviceTemporaryFolder());
            return Path.Combine(ImplementationSelector.DeviceTemporaryFolder(), GetDBName());
        }

        #endregion
    }
}
