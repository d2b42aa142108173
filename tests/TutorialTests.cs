/*
 * Tests the tutorial steps on levels 1 and 2, the energy meter that fills as moves are played, and
 * the state of the tutorial window. A test plays moves through the GameTest helpers, then checks
 * the tutorial in progress and its current action. It also leaves levels in the middle of a
 * tutorial and checks that the window closes and the meter starts empty again. A tutorial level
 * loaded with a callback must report its win exactly once.
 */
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
        /// <summary>Sets off a bomb of the board if there is one, else plays the longest run: the moves that fill the energy meter.</summary>
        private static void PlayForEnergy()
        {
            // A bomb counts only if its chip sits in a slot that has a slot above it, so the
            // upward swipe below has somewhere to go.
            var bomb = FieldAssistant.Instance.allBombs.Select(b => b.GetChip()).FirstOrDefault(c => c && c.parentSlot && c.parentSlot.slot.topSlot);
            if (bomb)
                Touch(bomb.parentSlot.slot.x, bomb.parentSlot.slot.y, Vector3.up);
            else
            {
                // Picks the move with the most matched chips; the swipe goes right when the target
                // lies to the right, else up.
                var move = SessionAssistant.Instance.FindMoves().Where(m => m.solution != null).OrderByDescending(m => m.solution.count).First();
                Touch(move.fromX, move.fromY, move.toX > move.fromX ? Vector3.right : Vector3.up);
            }
            Settle();
        }

        private static WindowState TutorialWindow()
        {
            return UIMainController.Instance.GetWindow("Match3FUEAnimationPopUp").CurrentState;
        }

        [Fact]
        public void TheTutorialOfLevel2EndsByPlayWithTheMetersRainbowBesideAGoalChip()
        {
            Load(2);
            // Level 2 starts the energy tutorial with a move step and its window open.
            Assert.Equal("fue_energy", FUEController.fueInProgress.Key);
            Assert.IsType<FUEMoveAction>(FUEController.fueInProgress.action);
            Assert.Equal(WindowState.Opened, TutorialWindow());

            // One matching move advances the tutorial to the step that uses the energy.
            PlayAnyMove();
            Assert.IsType<FUEUseEnergyAction>(FUEController.fueInProgress.action);
            for (int i = 0; i < 20 && FUEController.fueInProgress != null; i++)
                PlayForEnergy();
            Assert.Null(FUEController.fueInProgress);
            Assert.Equal(WindowState.Closed, TutorialWindow());
            Assert.False(SessionAssistant.logic.IsFinished);
            var rainbow = Assert.Single(FieldAssistant.Instance.allRainbows).GetChip().parentSlot.slot;
            // The meter's rainbow must land next to a chip with id 1, while the level is still
            // running.
            Assert.True(FieldAssistant.Instance.IsAnyNearSlot(rainbow, s => s.GetChip() && s.GetChip().id == 1));
        }

        [Fact]
        public void ALevelLeftDuringItsTutorialLeavesNoTutorialWindowAndEachMeterStartsEmpty()
        {
            Load(1);
            for (int i = 0; i < 10 && HUDController.Instance.Energy == 0; i++)
                PlayForEnergy();
            Assert.NotEqual(0, HUDController.Instance.Energy);
            // Loading another level resets the meter that level 1 had filled.
            Load(2);
            Assert.Equal(0, HUDController.Instance.Energy);
            PlayAnyMove();
            Assert.NotNull(FUEController.fueInProgress);
            // Leaving level 2 while its tutorial runs must close the tutorial window.
            Load(1);
            Assert.Equal(WindowState.Closed, TutorialWindow());

            Load(2);
            PlayAnyMove();
            // Setting two seconds left makes the time-up window open soon; giving up there must
            // also close the tutorial window.
            SessionAssistant.logic.TimeLeft = 2;
            Assert.True(Host.RunUntil(() => UIMainController.Instance.GetWindow("TimeUp").CurrentState == WindowState.Opened, 10f));
            UIMainController.Instance.GetWindow<Assets.Scripts.Match3.Stage1.UITimeUpWindow>("TimeUp").OnGiveUpButtonClick();
            Assert.Equal(WindowState.Closed, TutorialWindow());
        }

        [Fact]
        public void LevelWithoutATutorialStartsNone()
        {
            Load(1);
            Assert.True(FUEController.fueInProgress == null);
        }

        [Fact]
        public void TutorialLevelWonCallsBackOnce()
        {
            var results = new List<bool>();
            LevelLoadController.Instance.LoadFUELevel(1, results.Add);
            // A level loaded this way only starts once StartMatch3Game is called, and its label
            // stays empty.
            LevelLoadController.Instance.StartMatch3Game();
            Settle();
            Assert.Equal(1, LevelLoadController.Instance.LoadedLevelNum);
            Assert.Equal("", HUDController.Instance.LevelLabel);

            WinByPlay();
            Assert.True(Host.RunUntil(() => results.Count > 0, 30f));
            // The extra 60 frames give a second callback time to appear, and the assert expects
            // none.
            Host.RunFrames(60);
            Assert.Equal(new[] { true }, results);
        }
    }
}
