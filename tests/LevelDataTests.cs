/*
 * Reads shipped and fixture level data through LevelLoadController: board size, fruits, goals,
 * balance, task texts and complexity. GetFieldData also sets currLevelBalance. Loading another
 * level replaces both the cached data and the balance, so level 1 must be read again afterwards.
 */
using Match3Engine;
using Xunit;

namespace Game.Tests
{
    public class LevelDataTests : GameTest
    {
        [Fact]
        public void ShippedLevelLoadsWithItsBalanceAndIsCached()
        {
            var llc = LevelLoadController.Instance;
            var data = llc.GetFieldData(1);

            Assert.Equal(8, data.width);
            Assert.Equal(8, data.height);
            Assert.Equal(8, data.lines.Count);
            Assert.Equal(8, data.lines[0].cells.Count);
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, data.fruits.ConvertAll(f => f.num));
            Assert.Equal(0, data.goal1.colorId);
            Assert.Equal(12, data.goal2.count);
            Assert.Equal("st001", data.LevelId);
            Assert.Equal(25, llc.currLevelBalance.steps);
            // Asking for level 1 again returns the same object. Loading level 2 switches the
            // balance to a 60 time limit, and level 1 is then read afresh as a new object.
            Assert.Same(data, llc.GetFieldData(1));

            llc.GetFieldData(2);
            Assert.Equal(60f, llc.currLevelBalance.time);
            Assert.NotSame(data, llc.GetFieldData(1));
        }

        [Fact]
        public void TasksAreTheLevelsGoalsInWords()
        {
            // Task keys are goal sentences. Each value pairs colour id and count, so red has
            // colour 0 as Key and green has count 12 as Value.
            var tasks = LevelLoadController.Instance.GetLevelTasks(1);
            Assert.Equal(2, tasks.Count);
            Assert.Equal(0, tasks["Collect 12 red fruits"].Key);
            Assert.Equal(12, tasks["Collect 12 green fruits"].Value);
        }

        [Fact]
        public void LevelWithoutGoalsHasNoTasksAndMissingLevelHasEmptyTasks()
        {
            // Level 900 has no goals and gives null tasks; level 404 does not load, giving empty
            // tasks and null field data.
            Assert.Null(LevelLoadController.Instance.GetLevelTasks(900));
            Assert.Empty(LevelLoadController.Instance.GetLevelTasks(404));
            Assert.Null(LevelLoadController.Instance.GetFieldData(404));
        }

        [Fact]
        public void ComplexityIsReadUpToThePlayableLimit()
        {
            // Level 1 has complexity 1, while level 23 is past the playable limit and reads -1.
            Assert.Equal(1, LevelLoadController.Instance.GetLevelComplexity(1));
            Assert.Equal(-1, LevelLoadController.Instance.GetLevelComplexity(23));
        }
    }
}
