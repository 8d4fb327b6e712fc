using System;
using System.IO;
using System.Reflection;
using NorviMex.Backend;
using NorviMex.Sauron;
using NorviMex.Sauron.Network;

namespace NorviMex.Tests
{
    /// <summary>
    /// A Sauron client test: its own back-end stand-in on a free localhost port (set in the NetworkData
    /// settings as a scene would), its database under the test's folder, and the command line it is given.
    /// </summary>
    public abstract class SauronTest : EngineTest, IDisposable
    {
        private readonly string home = Environment.GetEnvironmentVariable("HOME");
        protected BackendServer Server;

        protected SauronTest()
        {
            // The PC database lives in <user profile>/AppData/LocalLow/NorviMex.
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("HOME", DataPath);
            HttpsNetwork.ForceOffline = false;
            StartServer();
        }

        protected void StartServer()
        {
            Server = new BackendServer(BackendServer.FreePort());
            Server.Start();
            NetworkData.LocalData.LOCAL_PORT = Server.Port.ToString();
            NetworkData.LocalData.webSocketData.port = Server.Port;
        }

        protected string DatabaseFolder => Path.Combine(DataPath, "AppData", "LocalLow", "NorviMex");

        /// <summary>The command line the program was started with, then ArgumentManager reads it.</summary>
        protected static void StartWith(params string[] args)
        {
            string[] all = new string[args.Length + 1];
            all[0] = "NorviMex";
            args.CopyTo(all, 1);
            typeof(Environment).GetField("s_commandLineArgs", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, all);
            ArgumentManager.Initialise();
        }

        void IDisposable.Dispose()
        {
            Server.Dispose();
            typeof(Environment).GetField("s_commandLineArgs", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Environment.SetEnvironmentVariable("HOME", home);
            base.Dispose();
        }
    }
}
