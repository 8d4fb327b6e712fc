/*
 * Keeps one SQLite connection to a local file and runs every read and write through two helpers
 * that open it, execute a parameterized command, pass the result to a callback and then close it.
 * CreateAndInit must run first, since it creates the connection and the url_cache, products,
 * reports and properties tables, and every other method uses dbConn. The shared counter lockOpen
 * lets overlapping commands keep the connection open until the last one ends. Generic key/value
 * tables, a URL-to-content cache and an installed-products table are all reached this way, and
 * query results come back only through callbacks.
 */
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Network;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using UnityEngine;

namespace NorviMex.Sauron.Database
{
    /// <summary>
    /// Subclasses supply only the file location through GetDBFilePath; all SQL is built here.
    /// </summary>
    public abstract class AbstractDatabase : IDatabase
    {
        /// <summary>
        /// Shared by every command; created in CreateAndInit, then opened and closed by OpenDB and
        /// CloseDB around each command.
        /// </summary>
        protected DbConnection dbConn = null;
        /// <summary>
        /// Number of commands currently between OpenDB and CloseDB. The first one opens the
        /// connection and it closes only when the count returns to 0, so a finishing command does
        /// not close the connection under another one still running.
        /// </summary>
        private int lockOpen = 0;

        public string GetDBName()
        {
            // The backend name is lower-cased so each backend gets its own file: if the backend's
            // name were Dev, this would give sauron_dev.s3db.
            return "sauron_" + NetworkData.LocalData.Backend.ToString().ToLower() + ".s3db";
        }

        /// <summary>
        /// Returns only the file path; CreateAndInit prefixes it with URI=file: to form the SQLite
        /// connection string.
        /// </summary>
        public abstract string GetDBFilePath();

        private void OpenDB()
        {
            // Counted before the state check so that every OpenDB, including one that finds the
            // connection already open, is matched by exactly one CloseDB.
            lockOpen++;
            if (dbConn.State != ConnectionState.Open)
            {
                dbConn.Open();
            }
        }
        private void CloseDB()
        {
            lockOpen--;
            // Example: two overlapping commands take the count from 0 to 1 to 2; the first to
            // finish drops it to 1 and leaves the connection open, and the second drops it to 0
            // and closes it.
            if (lockOpen == 0)
            {
                dbConn.Close();
            }
            if(lockOpen < 0)
            {
                IFLog.Error = "LockOpen Integer shouldn't be smaller than 0. there is a problem ! " + lockOpen;
            }
        }

        public async Task CreateAndInit()
        {
            string path = "URI=file:" + GetDBFilePath();

            // Replaces any previous connection object; until this runs, dbConn is null and every
            // other method fails on dbConn.CreateCommand.
            dbConn = new SqliteConnection(path);
            DbCommand create_cmd = dbConn.CreateCommand();
            IFLog.Info = "[DB] Create or init database at [" + path + "]\nstate:" + dbConn.State.ToString() + "";


            /*DATABASE INIT*/
            create_cmd.CommandText = "create table if not exists url_cache (id integer primary key autoincrement, url varchar unique, content varchar);"
                + "create table if not exists products (id integer primary key, last_installation_date text, installation_path text, executable text);"
                + GetCreateDataTableCommand(ReportsData.TABLE_NAME)
                + GetCreateDataTableCommand(SharedData.TABLE_NAME);

            // The single command text holds four create statements, and the reports and properties
            // tables get the same key/value layout as CreateDataTable. This call is awaited,
            // unlike those in the other methods, so the caller can wait until the tables exist
            // before issuing commands.
            await ExecuteReaderCommandAsync(create_cmd, null);
        }

        private static string QuoteIdentifier(string name)
        {
            // Table names can't be bound as parameters, so they are quoted as SQL identifiers
            // instead: the name is wrapped in double quotes and inner quotes are doubled, so
            // my"tab becomes "my""tab". A null name becomes an empty quoted name.
            return "\"" + (name ?? "").Replace("\"", "\"\"") + "\"";
        }

