/*
 * Wraps one key/value table per product, named from the backend, the application name and the
 * product id, and forwards reads and writes on it to LocalDatabase. GetCurrent is the only way to
 * get an instance. Each call builds the name again and asks LocalDatabase to create the table
 * before returning.
 */
using NorviMex.Sauron.Launcher;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Network;
using System;
using UnityEngine;

namespace NorviMex.Sauron.Database
{
    public class ProductLocalData
    {
        public string TableName { get; private set; }

        public static ProductLocalData GetCurrent()
        {
            return new ProductLocalData(
                ProductLauncher.CurrentProductID,
                Application.productName,
                NetworkData.LocalData.Backend.ToString()
                );
        }

        private ProductLocalData(int productID, string appName, string backendType)
        {
            CreateTable(productID, appName, backendType);
        }

        private void CreateTable(int productID, string appName, string backendType)
        {
            // Example: product id 7 gives a name of the form pr_<backend>_<app>_7, with the
            // backend and the cleaned application name both lower-cased.
            TableName = "pr_" + backendType.ToLower() + "_" 
                + LocalDatabase.RemoveSpecialCharacters(appName).ToLower() + "_" + productID;

            IFLog.Info = "[DB] Create product table for " + TableName;

            LocalDatabase.CreateDataTable(TableName);
        }

        public void SetData(string key, string value, Action SuccessCallback = null)
        {
            LocalDatabase.SetDataInTable(TableName, key, value, SuccessCallback);
        }

        public void GetData(string key, Action<string> SuccessCallback)
        {
            LocalDatabase.GetDataInTable(TableName, key, SuccessCallback);
        }
        public void GetAllData(Action<string[]> SuccessCallback)
        {
            LocalDatabase.GetAllDataInTable(TableName, SuccessCallback);
        }
    }
}
