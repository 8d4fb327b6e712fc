/*
 * Windows product handler. Installing downloads the build archive into the temp cache and extracts
 * it to an "uncompress" subfolder, which is cleared first. It then writes a batch file and runs
 * it: the batch asks for admin rights and moves the extracted files into the install folder.
 * Launch and Uninstall also start processes on background threads and report success as soon as
 * the process is started. Uninstall's batch deletes the installation folder. Both batch files and
 * the archive live in the same temp cache, so each write replaces the file from the previous run.
 */
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.Network;
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using UnityEngine;

namespace NorviMex.Sauron.Launcher
{

    public class ProductWindow : AbstractProduct
    {
        static string TEMPORARY_PATH = Application.temporaryCachePath;
        /// <summary>
        /// Extraction target; it is deleted and recreated on every install.
        /// </summary>
        static string TEMPORARY_PATH_UNCOMPRESS = Application.temporaryCachePath + "/uncompress";

        public ProductWindow(InstalledProduct prd) : base(prd)
        {
        }
        /// <summary>
        /// Lets a caller supply build data directly so InstallLastVersion can run without
        /// GetRemoteData.
        /// </summary>
        public ProductWindow(InstalledProduct prd, ProductData data) : base(prd)
        {
            this.buildInfo = data;
        }

        public override void InstallLastVersion(bool directlyLaunch, Action<bool> SuccessCallback)
        {
            // A build id of zero or less is treated as "no build data fetched yet".
            if (buildInfo.id <= 0)
            {
                IFLog.Info = "Update for product not found (Do CheckVersionAvailable first)";
                SuccessCallback?.Invoke(false);
                return;
            }

            string link = NetworkData.MediaURL + buildInfo.file;
            string tmpFile = Path.Combine(TEMPORARY_PATH, buildInfo.file);
            IFLog.Info = "[LAUNCHER] tmp path : " + TEMPORARY_PATH + "\nurl:" + link;
            HttpsNetwork.DownloadFile(link,tmpFile ,(success) => {
                if (success)
                {
                    try
                    {
                        // The folder is cleared because ExtractToDirectory throws if a file it
                        // extracts already exists, and old files would otherwise mix with the new
                        // build.
                        FileUtility.DeleteFolderAndChilds(TEMPORARY_PATH_UNCOMPRESS);
                        ZipFile.ExtractToDirectory(tmpFile, TEMPORARY_PATH_UNCOMPRESS);
                    }
                    catch (Exception ex)
                    {
                        IFLog.Error = ex.ToString();
                        SuccessCallback?.Invoke(false);
                        return;
                    }

                    // The executable must be found here, in the extracted folder, before the batch
                    // moves the files away.
                    installInfo.executableName = FindExecutable(TEMPORARY_PATH_UNCOMPRESS);

                    InstallUpdate(directlyLaunch);
                    // Success means the update batch was started, not that the files were copied.
                    SuccessCallback?.Invoke(true);
                    return;
                }

                IFLog.Error = "[LAUNCHER] Self Update could not download [" + buildInfo.id + "]";
                SuccessCallback?.Invoke(false);
            });
        }

        /// <summary>
        /// Returns the file name only, without directory, of the first top-level .exe whose name
        /// does not start with "UnityCrashHandler". Directory.GetFiles gives no ordering guarantee,
        /// so with several candidates the choice is not fixed. Returns "" when none matches or the
        /// folder cannot be read.
        /// </summary>
        public override string FindExecutable(string path)
        {
            try
            {
                string[] tmp = Directory.GetFiles(path, "*.exe");
                Debug.Log("FILES COUNT:" + tmp.Length);
                foreach (var f in tmp)
                {
                    Debug.Log("PATH:" + f);
                    if (!Path.GetFileName(f).StartsWith("UnityCrashHandler"))
                    {
                        Debug.Log("Executable:" + Path.GetFileName(f));
                        return Path.GetFileName(f);
                    }
                }
            }
            catch (Exception ex)
            {
                IFLog.Error = "[LAUNCHER]" + ex.Message;
            }
            return "";
        }

        public override void Uninstall(Action<bool> SuccessCallback)
        {
            System.Diagnostics.Process batchProcess = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();

            // CreateUninstallerBatch returns "" when it refuses the path, which is checked below.
            processStartInfo.FileName = CreateUninstallerBatch(installInfo.installationPath);

            if (processStartInfo.FileName == "")
            {
                IFLog.Error = "[LAUNCHER] Target path for process is empty";
                SuccessCallback?.Invoke(false);
                return;
            }

            batchProcess.StartInfo = processStartInfo;
            // Starting the process on another thread keeps the caller from blocking. Disposing
            // after Start only frees the handle and does not stop the batch. The callback below
            // fires before the batch runs.
            new Thread(() =>
            {
                batchProcess.Start();
                batchProcess.Dispose();
            }).Start();

            SuccessCallback?.Invoke(true);
        }

