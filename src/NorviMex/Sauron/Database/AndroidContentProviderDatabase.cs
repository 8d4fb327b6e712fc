/*
 * Implements IDatabase on top of a ContentProviderAccess object: each call becomes a provider
 * insert, delete or query, and JSON query results are read into row structs with Newtonsoft.Json.
 * Every table name gets a suffix that SetDev picks from the current backend, so dev data and other
 * data are kept in separate tables. The constructor and OnBackendChanged keep that suffix in step
 * with NetworkData.LocalData. CreateAndInit replaces the provider if it is not initialised and,
 * when error checking was requested, waits for HasContentProviderErrors. That method reads the
 * backend flag from SharedData and then checks three error codes in turn. The table methods call
 * their success callbacks synchronously before returning.
 */
using NorviMex.Sauron;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Network;
using NorviMex.Sauron.Network.Command;
using NorviMex.Tools.Errors;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace NorviMex.Sauron.Database
{
    internal class AndroidContentProviderDatabase : IDatabase
    {
        #region Variables

        private const string TABLE_URL_CACHE = "url_cache";
        private const string TABLE_PRODUCTS = "products";
        /// <summary>
        /// Appended to every table name while the dev backend is active, so "products" becomes
        /// "products_dev".
        /// </summary>
        private const string TABLE_DEV_MOD = "_dev";
        /// <summary>
        /// Every table method goes through this object; CreateAndInit replaces it when it is
        /// missing or reports that it is not initialised.
        /// </summary>
        private ContentProviderAccess provider;
        /// <summary>
        /// Written only by SetDev, together with tableSuffix.
        /// </summary>
        protected bool _isDevBackend = false;
        /// <summary>
        /// Fixed in the constructor; decides whether CreateAndInit waits for the error-code chain
        /// or returns at once.
        /// </summary>
        private bool checkErrorOnInit = false;

        /// <summary>
        /// Empty for every backend except Dev, including Local, so table names pass through
        /// unchanged.
        /// </summary>
        private string tableSuffix = "";

        #endregion

        #region Constructor

        /// <summary>
        /// Takes the suffix from the backend that is already selected, then subscribes so that
        /// later backend switches send queries to the matching tables.
        /// </summary>
        public AndroidContentProviderDatabase(bool checkErrors = true)
        {
            checkErrorOnInit = checkErrors;

            IFLog.Info = "** DATABASE IS CONTENT PROVIDER **";

            provider = new ContentProviderAccess();

            SetDev(NetworkData.LocalData.Backend == BackendType.Dev);
            NetworkData.LocalData.OnBackendChanged += OnBackendChanged;
        }

        #endregion

        #region No Interfaced Methods

        /// <summary>
        /// Peut être dangereux pour l'application pcq bypass l'interface UI
        /// Mais pertinent dans certains contexte de l'application quand l'utilisateur va un peu en dehors des sentiers battus
        /// </summary>
        /// <param name="Callback"></param>
        public void HasContentProviderErrors(Action<bool> Callback)
        {
            // The backend flag is settled first so that the table suffix is correct before any
            // error check runs. Any false answer sets LocalData.backend to Prod, even if it was
            // Local. SetDev is then called directly with the same flag.
            SharedData.GetPropertyBool("isDevBackend", (isDev) =>
            {
                if (isDev)
                {
                    IFLog.Info = "[BACKEND] Force dev backend by content provider database";
                    NetworkData.LocalData.backend = BackendType.Dev;
                }
                else
                {
                    NetworkData.LocalData.backend = BackendType.Prod;
                }

                SetDev(isDev);

                IFLog.Info = "[ContentProviderAccess] Start testing error SR-005";

                //Check error 005
                ErrorProvider.CheckErrorByCode("SR-005", (result005) =>
                {
                    if (result005)
                    {
                        IFLog.Info = "[ContentProviderAccess] Error triggered SR-005";
                        Callback?.Invoke(true);
                        return;
                    }

                    IFLog.Info = "[ContentProviderAccess] Start testing error SR-006";

                    //Check error 006
                    ErrorProvider.CheckErrorByCode("SR-006", (result006) =>
                    {
                        if (result006)
                        {
                            IFLog.Info = "[ContentProviderAccess] Error triggered SR-006";
                            Callback?.Invoke(true);
                            return;
                        }

                        IFLog.Info = "[ContentProviderAccess] Start testing error SR-007";

                        //Check error 007
                        ErrorProvider.CheckErrorByCode("SR-007", (result007) =>
                        {
                            if (result007)
                            {
                                IFLog.Info = "[ContentProviderAccess] Error triggered SR-007";
                                Callback?.Invoke(true);
                                return;
                            }

                            Callback?.Invoke(false);
                            return;
                        });

                        return;
                    });

                    return;
                });

                return;
            });
        }

        /// <summary>
        /// Subscribed in the constructor; any backend other than Dev clears the suffix.
        /// </summary>
        protected void OnBackendChanged(BackendType backend)
        {
            SetDev(backend == BackendType.Dev);
        }

        #endregion

        /// <summary>
        /// The only place where the flag and the suffix change, so they always agree.
        /// </summary>
        private void SetDev(bool value)
        {
            _isDevBackend = value;
            tableSuffix = _isDevBackend ? TABLE_DEV_MOD : "";
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside the quoted selection strings built
        /// below; for example it's becomes it''s. Null stays null, and concatenating it gives an
        /// empty match such as key = ''.
        /// </summary>
        private static string EscapeValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region Interfaced Methods

        /// <summary>
        /// Polls every 10 ms on a local flag that the error-check callback clears, so it returns
        /// only after HasContentProviderErrors has called back. The boolean result is ignored here;
        /// only the side effects on the backend and the suffix remain.
        /// </summary>
        public async Task CreateAndInit()
        {
            // Keeps a working provider and rebuilds only a missing or uninitialised one.
            if (provider == null || !provider.IsInitialised())
            {
                provider = new ContentProviderAccess();
            }

            if (checkErrorOnInit)
            {
                bool errorCheckRunning = true;

                HasContentProviderErrors((v) =>
                {
                    errorCheckRunning = false;
                });

                while (errorCheckRunning)
                {
                    await Task.Delay(10);
                }
            }
            else
            {
                await Task.CompletedTask;
                return;
            }
        }

        public void CreateDataTable(string name)
        {
            provider.CreateDataTable(name + tableSuffix);
        }

        public void DeleteDataInTable(string tableName, string key, Action SuccessCallback)
        {
            // The key is matched by quoted string equality, and the callback fires right after the
            // delete call with no result checked.
            provider.Delete(tableName + tableSuffix, "key = '" + EscapeValue(key) + "'");

            SuccessCallback?.Invoke();
        }

        /// <summary>
        /// Returns only the value column of each row, in query order. An empty or whitespace
        /// response, or an empty array, gives an empty array rather than null.
        /// </summary>
        public void GetAllDataInTable(string tableName, Action<string[]> SuccessCallback)
        {
            string[] data = new string[0];

            string json = provider.Query(tableName + tableSuffix, null, null, null, null);

            if (!string.IsNullOrWhiteSpace(json))
            {
                PropertyRow[] rows = JsonConvert.DeserializeObject<PropertyRow[]>(json);

                if (rows != null && rows.Length > 0)
                {
                    data = new string[rows.Length];

                    for (int i = 0; i < rows.Length; i++)
                    {
                        data[i] = rows[i].value;
                    }
                }
            }

            SuccessCallback?.Invoke(data);
        }

        public void GetCacheData(string url, Action<string> SuccessCallback)
        {
            // Cleaned the same way as in InsertCacheData, so a lookup matches the form that was
            // stored.
            url = NetworkUtility.CleanupURL(url);

            string json = provider.SimpleQuery(TABLE_URL_CACHE + tableSuffix, "url = '" + EscapeValue(url) + "'");

            if (!string.IsNullOrWhiteSpace(json))
            {
                URLRow[] rows = JsonConvert.DeserializeObject<URLRow[]>(json);

                if (rows != null && rows.Length > 0)
                {
                    // When several rows match the URL, the content of the first one is returned.
                    SuccessCallback?.Invoke(rows[0].content);
                    return;
                }
            }

            // A miss reaches the callback as an empty string.
            SuccessCallback?.Invoke("");
        }

        public void GetDataInTable(string tableName, string key, Action<string> SuccessCallback)
        {
            string json = provider.SimpleQuery(tableName + tableSuffix, "key = '" + EscapeValue(key) + "'");

            if (!string.IsNullOrWhiteSpace(json))
            {
                // The default row has a null key, so an empty array falls through to the
                // empty-string callback below.
                PropertyRow row = new PropertyRow();

                PropertyRow[] rows = JsonConvert.DeserializeObject<PropertyRow[]>(json);

                if (rows != null && rows.Length > 0)
                {
                    row = rows[0];
                }

                // A row whose key is empty or whitespace also counts as a miss.
                if (!string.IsNullOrWhiteSpace(row.key))
                {
                    SuccessCallback?.Invoke(row.value);
                    return;
                }
            }

            SuccessCallback?.Invoke("");
        }

        public string GetDBFilePath()
        {
            return "";
        }

        public void GetProductById(int id, Action<InstalledProduct> SuccessCallback)
        {
            InstalledProduct product = null;

            // The id is quoted as text in the selection, for example id = '42'.
            string json = provider.SimpleQuery(TABLE_PRODUCTS + tableSuffix, "id = '" + id + "'");

            if (!string.IsNullOrWhiteSpace(json))
            {
                InstalledProduct[] products = JsonConvert.DeserializeObject<InstalledProduct[]>(json);

                // A first row with id 0 counts as not found, so the callback gets null.
                if (products != null && products.Length > 0 && products[0].id != 0)
                {
                    product = products[0];
                }
            }

            SuccessCallback?.Invoke(product);
        }

        public void GetProducts(Action<InstalledProduct[]> SuccessCallback)
        {
            // A null selection asks for every row in the products table.
            string json = provider.SimpleQuery(TABLE_PRODUCTS + tableSuffix, null);

            if (!string.IsNullOrWhiteSpace(json))
            {
                InstalledProduct[] products = JsonConvert.DeserializeObject<InstalledProduct[]>(json);

                // The deserialised array is passed on as it is, so it can be empty; null is passed
                // when the provider returned nothing.
                SuccessCallback?.Invoke(products);
            }
            else
            {
                SuccessCallback?.Invoke(null);
            }
        }

        public void InsertCacheData(string url, string json, Action SuccessCallback)
        {
            System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();

            // The URL is cleaned before storing so that GetCacheData and RemoveCacheData, which
            // clean it the same way, find this row.
            data.Add("url", NetworkUtility.CleanupURL(url));
            data.Add("content", json);

            provider.Insert(TABLE_URL_CACHE + tableSuffix, data);

            SuccessCallback?.Invoke();
        }

        public void InsertProduct(InstalledProduct prd, Action SuccessCallback, Action<RequestError> CallbackError)
        {
            System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();

            // The id is stored as text, and the three string fields go under their own column
            // names.
            data.Add("id", prd.id.ToString());
            data.Add("last_installation_date", prd.installationDate);
            data.Add("installation_path", prd.installationPath);
            data.Add("executable", prd.executableName);

            provider.Insert(TABLE_PRODUCTS + tableSuffix, data);
            SuccessCallback?.Invoke();
        }

        public void RemoveCacheData(string url, Action SuccessCallback, Action<RequestError> CallbackError)
        {
            url = NetworkUtility.CleanupURL(url);

            // Uses the same URL cleanup and quoting as the lookup, so the delete targets the
            // cached row.
            provider.Delete(TABLE_URL_CACHE + tableSuffix, "url = '" + EscapeValue(url) + "'");

            SuccessCallback?.Invoke();
        }

        public void RemoveProductById(int id, Action SuccessCallback)
        {
            // Here the id is compared without quotes, unlike in GetProductById.
            provider.Delete(TABLE_PRODUCTS + tableSuffix, "id = " + id);

            SuccessCallback?.Invoke();
        }

        public void SetDataInTable(string name, string key, string value, Action SuccessCallback = null)
        {
            // Key and value go to InsertInData as separate arguments, so no quoting or escaping is
            // applied here.
            provider.InsertInData(name + tableSuffix, key, value);

            SuccessCallback?.Invoke();
        }

        #endregion

        #region Structures

        /// <summary>
        /// One row of a key-value table in the provider's JSON; Newtonsoft.Json fills the fields by
        /// matching their names to the JSON properties, ignoring case.
        /// </summary>
        [Serializable]
        public struct PropertyRow
        {
            public string key;
            public string value;
        }

        /// <summary>
        /// One row of the URL cache table; only content is read from it.
        /// </summary>
        [Serializable]
        public struct URLRow
        {
            public int id;
            public string url;
            public string content;
        }

        [Serializable]
        public struct ProductRow
        {
            public int id;
            public string last_installation_date;
            public string installation_path;
            public string executable;
        }

        #endregion
    }
}