        public string GetCreateDataTableCommand(string tableName)
        {
            // The key column is the primary key, so a table holds at most one row per key; the
            // replace into in SetDataInTable relies on this to overwrite a value instead of adding
            // a second row.
            return "create table if not exists " + QuoteIdentifier(tableName) + " (key text primary key, value text);";
        }

        public void CreateDataTable(string tableName)
        {
            DbCommand create_cmd = dbConn.CreateCommand();
            create_cmd.CommandText = GetCreateDataTableCommand(tableName);

            IFLog.Info = "[DB] Create or init data table: " + tableName;

            // Not awaited: ExecuteReaderCommand is async void, so this returns with no completion
            // signal and the caller cannot observe a failure.
            ExecuteReaderCommand(create_cmd, null);
        }


        public void SetDataInTable(string tableName, string key, string value, Action SuccessCallback = null)
        {
            DbCommand cmd = dbConn.CreateCommand();
            // replace into deletes any existing row with the same key and inserts the new one, so
            // setting an existing key overwrites its value.
            cmd.CommandText = "replace into " + QuoteIdentifier(tableName) + " (key,value) values (@key,@value)";

            IDbDataParameter param = cmd.CreateParameter();
            param.ParameterName = "@key";
            // Keys are lower-cased here and in GetDataInTable and DeleteDataInTable, so Foo and
            // foo name the same row.
            param.Value = key.ToLower();
            cmd.Parameters.Add(param);
            IDbDataParameter param2 = cmd.CreateParameter();
            param2.ParameterName = "@value";
            param2.Value = value;
            cmd.Parameters.Add(param2);
            // No error callback is passed, so ExecuteNonQueryCommand does not catch a DbException
            // and SuccessCallback is skipped.
            ExecuteNonQueryCommand(cmd, SuccessCallback);
        }

        public void GetDataInTable(string tableName, string key, Action<string> SuccessCallback)
        {
            DbCommand cmd = dbConn.CreateCommand();
            cmd.CommandText = "select value from " + QuoteIdentifier(tableName) + " where key = @key";
            IDbDataParameter param = cmd.CreateParameter();
            param.ParameterName = "@key";
            param.Value = key.ToLower();
            cmd.Parameters.Add(param);

            ExecuteReaderCommand(cmd, (reader) =>
            {
                // Because key is the primary key, at most one row comes back.
                if (reader.Read())
                {
                    SuccessCallback?.Invoke(reader.IsDBNull(0) ? "" : reader.GetString(0));
                }
                else
                {
                    // A missing key and a stored NULL both yield an empty string, so the callback
                    // cannot tell either one apart from a stored empty value.
                    SuccessCallback?.Invoke("");
                }
            });
        }

        public void GetAllDataInTable(string tableName, Action<string[]> SuccessCallback)
        {
            DbCommand cmd = dbConn.CreateCommand();
            // There is no order by clause, so values come back in whatever order SQLite returns
            // them, and keys are not included.
            cmd.CommandText = "select value from " + QuoteIdentifier(tableName);


            ExecuteReaderCommand(cmd, (reader) =>
            {
                var vals = new List<string>();
                while (reader.Read())
                {
                    vals.Add(reader.GetString(0));
                }
                // Any further result sets are read as well and appended to the same list.
                while (reader.NextResult())
                {
                    while (reader.Read())
                    {
                        vals.Add(reader.GetString(0));
                    }
                }

                SuccessCallback.Invoke(vals.ToArray());

            });
        }

        public void DeleteDataInTable(string tableName, string key, Action SuccessCallback)
        {
            DbCommand cmd = dbConn.CreateCommand();
            // Deleting a key that has no row is not an error; SuccessCallback still runs once the
            // command completes.
            cmd.CommandText = "DELETE FROM " + QuoteIdentifier(tableName) + " where key = @key";

            IDbDataParameter param = cmd.CreateParameter();
            param.ParameterName = "@key";
            param.Value = key.ToLower();
            cmd.Parameters.Add(param);

            ExecuteNonQueryCommand(cmd, SuccessCallback);
        }

