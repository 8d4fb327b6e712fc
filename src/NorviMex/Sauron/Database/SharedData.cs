/*
 * Stores typed properties as strings in the properties key/value table through LocalDatabase:
 * numbers and bools are written with ToString and parsed back, and objects go through Unity's
 * JsonUtility. Each getter treats a missing or empty value as its default, so a property that was
 * never set reads as the given default, false or null. Results arrive only through the callbacks.
 */
using System;
using UnityEngine;

namespace NorviMex.Sauron.Database
{
    public static class SharedData
    {
        public const string TABLE_NAME = "properties";

        public static void CreateTable()
        {
            LocalDatabase.CreateDataTable(TABLE_NAME);
        }

        public static void GetPropertyString(string key, Action<string> Callback)
        {
            LocalDatabase.GetDataInTable(TABLE_NAME, key, Callback);
        }

        public static void SetPropertyString(string key, string value, Action Callback = null)
        {
            LocalDatabase.SetDataInTable(TABLE_NAME, key, value, Callback);
        }

        public static void GetPropertyInt(string key, Action<int> Callback, int defaultValue = 0)
        {
            LocalDatabase.GetDataInTable(TABLE_NAME, key, (str) =>
            {
                // A stored value that isn't an integer makes int.Parse throw inside this callback
                // rather than yielding defaultValue.
                Callback?.Invoke( string.IsNullOrEmpty(str) ? defaultValue : int.Parse(str));
            });
        }
        public static void SetPropertyInt(string key, int value, Action Callback)
        {
            LocalDatabase.SetDataInTable(TABLE_NAME, key, value.ToString(), Callback);
        }

        public static void GetPropertyFloat(string key, Action<float> Callback, float defaultValue = 0)
        {
            LocalDatabase.GetDataInTable(TABLE_NAME, key, (str) =>
            {
                // ToString and float.Parse both use the current culture, so the decimal separator
                // in the stored string depends on that culture.
                Callback?.Invoke(string.IsNullOrEmpty(str) ? defaultValue : float.Parse(str));
            });
        }
        public static void SetPropertyFloat(string key, float value, Action Callback)
        {
            LocalDatabase.SetDataInTable(TABLE_NAME, key, value.ToString(), Callback);
        }

        public static void GetPropertyBool(string key, Action<bool> Callback)
        {
            LocalDatabase.GetDataInTable(TABLE_NAME, key, (str) =>
            {
                // bool.ToString writes True or False, which bool.Parse reads back; a missing value
                // gives false.
                Callback?.Invoke(!string.IsNullOrEmpty(str) && bool.Parse(str));
            });
        }
        public static void SetPropertyBool(string key, bool value, Action Callback = null)
        {
            LocalDatabase.SetDataInTable(TABLE_NAME, key, value.ToString(), Callback);
        }

        public static void GetProperty<T>(string key, Action<T> Callback) where T : class
        {
            LocalDatabase.GetDataInTable(TABLE_NAME, key, (str) =>
            {
                if (string.IsNullOrEmpty(str))
                {
                    Callback?.Invoke(null);
                }
                else
                {
                    Callback?.Invoke(JsonUtility.FromJson<T>(str));
                }
            });
        }

        public static void SetProperty<T>(string key, T value, Action Callback)
        {
            string str = JsonUtility.ToJson(value);
            // When the JSON result is empty, nothing is stored, but Callback is still invoked.
            if (string.IsNullOrEmpty(str))
            {
                Callback?.Invoke();
            }
            else
            {
                LocalDatabase.SetDataInTable(TABLE_NAME, key, str, Callback);
            }
        }

        public static void DeleteProperty(string key, Action Callback)
        {
            LocalDatabase.DeleteDataInTable(TABLE_NAME, key, Callback);
        }

    }
}
