using System.Data;
using NorviMex.Sauron.Log;
using System.IO;

namespace NorviMex.Sauron.Database {
    [System.Serializable]
    public class InstalledProduct {
        public int id;
        public string installationDate;
        public string installationPath;
        public string executableName;

        public string GetCompletePath() {
            return Path.Combine(installationPath, executableName);
        }

        public InstalledProduct(IDataReader reader) {
            // Access the fields by index (avoid reader.GetOrdinal)
            this.id = reader.GetInt32(0);  // Assuming 0 is the index for "id"
            this.installationDate = reader.GetString(1);  // Assuming 1 is the index for "installationDate"
            this.installationPath = reader.GetString(2);  // Assuming 2 is the index for "installationPath"
            this.executableName = reader.GetString(3);  // Assuming 3 is the index for "executableName"

            IFLog.Info = "Create Iproduct ["+id+","+executableName+","+installationPath+"]";
        }

        public InstalledProduct(InstalledProduct prd) {
            this.id = prd.id;
            this.installationDate = prd.installationDate;
            this.installationPath = prd.installationPath;
            this.executableName = prd.executableName;
        }

        public InstalledProduct() {
        }
    }
}
