using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class EngineTest : IDisposable
    {
        protected readonly string dataDir;

        protected EngineTest()
        {
            Engine.Reset();
            dataDir = Path.Combine(Path.GetTempPath(), "zs-tests-" + Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = dataDir;
        }

        public void Dispose()
        {
            Engine.Reset();
            if (Directory.Exists(dataDir))
            {
                Directory.Delete(dataDir, true);
            }
        }
    }
}
