using System;
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Network.Request;
using static NorviMex.Tools.Core.Event.Listener;
using UnityEngine;
using NorviMex.Tools.Core.Event;
using NorviMex.Sauron.Log;

namespace NorviMex.Sauron.RightsManagement
{
    public class OfflineDRM : IDRM
    {
        // Path to the file with the start and end date
        private const string FILE_PATH = "Sauron/offline";

        // Key for the storage of the last day of use, given by the database because the user can change the time
        // with a simple text editor
        private const string KEY_LAST_DAY_USED = "OD_lastUsedDate";


        // Database to store the last day of use
        private ProductLocalData database;

        // Last day used written in the local database
        private DateTime lastDateUsed;

        // Starting date of the simulation
        private DateTime startDate;

        // Ending date of the simulation
        private DateTime expirationDate;

        // If we are waiting for the database responce
        private bool requestRunning;

        // If lastDateUsed is under the current date, if true =: no offline authorization, to prevent date change
        private bool isValidExpirationDate;


        /// <summary>
        /// Default constructor
        /// </summary>
        public OfflineDRM()
        {
            // Initialies variables
            startDate = new DateTime();
            expirationDate = new DateTime();
            requestRunning = false;
            isValidExpirationDate = false;
        }


        /// <summary>
        /// Do the login to the DRM, wrapper around LoadStartEnd and IsAuthorized
        /// </summary>
        /// <param name="SucessCallback">This action is called when no error have been found</param>
        /// <param name="ErrorCallback">This action is called when an error as been found</param>
        public void Login(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            // Loads file data
            var simulationFile = Resources.Load(FILE_PATH);
            if (simulationFile != null)
            {
                string[] ar = ((TextAsset)simulationFile).text.Split('\n');
                if (ar.Length >= 1 && !string.IsNullOrWhiteSpace(ar[0]))
                {
                    if (long.TryParse(ar[0], out long longTime))
                    {
                        startDate = new DateTime(longTime);
                    }
                    else IFLog.Error = "[DRM] Offline start date parsing error";
                }
                else IFLog.Error = "[DRM] No offline start date found";


                if (ar.Length >= 2 && !string.IsNullOrWhiteSpace(ar[1]))
                {
                    if (long.TryParse(ar[1], out long longTime))
                    {
                        expirationDate = new DateTime(longTime);
                    }
                    else IFLog.Error = "[DRM] Offline expiration date parsing error";
                }
                else IFLog.Error = "[DRM] No offline expiration date found";
            }
            else IFLog.Error = "[DRM] No offline file found";

            database = ProductLocalData.GetCurrent();
            if (IsConnected())
            {
                requestRunning = true;
                // Get the last used date
                database.GetData(KEY_LAST_DAY_USED, delegate (string str)
                {
                    requestRunning = false;

                    if(string.IsNullOrEmpty(str))
                    {
                        InitialiseLastDate(DateTime.Now.Ticks, SuccessCallback, ErrorCallback);
                        return;
                    }

                    if (long.TryParse(str, out long longTime))
                    {
                        InitialiseLastDate(longTime, SuccessCallback, ErrorCallback);
                        return;
                    }

                    ErrorCallback?.Invoke(new RequestErrorLocal(21, "Offline expiration date is not a valid format"));
                });
            }
            else ErrorCallback?.Invoke(new RequestErrorLocal(404, "Offline expiration date not found"));
        }

        /// <summary>
        /// Intialise the last date used and check if it is valid
        /// </summary>
        /// <param name="longLastTime">Date return by the database</param>
        /// <param name="SucessCallback">This action is called when no error have been found</param>
        /// <param name="ErrorCallback">This action is called when an error as been found</param>
        void InitialiseLastDate(long longLastTime, Action SuccessCallback, Action<RequestError> ErrorCallback)
        {
            long longTime;
            longTime = longLastTime - TimeSpan.FromHours(1).Ticks;
            lastDateUsed = new DateTime(longLastTime);
            isValidExpirationDate = true;

            // Because users have the possibility to modify the time, and we check it with the database, we have to
            // with the last date use to check if the current date is valid.
            // We also check if the date right now is not posterior at the last time used (never happen)
            if (longTime > DateTime.Now.Ticks)
            {
                isValidExpirationDate = false;
                ErrorCallback?.Invoke(new RequestErrorLocal(7255,
                    "[Fatal Error] Internal simulation data has been corrupted. Contact support@company.example with the error code: 7255"));
                return;
            }

            // Because this DRM is not automatic, we have to check if we have changed the day
            if (lastDateUsed.Day != DateTime.Now.Day
                || lastDateUsed.Month != DateTime.Now.Month
                || lastDateUsed.Year != DateTime.Now.Year)
            {
                lastDateUsed = DateTime.Now;
                // Update date
                database.SetData(KEY_LAST_DAY_USED, (lastDateUsed.Ticks).ToString(), null);
            }

            // Check if the start and the end date are valid then if the product is authorized
            IsAuthorized(SuccessCallback, ErrorCallback);
        }


