using System;
using System.IO;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Support
{
    /// <summary>
    /// Base of the tests that run src's code on the engine stand-in: a fresh engine, empty
    /// PlayerPrefs in a temporary folder, and logs kept quiet but readable.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "rehab-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Logs.Echo = false;
            Settings.PersistentDataPath = dataPath;
            Engine.Reset();
            Scenes.Clear();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            Scenes.Clear();
            try
            {
                Directory.Delete(dataPath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
