using System.IO;
using UnityEngine;
using Xunit;

// The game keeps static state (singletons, the level cache), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts from an empty scene, as the program does, with its files in a folder of its own.</summary>
    public abstract class GameTest : System.IDisposable
    {
        protected readonly string Dir;
        private readonly string _oldDir;

        protected GameTest()
        {
            Host.Reset();
            Debug.Silent = true;
            _oldDir = Directory.GetCurrentDirectory();
            Dir = Path.Combine(Path.GetTempPath(), "m3test_" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Directory.SetCurrentDirectory(Dir);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_oldDir);
            Directory.Delete(Dir, true);
        }
    }
}