        public void GetCacheData(string url, Action<string> SuccessCallback)
        {
            // The URL is normalized with NetworkUtility.CleanupURL here and in InsertCacheData and
            // RemoveCacheData, so all three match rows on the same form of the URL.
            url = NetworkUtility.CleanupURL(url);
            DbCommand cmd = dbConn.CreateCommand();
            cmd.CommandText = "select content from url_cache where url = @url";

            IDbDataParameter param = cmd.CreateParameter();
            param.ParameterName = "@url";
            param.Value = url;
            cmd.Parameters.Add(param);

            ExecuteReaderCommand(cmd, (reader) =>
            {
                string jsonResult = "";
                // url is unique, so the loop sees at most one row; when there is none, the result
                // stays an empty string.
                while (reader.Read())
                {
                    jsonResult = reader["content"].ToString();
                }

                SuccessCallback.Invoke(jsonResult);
            });
        }

        public void InsertCacheData(string url, string json, Action SuccessCallback)
        {
            url = NetworkUtility.CleanupURL(url);
            DbCommand cmd = dbConn.CreateCommand();
            // The unique url column makes replace into overwrite the cached content of an existing
            // URL; the replaced row's autoincrement id is not kept.
            cmd.CommandText = "replace into url_cache (url,content) values (@url,@content)";

            IDbDataParameter param = cmd.CreateParameter();
            param.ParameterName = "@url";
            param.Value = url;
            cmd.Parameters.Add(param);
            IDbDataParameter param2 = cmd.CreateParameter();
            param2.ParameterName = "@content";
            param2.Value = json;
            cmd.Parameters.Add(param2);

            ExecuteNonQueryCommand(cmd, SuccessCallback);
        }

        public void RemoveCacheData(string url, Action SuccessCallback, Action<RequestError> CallbackError)
        {
            url = NetworkUtility.CleanupURL(url);
            DbCommand cmd = dbConn.CreateCommand();
            cmd.CommandText = "delete from url_cache where url = @url";

            IDbDataParameter param = cmd.CreateParameter();
            param.ParameterName = "@url";
            param.Value = url;
            cmd.Parameters.Add(param);

            // Unlike SetDataInTable, a DbException here reaches CallbackError as a
            // RequestErrorLocal carrying the exception message.
            ExecuteNonQueryCommand(cmd, SuccessCallback, CallbackError);
        }

        public void GetProductById(int id, Action<InstalledProduct> SuccessCallback)
        {
            DbCommand cmd = dbConn.CreateCommand();
            cmd.CommandText = "select * from products where id = @id";

            IDbDataParameter param = cmd.CreateParameter();
            param.ParameterName = "@id";
            param.Value = id;
            cmd.Parameters.Add(param);

            ExecuteReaderCommand(cmd, (reader) =>
            {
                InstalledProduct prd;
                if (reader.Read())
                {
                    // The InstalledProduct is built from the reader's current row while the reader
                    // is still open.
                    prd = new InstalledProduct(reader);
                }
                else
                {
                    // When no product has that id, the callback receives null rather than an
                    // error.
                    prd = null;
                }

                SuccessCallback.Invoke(prd);
            });
        }

        public void InsertProduct(InstalledProduct prd, Action SuccessCallback, Action<RequestError> CallbackError)
        {
            DbCommand cmd = dbConn.CreateCommand();
            // id is the primary key, so inserting a product whose id already exists replaces that
            // row.
            cmd.CommandText = "replace into products (id,last_installation_date,installation_path,executable) values (@id,@last_installation_date,@installation_path,@executable)";

            IDbDataParameter param = cmd.CreateParameter();
            param.ParameterName = "@id";
            param.Value = prd.id;
            cmd.Parameters.Add(param);

            IDbDataParameter param3 = cmd.CreateParameter();
            param3.ParameterName = "@last_installation_date";
            param3.Value = prd.installationDate;
            cmd.Parameters.Add(param3);

            IDbDataParameter param4 = cmd.CreateParameter();
            param4.ParameterName = "@installation_path";
            param4.Value = prd.installationPath;
            cmd.Parameters.Add(param4);

            IDbDataParameter param5 = cmd.CreateParameter();
            param5.ParameterName = "@executable";
            param5.Value = prd.executableName;
            cmd.Parameters.Add(param5);

            ExecuteNonQueryCommand(cmd, SuccessCallback, CallbackError);
        }