        public override void Launch(Action<bool> SuccessCallback = null)
        {
            Launch("", SuccessCallback);
        }

        public override void Launch(string args, Action<bool> SuccessCallback = null)
        {
            // An empty or null complete path reports false without starting anything.
            if (string.IsNullOrEmpty(installInfo.GetCompletePath()))
            {
                SuccessCallback?.Invoke(false);
                return;
            }

            System.Diagnostics.Process process = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();
            processStartInfo.FileName = installInfo.GetCompletePath();
            processStartInfo.CreateNoWindow = false;
            // With UseShellExecute false, FileName must be an actual executable file, started
            // directly rather than through file associations.
            processStartInfo.UseShellExecute = false;
            processStartInfo.Arguments = args;
            process.StartInfo = processStartInfo;
            new Thread(() =>
            {
                process.Start();
                process.Dispose();
            }).Start();

            SuccessCallback?.Invoke(true);
        }

        private void InstallUpdate( bool directlyLaunch)
        {
            // The target is the launcher's configured Windows install root plus the product id,
            // not installInfo.installationPath, e.g. root "C:/Apps" and id 12 give "C:/Apps/12/".
            string destination = ProductLauncher.GetLauncherData().windowsDefaultInstallationPath + "/" + installInfo.id + "/";
            System.Diagnostics.Process batchProcess = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo mvLauncher = new System.Diagnostics.ProcessStartInfo();
            // The batch file is written into the temp cache; the files it moves come from the
            // uncompress subfolder.
            mvLauncher.FileName = CreateUpdaterBatch(TEMPORARY_PATH, destination, directlyLaunch);
            batchProcess.StartInfo = mvLauncher;
            new Thread(() =>
            {
                batchProcess.Start();
                batchProcess.Dispose();
            }).Start();
            // The install date is set to the moment the update batch was started.
            installInfo.installationDate = SystemApp.DateNow.ToString();


            if (directlyLaunch)
            {
                // With directlyLaunch the app quits right after starting the batch, which then
                // starts the new executable itself.
                Application.Quit();
            }
        }

