using System;
using System.IO;
using NorviMex.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorviMex.Tests
{
    /// <summary>Each test starts from a fresh engine, with its own persistent data folder.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "norvimex-tests", Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            PlayerLoopStandIn.Reset();
            Scenes.RegisterAll();
        }

        /// <summary>Starts a scene of the example, as the program does, and runs its first frame.</summary>
        protected static void Start(string scene)
        {
            PlayerLoopStandIn.Boot(scene);
            PlayerLoopStandIn.Frame();
        }

        public void Dispose()
        {
            PlayerLoopStandIn.Reset();
            try { Directory.Delete(DataPath, true); }
            catch (IOException) { }
        }
    }
}
