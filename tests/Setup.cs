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

        /// <summary>A finger on the slot at x, y dragged one slot along dir (or not at all), then lifted, as the start does.</summary>
        protected static void Touch(int x, int y, Vector3 dir)
        {
            var from = Match3Engine.FieldAssistant.Instance.GetSlot(x, y).transform.position;
            Input.Press(Match3Engine.FieldCamera.WorldToScreenPoint(from));
            Host.RunFrames(1);
            Input.Move(Match3Engine.FieldCamera.WorldToScreenPoint(from + dir * Match3Engine.FieldAssistant.Instance.slotOffset));
            Host.RunFrames(1);
            Input.Release();
            Host.RunFrames(1);
        }

        /// <summary>Runs frames until the board is idle again.</summary>
        protected static void Settle()
        {
            int idle = 0;
            Host.RunFrames(30);
            Assert.True(Host.RunUntil(() => (idle = Match3Engine.SessionAssistant.Instance.CanIWait() ? idle + 1 : 0) > 30, 20f));
        }

        /// <summary>Loads a level as the bot does and lets it settle.</summary>
        protected static void Load(int level)
        {
            Match3Engine.LevelLoadController.Instance.LoadLevel(level);
            Settle();
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_oldDir);
            Directory.Delete(Dir, true);
        }
    }
}
