/*
 * Static helpers over Unity's PlayerPrefs that accept either a string key or an enum value, whose
 * ToString() result becomes the key, so an enum member's name is the stored key. Booleans are
 * stored as ints, 1 for true and 0 for false, and read back as true only when the stored int is
 * exactly 1. Each getter has one overload that relies on the PlayerPrefs default for missing keys
 * and one that passes the caller's default through.
 */
using System;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class UIPlayerPrefs
    {
        public static void SetBool(string id, bool value)
        {
            PlayerPrefs.SetInt(id, value ? 1 : 0);
        }


        /// <summary>
        /// An enum value with no named member becomes its number as text, so SetBool((MyEnum)7,
        /// true) stores under the key "7".
        /// </summary>
        public static void SetBool<T>(T id, bool value) where T : Enum
        {
            PlayerPrefs.SetInt(id.ToString(), value ? 1 : 0);
        }


        /// <summary>
        /// A missing key reads as 0 from GetInt, so this returns false; a stored 2 also returns
        /// false.
        /// </summary>
        public static bool GetBool<T>(T id) where T : Enum
        {
            if (PlayerPrefs.GetInt(id.ToString()) != 1)
                return false;

            return true;
        }


        /// <summary>
        /// The default is turned into 1 or 0 before the lookup, so a missing key gives back
        /// defaultValue unchanged.
        /// </summary>
        public static bool GetBool<T>(T id, bool defaultValue) where T : Enum
        {
            if (PlayerPrefs.GetInt(id.ToString(), defaultValue ? 1 : 0) != 1)
                return false;

            return true;
        }


        public static bool GetBool(string id)
        {
            if (PlayerPrefs.GetInt(id) != 1)
                return false;

            return true;
        }


        public static bool GetBool(string id, bool defaultValue)
        {
            if (PlayerPrefs.GetInt(id, defaultValue ? 1 : 0)!= 1)
                return false;

            return true;
        }


        /// <summary>
        /// Enum and string overloads share one key space: SetInt(MyEnum.Volume, 5) and
        /// SetInt("Volume", 5) write the same entry.
        /// </summary>
        public static void SetInt<T>(T id, int value) where T : Enum
        {
            PlayerPrefs.SetInt(id.ToString(), value);
        }


        public static void SetInt(string id, int value)
        {
            PlayerPrefs.SetInt(id, value);
        }


        public static int GetInt<T>(T id) where T : Enum
        {
            return PlayerPrefs.GetInt(id.ToString());
        }


        public static int GetInt<T>(T id, int defaultValue) where T : Enum
        {
            return PlayerPrefs.GetInt(id.ToString(), defaultValue);
        }


        public static int GetInt(string id)
        {
            return PlayerPrefs.GetInt(id);
        }


        public static int GetInt(string id, int defaultValue)
        {
            return PlayerPrefs.GetInt(id, defaultValue);
        }


        public static void SetFloat<T>(T id, float value) where T : Enum
        {
            PlayerPrefs.SetFloat(id.ToString(), value);
        }


        public static void SetFloat(string id, float value)
        {
            PlayerPrefs.SetFloat(id, value);
        }


        public static float GetFloat<T>(T id) where T : Enum
        {
            return PlayerPrefs.GetFloat(id.ToString());
        }


        public static float GetFloat<T>(T id, float defaultValue) where T : Enum
        {
            return PlayerPrefs.GetFloat(id.ToString(), defaultValue);
        }


        public static float GetFloat(string id)
        {
            return PlayerPrefs.GetFloat(id);
        }


        public static float GetFloat(string id, float defaultValue)
        {
            return PlayerPrefs.GetFloat(id, defaultValue);
        }


        public static void SetString<T>(T id, string value) where T : Enum
        {
            PlayerPrefs.SetString(id.ToString(), value);
        }


        public static void SetString(string id, string value)
        {
            PlayerPrefs.SetString(id, value);
        }


        public static string GetString<T>(T id) where T : Enum
        {
            return PlayerPrefs.GetString(id.ToString());
        }


        public static string GetString<T>(T id, string defaultValue) where T : Enum
        {
            return PlayerPrefs.GetString(id.ToString(), defaultValue);
        }


        public static string GetString(string id)
        {
            return PlayerPrefs.GetString(id);
        }


        public static string GetString(string id, string defaultValue)
        {
            return PlayerPrefs.GetString(id, defaultValue);
        }


        /// <summary>
        /// Fixed key shared by the save and get methods; GetSelectedLevelID returns 0 until a level
        /// has been saved.
        /// </summary>
        public static void SaveSelectedLevelID(int level)
        {
            PlayerPrefs.SetInt("UIManagerSelectedLevel", level);
        }


        public static int GetSelectedLevelID()
        {
            return PlayerPrefs.GetInt("UIManagerSelectedLevel");
        }
    }
}
