/*
 * Static front for local storage. Connect picks the content-provider implementation on Android and
 * PCDatabase on every other platform, then awaits its CreateAndInit. Every other method forwards
 * to that single instance, so Connect must run first because the field starts unset. The command
 * methods serve network commands from the URL cache instead of the network. Get, Post and PostForm
 * commands load the cached JSON for their complete URL, CacheCommand stores a GET command's JSON,
 * and SendCommandDelete removes the cached entry.
 */
using NorviMex.Sauron.Network.Command;
using System;
using System.Text;
using System.Threading.Tasks;

namespace NorviMex.Sauron.Database
{
    public static class LocalDatabase
    {
        #region Variables

        /// <summary>
        /// Set only by Connect; calling Connect again replaces the instance.
        /// </summary>
        private static IDatabase database;

        #endregion

        #region Public Methods

        #region General

        public static async Task Connect(bool checkForErrors = true)
        {
            // checkForErrors is used only by the Android implementation.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                database = new AndroidContentProviderDatabase(checkForErrors);
            else
                database = new PCDatabase();

            await database.CreateAndInit();
        }

        public static void CreateDataTable(string tableName)
        {
            database.CreateDataTable(tableName);
        }

        public static void SetDataInTable(string tableName, string key, string value, Action SuccessCallback = null)
        {
            database.SetDataInTable(tableName, key, value, SuccessCallback);
        }

        public static void GetDataInTable(string tableName, string key, Action<string> SuccessCallback)
        {
            database.GetDataInTable(tableName, key, SuccessCallback);
        }

        public static void DeleteDataInTable(string tableName, string key, Action Callback)
        {
            database.DeleteDataInTable(tableName, key, Callback);
        }

        public static void GetAllDataInTable(string tableName, Action<string[]> Callback)
        {
            database.GetAllDataInTable(tableName, Callback);
        }

        #endregion

        #region Network

        #region Delete

        public static void SendCommandDelete<O>(DeleteCommand<O> command, Action Callback)
        {
            // Drops the cached response for the command's URL; no error callback is supplied.
            database.RemoveCacheData(command.GetCompleteURL(), Callback, null);
        }

        #endregion

        #region Get

        public static void GetInstalledProductByID(int id, Action<InstalledProduct> Callback)
        {
            database.GetProductById(id, Callback);
        }

        public static void RemoveInstalledProductByID(int id, Action Callback)
        {
            database.RemoveProductById(id, Callback);
        }

        public static void InsertInstalledProduct(InstalledProduct prd, Action Callback, Action<RequestError> ErrorCallback)
        {
            database.InsertProduct(prd, Callback, ErrorCallback);
        }

        public static void SendCommandGet<O>(GetCommand<O> command, Action Callback)
        {
            // On Android a cache miss arrives as an empty string, and it is still passed to
            // SetOutputDataFromJSON. Callback is invoked without a null check, so it must be
            // supplied.
            database.GetCacheData(command.GetCompleteURL(), (str) =>
            {
                command.SetOutputDataFromJSON(str);
                Callback.Invoke();
            });
        }

        public static void SendCommandPost<I, O>(PostCommand<I, O> command, Action Callback)
        {
            database.GetCacheData(command.GetCompleteURL(), (str) =>
            {
                command.SetOutputDataFromJSON(str);
                Callback.Invoke();
            });
        }

        public static void SendCommandPostForm<O>(PostCommandForm<O> command, Action Callback)
        {
            database.GetCacheData(command.GetCompleteURL(), (str) =>
            {
                command.SetOutputDataFromJSON(str);
                Callback.Invoke();
            });
        }

        #endregion

        #region Post

        public static void CacheCommand<O>(GetCommand<O> command, Action Callback)
        {
            try
            {
                // The command's JSON is stored under its complete URL, which is the same key the
                // SendCommand methods read back.
                database.InsertCacheData(command.GetCompleteURL(), command.json, Callback);
            }
            catch (Exception e)
            {
                // Any exception from the insert is logged and the callback still runs, so callers
                // continue as if caching had finished.
                Log.IFLog.Error = e.Message;

                Callback.Invoke();
            }
        }

        public static void GetInstalledProducts(Action<InstalledProduct[]> Callback)
        {
            database.GetProducts(Callback);
        }

        #endregion

        #endregion

        /// <summary>
        /// Keeps only ASCII digits, letters and underscores, so "my-table 1" becomes "mytable1".
        /// Accented letters such as é are dropped too, and a null str throws when it is enumerated.
        /// </summary>
        public static string RemoveSpecialCharacters(string str)
        {
            StringBuilder sb = new StringBuilder();

            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_')
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        #endregion
    }
}
