/*
 * Static logger with three levels that writes to Unity's console and appends each shown message to
 * an in-memory history string, which UploadLogs sends through POST_UserLogs. Messages are logged
 * by assigning to the Info, Warning or Error property, and each is gated by currentLogLevel.
 */
using System;
using UnityEngine;

namespace NorviMex.Sauron.Log
{
    public static class IFLog
    {
        public enum FilterLevel
        {
            Info,
            Warning,
            Error
        }

        /// <summary>
        /// Messages below this level are dropped from both the console and the history. Error
        /// messages pass at every defined level, since Error is the highest.
        /// </summary>
        public static FilterLevel currentLogLevel = FilterLevel.Info;

        private static string loggedHistory = "";

        public static string History => loggedHistory;

        public static void ClearHistory()
        {
            loggedHistory = "";
        }

        public static bool IsError => (currentLogLevel <= FilterLevel.Error);
        public static bool IsWarn => (currentLogLevel <= FilterLevel.Warning);
        public static bool IsInfo => (currentLogLevel <= FilterLevel.Info);

        public static string Info
        {
            set
            {
                if (IsInfo)
                {
                    // The history receives the full message before the console copy is cut.
                    loggedHistory += "\nI> " + value;
                    if (value.Length > 1000) //Cut log for short print
                    {
                        // A message over 1000 characters keeps only its first 800: for example, a
                        // 1500-character message prints 800 characters followed by the cut marker.
                        value = value.Remove(800, value.Length - 800) + "[END OF LOG CUT]";
                    }
                    Debug.Log(value);
                }
            }
        }
        public static string Warning
        {
            set
            {
                if (IsWarn)
                {
                    Debug.LogWarning(value);
                    // Warnings and errors are wrapped in Unity rich-text color tags in the history
                    // only, not on the console.
                    loggedHistory += "\n<color=#008000ff>W> " + value + "</color>";
                }
            }
        }
        public static string Error
        {
            set
            {
                if (IsError)
                {
                    Debug.LogError(value);
                    loggedHistory += "\n<color=#ff0000ff>E> " + value + "</color>";
                }
            }
        }

        public static void UploadLogs(string mail, Action SuccessCallback = null, Action<RequestError> ErrorCallback = null)
        {
            POST_UserLogs cmd = new POST_UserLogs(mail, loggedHistory);
            cmd.Send(() =>
            {
                // The outcome is read from cmd.HasError inside the send callback, and only one of
                // the two callbacks is invoked.
                if (cmd.HasError)
                {
                    ErrorCallback?.Invoke(cmd.RequestErrorData);
                    return;
                }

                SuccessCallback?.Invoke();

            });
                
        }
    }
}
