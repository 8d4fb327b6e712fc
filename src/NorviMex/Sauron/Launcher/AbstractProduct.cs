/*
 * Base class for platform product handlers: each instance wraps one locally installed product
 * record and talks to the server about that product's builds. GetRemoteData fetches the latest
 * build data into buildInfo, then compares the server upload time with the local install time to
 * decide whether an update is needed. Subclasses implement install, executable lookup, launch and
 * uninstall, and their install code reads buildInfo. So GetRemoteData must succeed, or buildInfo
 * must be assigned directly, before InstallLastVersion is called.
 */
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Log;
using System;
using UnityEngine;
using UnityEngine.Networking;
using NorviMex.Sauron.Network;
using System.IO.Compression;

namespace NorviMex.Sauron.Launcher
{
    public abstract class AbstractProduct
    {
        /// <summary>
        /// Server build data for this product; stays null until GetRemoteData succeeds or a caller
        /// assigns it.
        /// </summary>
        public ProductData buildInfo;

        protected InstalledProduct installInfo;

        public AbstractProduct(InstalledProduct prd)
        {
            installInfo = prd;
        }

        public void CheckRemoteVersionAvailable(Action<string> SuccessCallback, Action<RequestError> ErrorCallback)
        {
            GET_ProductVersion cmd = new GET_ProductVersion(installInfo.id);
            cmd.Send(()=> {
                // The error check comes first so that outputData is never read from a failed
                // request.
                if (cmd.HasError)
                {
                    ErrorCallback?.Invoke(cmd.RequestErrorData);
                    return;
                }

                SuccessCallback?.Invoke(cmd.outputData.lastVersion);
            });
        }

        public void GetRemoteData(Action<bool> SuccessCallback, Action<RequestError> ErrorCallback)
        {
            var command = new GET_ProductData(installInfo.id);

            command.Send(() => {
                if (command.HasError)
                {
                    ErrorCallback?.Invoke(command.RequestErrorData);
                    return;
                }

                buildInfo = command.outputData;
                DateTime dt = DateTime.Parse(buildInfo.buildUpload);
                // Converts the server upload time to milliseconds since the Unix epoch so it can
                // be compared with the numeric local install date. DateTime.Parse throws if
                // buildUpload is not a parseable date.
                long srvUploadDate = Convert.ToInt64(dt.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds);

                // If installationDate is not a valid long, TryParse leaves 0, so any server time
                // after the epoch reports an update, e.g. "abc" → 0 → needUpdate true.
                long.TryParse(installInfo.installationDate,out long localInstallDate);
                IFLog.Info = "[BUILD DATE] SRV:"+srvUploadDate+" LOCAL:"+localInstallDate;
                // The comparison is strict, so equal times report no update.
                bool needUpdate = srvUploadDate > localInstallDate;
                if (needUpdate)
                {
                    IFLog.Info = "[LAUNCHER] New update found for product " + installInfo.id;
                }
                else
                {
                    IFLog.Info = "[LAUNCHER] No update found for product " + installInfo.id;
                }

                SuccessCallback?.Invoke(needUpdate);
            });
        }

        public abstract void InstallLastVersion(bool directlyLaunch, Action<bool> SuccessCallback);
        public abstract string FindExecutable(string path);
        public abstract void Launch(string args, Action<bool> SuccessCallback = null);
        public abstract void Launch(Action<bool> SuccessCallback = null);
        public abstract void Uninstall(Action<bool> SuccessCallback);
    }
}
