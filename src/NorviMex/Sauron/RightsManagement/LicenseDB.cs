/*
 * Keeps an account's licences in a local database table named after the account, one JSON row per
 * licence keyed by its id. The constructor creates the table and sets IsValid; the other methods
 * use the table name without checking IsValid.
 */
using System;
using System.Linq;
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Log;
using Newtonsoft.Json;

namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// The licences of an account kept on the device (one row a licence, by id, as JSON)
    /// </summary>
    public class LicenseDB
    {
        private string tableName;

        public bool IsValid { get; private set; }

        public LicenseDB(string accountId)
        {
            // IsValid turns true only after the table is created; a blank account id or a failed
            // creation leaves it false and tableName unset.
            IsValid = false;

            if (string.IsNullOrWhiteSpace(accountId))
            {
                IFLog.Error = "[DB] Create licence table error. Account is empty";
                return;
            }

            try
            {
                // Account ids that differ only in case or in removed characters share one table.
                tableName = "licenses_" + LocalDatabase.RemoveSpecialCharacters(accountId).ToLower();
                LocalDatabase.CreateDataTable(tableName);
            }
            catch (Exception e)
            {
                IFLog.Error = e.Message;
                return;
            }

            IsValid = true;
        }

        public void AddLicense(LicenseData license, Action Callback = null)
        {
            LocalDatabase.SetDataInTable(tableName, license.id.ToString(), JsonConvert.SerializeObject(license), Callback);
        }

        public void DeleteLicense(int id)
        {
            LocalDatabase.DeleteDataInTable(tableName, id.ToString(), null);
        }

        public void GetAllRawData(Action<string[]> Callback)
        {
            LocalDatabase.GetAllDataInTable(tableName, Callback);
        }

        /// <summary>
        /// Licences that authorize the product
        /// </summary>
        public void GetLicensesByProductID(int productId, Action<LicenseData[]> Callback)
        {
            // For product 7, a licence listing [3, 7] matches, and so does one whose own product
            // id is 7; a licence with neither the list nor a product is left out.
            GetAllRawData(rows => Callback?.Invoke(rows.Select(JsonConvert.DeserializeObject<LicenseData>)
                .Where(l => (l.authorizedProducts != null && l.authorizedProducts.Contains(productId)) || l.product?.id == productId)
                .ToArray()));
        }
    }
}
