/*
 * Checks that level records round-trip through their save file and how the missing colour block
 * weight maps from a level number. Checks that a liquid bottle raises its filled and emptied
 * events, and that the bot wins levels and records its goals. Each test runs in its own empty
 * temporary folder, so no save file exists until a test writes one. Records are read back by
 * dropping them from memory and loading the file again.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StatsTests : GameTest
    {
        /// <summary>
        /// The goal triple is id, need and collected, in that order; the moves limit is fixed at
        /// 20.
        /// </summary>
        private static LevelStat.LevelProgress Progress(int moves, params int[] goal)
        {
            return new LevelStat.LevelProgress
            {
                moves = moves,
                movesLimit = 20,
                collectData = new[] { new LevelStat.CollectProgress { id = goal[0], need = goal[1], collected = goal[2] } }
            };
        }

        [Fact]
        public void SavedRecordsLoadBackFromTheFile()
        {
            var stat = LevelStat.Instance;
            stat.AddDataForLevel(1, Progress(12, 0, 10, 10));
            // Both records for level 1 are kept, in the order they were added.
            stat.AddDataForLevel(1, Progress(7, 0, 10, 11));
            stat.AddDataForLevel(3, Progress(3, 2, 5, 6));
            stat.SaveCurrent();
            Assert.True(File.Exists(stat.filepath));

            // Dropping level 1 from memory means that what the asserts see afterwards can only
            // come from the file.
            stat.RemoveDataForLevel(1);
            stat.LoadCurrent();

            var level1 = stat.GetDataForLevel(1);
            Assert.Equal(new[] { 12, 7 }, level1.ConvertAll(p => p.moves));
            Assert.Equal(11, level1[1].collectData[0].collected);
            Assert.Equal(20, level1[0].movesLimit);
            Assert.Equal(2, stat.GetDataForLevel(3)[0].collectData[0].id);
            // A level with no records gives null, not an empty list.
            Assert.Null(stat.GetDataForLevel(2));
        }

        [Fact]
        public void LoadingWithNoFileGivesNoRecords()
        {
            LevelStat.Instance.AddDataForLevel(1, Progress(1, 0, 1, 1));
            // No save file exists in this test's fresh folder, so loading leaves no record, not
            // even the one added just before.
            LevelStat.Instance.LoadCurrent();
            Assert.Null(LevelStat.Instance.GetDataForLevel(1));
        }

        /// <summary>
        /// Level 4 must give a weight of 3, and level 0 a weight of 0.
        /// </summary>
        [Theory]
        [InlineData(4, 3f)]
        [InlineData(0, 0f)]
        public void MissingColorBlockWeightHoldsInsideItsRange(int level, float weight)
        {
            Assert.Equal(weight, AnalyticsConstants.GetStatsMissingColorBlock(level));
        }
    }

    public class LiquidBottleTests : GameTest
    {
        [Fact]
        public void FillingRaisesFilledAndDrainingRaisesEmptied()
        {
            var bottle = new GameObject("bottle").AddComponent<LiquidBottle>();
            bottle.Capacity = 4;
            bottle.ProccesSpeed = 8;
            int filled = 0, emptied = 0;
            bottle.OnFilled += b => filled++;
            bottle.OnEmptied += b => emptied++;

            // Reserving 3 twice would come to 6, but the reserved amount stops at the capacity of
            // 4, which makes the reserve full.
            bottle.ReserveCapacity(3);
            bottle.ReserveCapacity(3);
            Assert.True(bottle.FullReserve);
            Assert.Equal(4, bottle.ReservedCapacity);

            // Filling runs over frames: after 10 frames the bottle is not yet full, and after 40
            // it is, with exactly one filled event.
            bottle.FillIn(4);
            Host.RunFrames(10);
            Assert.False(bottle.Filled);
            Host.RunFrames(30);
            Assert.True(bottle.Filled);
            Assert.Equal(1, filled);

            // A negative amount drains the bottle; the emptied event must come within two seconds,
            // and the filled count stays at 1.
            bottle.FillIn(-10);
            Assert.True(Host.RunUntil(() => emptied == 1, 2f));
            Assert.True(bottle.Emptied);
            Assert.Equal(1, filled);
        }
    }
}

namespace Game.Tests
{
    using Match3Engine;

    public class BotTests : GameTest
    {
        [Fact]
        public void BotWinsTheFirstLevelAndRecordsItsGoals()
        {
            LevelLoadController.Instance.LoadLevel(1);
            var bot = Program.RunBot(0, false, 300f);

            // The bot's results are read back from the save file, the same way as in the records
            // test.
            LevelStat.Instance.RemoveDataForLevel(1);
            LevelStat.Instance.LoadCurrent();
            var record = Assert.Single(LevelStat.Instance.GetDataForLevel(1));
            // Level 1 allows 200 moves, so a win takes from 1 to 199 moves.
            Assert.Equal(200, record.movesLimit);
            Assert.InRange(record.moves, 1, 199);
            Assert.Equal(new[] { 0, 3 }, System.Array.ConvertAll(record.collectData, c => c.id));
            Assert.All(record.collectData, c => Assert.True(c.collected >= c.need));
            // Once the bot is done, no slots remain on the board.
            Assert.Empty(FieldAssistant.Instance.allSlots);
        }

        [Fact]
        public void BotReplayingALevelWaitsForTheBoardToRestAndRecordsEveryWin()
        {
            // A fixed random seed makes the boards and the bot's run repeatable.
            Random.InitState(5);
            LevelLoadController.Instance.LoadLevel(1);
            Program.RunBot(2, false, 60f);

            LevelStat.Instance.RemoveDataForLevel(1);
            LevelStat.Instance.LoadCurrent();
            // Three records are expected, and no error may be logged while the bot waits between
            // plays.
            Assert.Equal(3, LevelStat.Instance.GetDataForLevel(1).Count);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void BotPrefersARunOfFourOfItsGoalToALongerRunOfAnotherFruit()
        {
            Load(940);
            // The bot runs for only 0.2 seconds, so the collected count shows the run it chose
            // first: four of the goal chip.
            Program.RunBot(0, false, 0.2f);
            Settle();
            Assert.Equal(4, SessionAssistant.logic.Collecting[0].collected);
        }
    }
}