        /// <summary>
        /// Builds a two-pass script. The first pass tests for admin rights with NET FILE; if that
        /// fails, it writes a VBScript into %temp% that re-runs the batch with "runas" and the ELEV
        /// argument, and exits. The elevated pass deletes that VBScript, waits 2 seconds, and runs
        /// robocopy /E /IS /MOVE from the uncompress folder into destination, including subfolders.
        /// It then pauses, and when directlyLaunch is set it starts the executable found in the
        /// extracted build at its new location.
        /// </summary>
        private string CreateUpdaterBatch(string source, string destination, bool directlyLaunch)
        {
            string filePath = Path.Combine(source, "update.bat");
            IFLog.Info = "[LAUNCHER] update.bat write location : " + filePath+" -> "+source+" : "+destination;
            string[] batchLines = new string[] {
            @"@echo off",
            @"Chcp 28591>Nul",
            @"CLS",
            @"ECHO.",
            @"ECHO =============================",
            @"ECHO Running Admin shell",
            @"ECHO =============================",
            @"",
            @":init",
            @"setlocal DisableDelayedExpansion",
            @"set ""batchPath=%~0""",
            @"for %%k in (%0) do set batchName=%%~nk",
            @"    set ""vbsGetPrivileges=%temp%\OEgetPriv_%batchName%.vbs""",
            @"setlocal EnableDelayedExpansion",
            @"",
            @":checkPrivileges",
            @"NET FILE 1>NUL 2>NUL",
            @"if '%errorlevel%' == '0' ( goto gotPrivileges ) else ( goto getPrivileges )",
            @"",
            @":getPrivileges",
            @"if '%1'=='ELEV' (echo ELEV & shift / 1 & goto gotPrivileges)",
            @"ECHO.",
            @"ECHO**************************************",
            @"ECHO Invoking UAC for Privilege Escalation",
            @"ECHO * *************************************",
            @"",
            @"ECHO Set UAC = CreateObject^(""Shell.Application""^) > ""%vbsGetPrivileges%""",
            @"ECHO args = ""ELEV "" >> ""%vbsGetPrivileges%""",
            @"ECHO For Each strArg in WScript.Arguments >> ""%vbsGetPrivileges%""",
            @"ECHO args = args ^& strArg ^& "" "" >> ""%vbsGetPrivileges%""",
            @"ECHO Next >> ""%vbsGetPrivileges%""",
            @"ECHO UAC.ShellExecute ""!batchPath!"", args, """", ""runas"", 1 >> ""%vbsGetPrivileges%""",
            @"""%SystemRoot%\System32\WScript.exe"" ""%vbsGetPrivileges%"" %*",
            @"exit /B",
            @"",
            @":gotPrivileges",
            @"setlocal & pushd .",
            @"cd / d %~dp0",
            @"if '%1'=='ELEV' (del ""%vbsGetPrivileges%"" 1 >nul 2>nul & shift /1)",
            @"",
            @"::::::::::::::::::::::::::::",
            @"::START",
            @"::::::::::::::::::::::::::::",
            @"REM Run shell as admin (example) - put here code as you like",
            @"ECHO %batchName% Arguments: %1 %2 %3 %4 %5 %6 %7 %8 %9",
            @"timeout 2",
            @"cmd /C robocopy " + "\""+TEMPORARY_PATH_UNCOMPRESS+"\" \""+destination+"\"" + @" /E /IS /MOVE & ECHO Fin de la mise a jour , appuyez sur une touche pour relancer l'application... & pause ",
            directlyLaunch ? "start \"\" \"" + Path.Combine(destination, FindExecutable(TEMPORARY_PATH_UNCOMPRESS)) + "\"":""
            };

            // The file is written without a BOM because cmd would read BOM bytes as part of the
            // first command.
            System.IO.File.WriteAllLines(filePath, batchLines, new UTF8Encoding(false));

            return filePath;
        }

        /// <summary>
        /// Refuses an empty path or one shorter than 6 characters so that rmdir never targets a
        /// drive root or a near-root folder: "C:\" (3) and "D:\ab" (5) are rejected, "C:\Apps" (7)
        /// is accepted. The empty string returned signals refusal.
        /// </summary>
        private string CreateUninstallerBatch(string source)
        {
            if(string.IsNullOrEmpty(source))
            {
                IFLog.Error = "[LAUNCHER] Uninstall batch creation path is empty";
                return "";
            }

            if (source.Length < 6)
            {
                IFLog.Error = "[LAUNCHER] Uninstall batch creation path is too small (dangerous to delete files close to root)";
                return "";
            }

            string filePath = Path.Combine(TEMPORARY_PATH, "uninstall.bat");

            IFLog.Info = "[LAUNCHER] uninstall.bat write location : " + filePath;
            // Uses the same elevation preamble as the updater, then runs rmdir /s /q, which
            // removes the whole source tree without prompting, and pauses.
            string[] batchLines = new string[] {
        @"@echo off",
        @"Chcp 28591>Nul",
        @"CLS",
        @"ECHO.",
        @"ECHO =============================",
        @"ECHO Running Admin shell",
        @"ECHO =============================",
        @"",
        @":init",
        @"setlocal DisableDelayedExpansion",
        @"set ""batchPath=%~0""",
        @"for %%k in (%0) do set batchName=%%~nk",
        @"    set ""vbsGetPrivileges=%temp%\OEgetPriv_%batchName%.vbs""",
        @"setlocal EnableDelayedExpansion",
        @"",
        @":checkPrivileges",
        @"NET FILE 1>NUL 2>NUL",
        @"if '%errorlevel%' == '0' ( goto gotPrivileges ) else ( goto getPrivileges )",
        @"",
        @":getPrivileges",
        @"if '%1'=='ELEV' (echo ELEV & shift / 1 & goto gotPrivileges)",
        @"ECHO.",
        @"ECHO**************************************",
        @"ECHO Invoking UAC for Privilege Escalation",
        @"ECHO * *************************************",
        @"",
        @"ECHO Set UAC = CreateObject^(""Shell.Application""^) > ""%vbsGetPrivileges%""",
        @"ECHO args = ""ELEV "" >> ""%vbsGetPrivileges%""",
        @"ECHO For Each strArg in WScript.Arguments >> ""%vbsGetPrivileges%""",
        @"ECHO args = args ^& strArg ^& "" "" >> ""%vbsGetPrivileges%""",
        @"ECHO Next >> ""%vbsGetPrivileges%""",
        @"ECHO UAC.ShellExecute ""!batchPath!"", args, """", ""runas"", 1 >> ""%vbsGetPrivileges%""",
        @"""%SystemRoot%\System32\WScript.exe"" ""%vbsGetPrivileges%"" %*",
        @"exit /B",
        @"",
        @":gotPrivileges",
        @"setlocal & pushd .",
        @"cd / d %~dp0",
        @"if '%1'=='ELEV' (del ""%vbsGetPrivileges%"" 1 >nul 2>nul & shift /1)",
        @"",
        @"::::::::::::::::::::::::::::",
        @"::START",
        @"::::::::::::::::::::::::::::",
        @"REM Run shell as admin (example) - put here code as you like",
        @"ECHO %batchName% Arguments: %1 %2 %3 %4 %5 %6 %7 %8 %9",
        @"cmd /C rmdir " + "\"" + source + "\"" + @" /s /q & ECHO Fin de la desinstallation , appuyez sur une touche pour relancer l'application... & pause "
        };

            System.IO.File.WriteAllLines(filePath, batchLines, new UTF8Encoding(false));

            return filePath;
        }

    }
}
