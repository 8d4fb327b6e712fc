/*
 * Gives one user, identified by mail address, a private key/value table named user_ followed by
 * the cleaned, lower-cased address, and forwards reads, writes and deletes on it to LocalDatabase.
 * The constructor creates the table and sets IsValid only when the address is not blank and table
 * creation did not throw.
 */
using NorviMex.Sauron.Log;
using System;
using UnityEngine;

namespace NorviMex.Sauron.Database
{
    public class UserData
    {
        public string userMail { get; private set; }
        public string tableName { get; private set; }

        /// <summary>
        /// False when the mail was blank, in which case tableName stays null, or when
        /// CreateDataTable threw, in which case the table may not exist. Check it before using the
        /// data methods.
        /// </summary>
        public bool IsValid { get; private set; }

        public UserData(string mail)
        {
            IsValid = false;

            if (string.IsNullOrWhiteSpace(mail))
            {
                IFLog.Error = "[DB] Create user table error. Mail is empty";
                return;
            }

            try
            {
                this.userMail = mail;
                tableName = "user_" + LocalDatabase.RemoveSpecialCharacters(mail).ToLower();
                IFLog.Info = "[DB] Create user table for " + tableName;

                LocalDatabase.CreateDataTable(tableName);
            }
            catch(Exception e)
            {
                IFLog.Error = e.Message;
                return;
            }

            IsValid = true;
        }

        public void SetData(string key, string value, Action SuccessCallback = null)
        {
            LocalDatabase.SetDataInTable(tableName, key, value, SuccessCallback);
        }

        public void GetData(string key, Action<string> SuccessCallback)
        {
            LocalDatabase.GetDataInTable(tableName, key, SuccessCallback);
        }

        public void GetAllData(Action<string[]> SuccessCallback)
        {
            LocalDatabase.GetAllDataInTable(tableName, SuccessCallback);
        }

        public void DeleteData(string key, Action SuccessCallback = null)
        {
            LocalDatabase.DeleteDataInTable(tableName, key, SuccessCallback);
        }

    }
}