        /// <summary>
        /// Do the logout to the DRM
        /// </summary>
        /// <param name="SucessCallback">This action is called when no error have been found</param>
        /// <param name="ErrorCallback">This action is called when an error as been found</param>
        public void Logout(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            // Resets the variables
            startDate = new DateTime();
            expirationDate = new DateTime();
            requestRunning = false;
            isValidExpirationDate = false;
        }

        /// <summary>
        /// Checks if the current user is authorized or not
        /// </summary>
        /// <param name="SucessCallback">This action is called when no error have been found</param>
        /// <param name="ErrorCallback">This action is called when an error as been found</param>
        public void IsAuthorized(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            // If the start date is over the end date, an error occured when creating the build
            if(startDate.Ticks > expirationDate.Ticks) ShowMessage(24, "Authorization start date is invalid !",  SuccessCallback, ErrorCallback);
            // If the start date is after the current date, it means that we can't start the simulation actually
            else if (startDate.Ticks > DateTime.Now.Ticks) ShowMessage(25, "Authorization for this simulation start at " + startDate.ToLongDateString(), SuccessCallback, ErrorCallback);
            // If the end date is valid and is after the current date
            else if(isValidExpirationDate && expirationDate.Ticks > DateTime.Now.Ticks) SuccessCallback?.Invoke();
            else ShowMessage(20, "Authorization date is expired !",  SuccessCallback, ErrorCallback);
        }

        /// <summary>
        /// Passively checks if the current user is authorized or not
        /// </summary>
        /// <param name="SucessCallback">This action is called when no error have been found</param>
        /// <param name="ErrorCallback">This action is called when an error as been found</param>
        public void IsAuthorizedPassive(Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
            this.IsAuthorized(SuccessCallback, ErrorCallback);
        }

        /// <summary>
        /// To know if the DRM is connected or not
        /// </summary>
        /// <returns>true == connected</returns>
        public bool IsConnected()
        {
            return this.expirationDate != default && this.startDate != default;
        }

        /// <summary>
        /// To know if the DRM is waiting for a response or not
        /// </summary>
        /// <returns>true == waiting for a response</returns>
        public bool IsRequestRunning()
        {
            return this.requestRunning;
        }

        public void OnBeginExercice() { }

        public void OnEndExercice() { }
        public void OnApplicationClose() { }

        /// <summary>
        /// Getter on the DRM enum type, used to create the correct DRM
        /// </summary>
        /// <returns>DRM's enum</returns>
        public DRMEnum GetDRMEnum()
        {
            return DRMEnum.OfflineDRM;
        }

        /// <summary>
        /// Shows a new passive message to the user when a faulty connection appear
        /// </summary>
        /// <param name="SucessCallback">This action is called when no error have been found</param>
        /// <param name="Message">This action is called when an error as been found</param>
        private void ShowMessage(int code, string message, Action SuccessCallback, Action<RequestError> Message = null)
        {
            OnSetupDRMUI e = new OnSetupDRMUI(new NoCredentialsParameters());
            Get.Event.Trigger(e);
            if (e.HasBeenAnswered)
            {
                Get.Event.Trigger(new OnDRMMessageToDisplay(MessageGravity.Error, code, message));
            }
            // If no UI have been return, send it to the callback
            else Message?.Invoke(new RequestErrorLocal(code, message));
        }

        private void NoCredentialReturn(CredentialsInputs e, Action SuccessCallback, Action<RequestError> ErrorCallback = null)
        {
        }
    }
}
