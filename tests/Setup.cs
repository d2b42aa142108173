using System.IO;
using UnityEngine;
using Xunit;

// The game keeps static state (singletons, the level cache), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts from the match-3 scene as the program sets it up, with its files in a folder of its own.</summary>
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
            StartScene();
        }

        /// <summary>Makes the match-3 scene's objects, as the program does when it starts.</summary>
        protected static void StartScene()
        {
            foreach (var root in Program.SceneRoots)
                Host.CreateSceneObject(root);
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

        protected static Match3Engine.Slot SlotAt(int x, int y) { return Match3Engine.FieldAssistant.Instance.GetSlot(x, y); }
        protected static Match3Engine.Chip At(int x, int y) { return SlotAt(x, y).GetChip(); }

        /// <summary>Plays a move that matches: of the goal id when one is given, else the one farthest from a column.</summary>
        protected static void PlayAnyMove(int awayFromX = -1, int goal = -1)
        {
            var moves = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(Match3Engine.SessionAssistant.Instance.FindMoves(),
                m => m.solution != null && (goal < 0 || m.solution.id == goal)));
            var move = System.Linq.Enumerable.First(System.Linq.Enumerable.OrderByDescending(moves,
                m => awayFromX < 0 ? 0 : System.Math.Min(System.Math.Abs(m.fromX - awayFromX), System.Math.Abs(m.toX - awayFromX))));
            Touch(move.fromX, move.fromY, move.toX > move.fromX ? Vector3.right : Vector3.up);
            Settle();
        }

        /// <summary>Swaps (2, 2) down: on the small test levels, a run of three 1s at (0..2, 2), beside what they put there.</summary>
        protected static void MatchRow()
        {
            Touch(2, 2, Vector3.down);
            Settle();
        }

        /// <summary>Plays moves, first those that match a goal still to collect, until the level is won or lost.</summary>
        protected static void WinByPlay()
        {
            var logic = Match3Engine.SessionAssistant.logic;
            for (int i = 0; i < 100 && !logic.IsFinished && Match3Engine.SessionAssistant.Instance.IsPlaying; i++)
            {
                var need = logic.GetNeedCollectList();
                var moves = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(Match3Engine.SessionAssistant.Instance.FindMoves(), m => m.solution != null));
                var toGoal = moves.Find(m => need.Contains(m.solution.id));
                if (moves.Count > 0)
                    PlayAnyMove(goal: toGoal != null ? toGoal.solution.id : -1);
                else
                    Settle();
            }
            Assert.True(logic.IsFinished);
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
