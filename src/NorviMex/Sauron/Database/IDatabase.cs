using System;
using System.Threading.Tasks;
using NorviMex.Sauron.Network.Request;

namespace NorviMex.Sauron.Database
{
    /// <summary>
    /// Define all the methods of a Database
    /// It is used as a facade
    /// </summary>
    public interface IDatabase
    {
        /// <summary>
        /// Generates the database file, plus all its tables. 
        /// If the database already exists, it will not be overridden
        /// </summary>
        Task CreateAndInit();

        /// <summary>
        /// Get the Cache data in the database
        /// </summary>
        /// <param name="url"> URL to match </param>
        void GetCacheData(string url, Action<string> SuccessCallback);


        /// <summary>
        /// Insert a new cache item into the Database
        /// </summary>
        void InsertCacheData(string url, string json, Action SuccessCallback);

        /// <summary>
        /// Remove a cache data on the local database
        /// </summary>
        /// <param name="url">url of the cache data to remove</param>
        void RemoveCacheData(string url, Action SuccessCallback, Action<RequestError> CallbackError);

        void GetProductById(int id, Action<InstalledProduct> SuccessCallback);

        void InsertProduct(InstalledProduct prd, Action SuccessCallback, Action<RequestError> CallbackError);

        string GetDBFilePath();

        void GetProducts(Action<InstalledProduct[]> SuccessCallback);

        void RemoveProductById(int id, Action SuccessCallback);

        #region Private tables

        void CreateDataTable(string name);

        void SetDataInTable(string name, string key, string value, Action SuccessCallback = null);

        void GetDataInTable(string name, string key, Action<string> SuccessCallback);

        void DeleteDataInTable(string tableName, string key, Action SuccessCallback);

        void GetAllDataInTable(string tableName, Action<string[]> SuccessCallback);

        #endregion
    }
}
