using System.Collections.Generic;
using System.Linq;
using Match3Engine;
using Match3Engine.NewFUE;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests : GameTest
    {
        [Fact]
        public void LevelWithATutorialRunsItsStepsUntilTheLevelIsWon()
        {
            Load(2);
            Assert.NotNull(FUEController.fueInProgress);
            Assert.Equal("fue_energy", FUEController.fueInProgress.Key);
            Assert.IsType<FUEMoveAction>(FUEController.fueInProgress.action);
            Assert.Equal(WindowState.Opened, UIMainController.Instance.GetWindow("Match3FUEAnimationPopUp").CurrentState);

            PlayAnyMove();
            Assert.IsType<FUEUseEnergyAction>(FUEController.fueInProgress.action);

            CompleteGoals();
            Assert.Null(FUEController.fueInProgress);
            Assert.Equal(WindowState.Closed, UIMainController.Instance.GetWindow("Match3FUEAnimationPopUp").CurrentState);
        }

        [Fact]
        public void LevelWithoutATutorialStartsNone()
        {
            Load(1);
            Assert.Null(FUEController.fueInProgress);
        }

        [Fact]
        public void TutorialLevelWonCallsBackOnce()
        {
            var results = new List<bool>();
            LevelLoadController.Instance.LoadFUELevel(1, results.Add);
            LevelLoadController.Instance.StartMatch3Game();
            Settle();
            Assert.Equal(1, LevelLoadController.Instance.LoadedLevelNum);
            Assert.Equal("", HUDController.Instance.LevelLabel);

            CompleteGoals();
            Assert.True(Host.RunUntil(() => results.Count > 0, 30f));
            Host.RunFrames(60);
            Assert.Equal(new[] { true }, results);
        }
    }
}
