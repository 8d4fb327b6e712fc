/*
 * Gives static access to the reports key/value table through LocalDatabase.
 * AbstractDatabase.CreateAndInit already creates this table under TABLE_NAME, and CreateTable asks
 * for it again by the same name.
 */
using System;

namespace NorviMex.Sauron.Database
{
    public static class ReportsData
    {
        public const string TABLE_NAME = "reports";

        public static void CreateTable()
        {
            LocalDatabase.CreateDataTable(TABLE_NAME);
        }

        public static void GetAllReports(Action<string[]> Callback)
        {
            LocalDatabase.GetAllDataInTable(TABLE_NAME, Callback);
        }

        public static void AddReport(string key, string value, Action Callback)
        {
            LocalDatabase.SetDataInTable(TABLE_NAME, key, value, Callback);
        }

        public static void DeleteReport(string key, Action Callback)
        {
            LocalDatabase.DeleteDataInTable(TABLE_NAME, key, Callback);
        }
    }
}