        public void GetProducts(Action<InstalledProduct[]> SuccessCallback)
        {
            DbCommand cmd = dbConn.CreateCommand();
            cmd.CommandText = "select * from products";

            ExecuteReaderCommand(cmd, (reader) =>
            {
                var prds = new List<InstalledProduct>();
                // Every row becomes one InstalledProduct, in the order SQLite returns the rows.
                while (reader.Read())
                {
                    prds.Add(new InstalledProduct(reader));
                }
                while (reader.NextResult())
                {
                    while (reader.Read())
                    {
                        prds.Add(new InstalledProduct(reader));
                    }
                }

                SuccessCallback.Invoke(prds.ToArray());

            });
        }

        public void RemoveProductById(int id, Action SuccessCallback)
        {
            DbCommand cmd = dbConn.CreateCommand();
            cmd.CommandText = "DELETE FROM products where id = @id";

            IDbDataParameter param = cmd.CreateParameter();
            param.ParameterName = "@id";
            param.Value = id;
            cmd.Parameters.Add(param);

            ExecuteNonQueryCommand(cmd, SuccessCallback);
        }
        /// <summary>
        /// Fire-and-forget wrapper used by the public query methods: the caller returns without
        /// waiting, and results arrive only through Callback.
        /// </summary>
        private async void ExecuteReaderCommand(DbCommand cmd, Action<IDataReader> Callback)
        {
            await ExecuteReaderCommandAsync(cmd, Callback);
        }
        private async Task ExecuteReaderCommandAsync(DbCommand cmd, Action<IDataReader> Callback)
        {
            IFLog.Info = "[DB] Reader:" + cmd.CommandText + LogParameters(cmd);
            // Called before try, so the CloseDB in finally is paired with it even if the command
            // or the callback throws.
            OpenDB();
            try
            {
                using (IDataReader reader = await cmd.ExecuteReaderAsync())
                {
                    // The reader is disposed as soon as Callback returns, so Callback must read
                    // everything it needs synchronously.
                    Callback?.Invoke(reader);
                }
            }
            finally
            {
                // The command is disposed on every path, so callers must not reuse it.
                cmd.Dispose();
                CloseDB();
            }
        }

        private async void ExecuteNonQueryCommand(DbCommand cmd, Action Callback = null, Action<RequestError> ErrorCallback = null)
        {
            IFLog.Info = "[DB] NQuery:" + cmd.CommandText + LogParameters(cmd);
            OpenDB();
            try
            {
                await cmd.ExecuteNonQueryAsync();
                // Reached only when the command succeeded; when an error is caught, Callback is
                // not invoked.
                Callback?.Invoke();
            }
            catch (DbException e) when (ErrorCallback != null)
            {
                // The when filter catches a DbException only when ErrorCallback exists; without
                // one, the exception propagates out of this async void method after finally has
                // run.
                ErrorCallback.Invoke(new RequestErrorLocal(ErrorCode.Unkown, e.Message));
            }
            finally
            {
                cmd.Dispose();
                CloseDB();
            }
        }

        private string LogParameters(DbCommand cmd)
        {
            string s = "";
            foreach (var v in cmd.Parameters)
            {
                if (v is IDbDataParameter)
                {
                    IDbDataParameter o = ((IDbDataParameter)v);
                    // Each bound parameter adds a new line of the form name: value to the logged
                    // command.
                    s += "\n" + o.ParameterName + ": " + o.Value;
                }
            }

            return s;
        }
    }
}
