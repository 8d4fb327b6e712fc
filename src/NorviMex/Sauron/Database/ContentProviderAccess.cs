/*
 * Bridges to the Android Java class PROVIDER_CLASS through Unity's AndroidJavaObject. The
 * constructor builds one Java instance bound to the current Unity activity and stores it in static
 * fields shared by every instance. Each data method forwards its arguments to a Java method by
 * name, logs the call and returns the Java result. The Java object is created only once and later
 * constructions reuse it; a failed attempt leaves it null, so the next construction tries again.
 */
using NorviMex.Sauron.Log;
using System;
using System.Linq;
using UnityEngine;

namespace NorviMex.Sauron.Database
{
    public class ContentProviderAccess
    {
        public const string PROVIDER_CLASS = "com.norvimex.providercall.ProviderAccess";

        /// <summary>
        /// Static, so one Java object serves every ContentProviderAccess instance. It stays null
        /// when initialisation failed, and the data methods then fail on provider.Call, so
        /// IsInitialised must be true before they are used.
        /// </summary>
        static AndroidJavaObject provider;
        static AndroidJavaObject currentActivity;

        public ContentProviderAccess()
        {
            if (!IsInitialised())
            {
                AndroidJavaClass unityActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

                try
                {
                    //Get current Activity to give it to the Java Provider Call object
                    currentActivity = unityActivityClass.GetStatic<AndroidJavaObject>("currentActivity");
                    provider = new AndroidJavaObject(PROVIDER_CLASS, currentActivity);

                    IFLog.Info = "[AndroidDB] Provider ready:" + (provider != null) + "\nActivity:" + (currentActivity != null);

                }
                catch (Exception e)
                {
                    // Only the message is logged; provider stays null, so IsInitialised reports
                    // false and the next constructor call retries.
                    Debug.LogError(e.Message);
                }
                // The UnityPlayer class handle is released, while currentActivity is kept for
                // later Java calls.
                unityActivityClass.Dispose();
            }

        }

        public bool IsInitialised()
        {
            return provider != null;
        }

        public string[] GetAvailableProviders()
        {
            IFLog.Info = "GetAvailableProviders";
            // The activity is passed again on this call because the Java method takes it as an
            // argument.
            string retVal = provider.Call<string>("LogAccessibleProviders", currentActivity);
            IFLog.Info = retVal;
            // Each line of the Java result becomes one array entry.
            return retVal.Split("\n");
        }

        public string Insert(string table, System.Collections.Generic.Dictionary<string, string> content)
        {
            IFLog.Info = "Insert";
            // A Dictionary enumerates Keys and Values in matching order, so index i of the two
            // arrays forms one key/value pair.
            string retVal = provider.Call<string>("Insert", table, content.Keys.ToArray(), content.Values.ToArray());
            IFLog.Info = "[AndroidDB] INSERT " + table + " = " + retVal;
            return retVal;
        }
        public string InsertSingle(string table, string key, string value)
        {
            IFLog.Info = "InsertSingle";
            string retVal = provider.Call<string>("Insert", table, new String[] { key }, new String[] { value });
            IFLog.Info = "[AndroidDB] INSERT " + table + " (" + key + "," + value + ")\n= " + retVal;
            return retVal;
        }

        public string InsertInData(string table, string key, string value)
        {
            IFLog.Info = "InsertInData";
            string retVal = provider.Call<string>("InsertInDataTable", table, key, value);
            IFLog.Info = "[AndroidDB] INSERTDATA " + table + " (" + key + "," + value + ")\n= " + retVal;
            return retVal;
        }
        public bool CreateDataTable(string tableName)
        {
            IFLog.Info = "CreateDataTable " + tableName;
            // Only the exact Java result "true" counts as success.
            return provider.Call<string>("CreateDataTable", tableName) == "true";
        }

        public string SimpleQuery(string table, string selection = null)
        {
            IFLog.Info = "SimpleQuery";
            string retVal = provider.Call<string>("SimpleQuery", table, selection);
            IFLog.Info = "[AndroidDB] QUERY " + table + " WHERE " + selection + "\n= " + retVal;
            return retVal;
        }

        public string Query(string table, string[] projection = null, string selection = null, string[] selectionArgs = null, string sortOrder = null)
        {
            IFLog.Info = "Query";
            string retVal = provider.Call<string>("Query", table, projection, selection, selectionArgs, sortOrder);
            IFLog.Info = "[AndroidDB] QUERY " + table + " WHERE " + selection + "\n= " + retVal;

            return retVal;

        }

        public int Delete(string table, string selection)
        {
            IFLog.Info = "[AndroidDB] DELETE " + table + " WHERE " + selection;
            return provider.Call<int>("Delete", table, selection);
        }

    }
}
