/*
 * Checks, through the running game, that level 1 builds an 8 by 8 board of linked slots and chips
 * with its goals and move count shown in the HUD. It also checks that leaving match-3 removes
 * every slot and chip and brings back the main camera and the garden UI. Each test starts a load
 * and reads state only after advancing frames with Host.
 */
using System.Linq;
using Match3Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BoardTests : GameTest
    {
        [Fact]
        public void LoadedLevelHasAChipOfItsFruitsInEveryCellAndItsGoals()
        {
            LevelLoadController.Instance.LoadLevel(1);
            Host.RunFrames(2);

            var field = FieldAssistant.Instance;
            // There are 64 slots for the 8 by 8 board; every chip's id is in 0 to 4, and its
            // parentSlot.slot points back to the slot holding it.
            Assert.Equal(64, field.allSlots.Count);
            for (int x = 0; x < 8; x++)
                for (int y = 0; y < 8; y++)
                {
                    var chip = field.GetSlot(x, y).GetChip();
                    Assert.InRange(chip.id, 0, 4);
                    Assert.Same(field.GetSlot(x, y), chip.parentSlot.slot);
                }
            // Column 8 lies outside the board and gives null, and the Top side of (3,3) is (3,4),
            // so y grows upward.
            Assert.Null(field.GetSlot(8, 0));
            Assert.Same(field.GetSlot(3, 4), field.GetSlot(3, 3)[Side.Top]);
            // No slot's MatchAnaliz finds a match, so the level starts without a ready match.
            Assert.Null(field.allSlotsForChip.Select(s => s.MatchAnaliz()).FirstOrDefault(s => s != null));

            var goals = SessionAssistant.logic.Collecting;
            Assert.Equal(new[] { 0, 3 }, goals.Select(g => g.id));
            Assert.All(goals, g => Assert.Equal(12, g.need));
            Assert.Equal(25, SessionAssistant.Instance.MovesCount);
            Assert.Equal("Level 1", HUDController.Instance.LevelLabel);
            Assert.Equal(25, HUDController.Instance.MovesCount);
        }

        [Fact]
        public void LeavingTheGameLeavesNoSlotAndShowsTheGardenAgain()
        {
            LevelLoadController.Instance.StartMatch3Game();
            Host.RunFrames(60);
            Assert.True(GameController.Instance.isMatch3Mode);
            // The main camera's object is inactive while match-3 runs and active again after
            // EndMatch3Game.
            Assert.False(GameController.Instance.GetMainCamera().gameObject.activeSelf);
            Assert.Equal(WindowState.Opened, UIMainController.Instance.GetWindow("Match3Window").CurrentState);

            LevelLoadController.Instance.EndMatch3Game();
            Host.RunFrames(2);
            Assert.Empty(FieldAssistant.Instance.allSlots);
            Assert.Empty(Object.FindObjectsOfType<Slot>());
            Assert.Empty(Object.FindObjectsOfType<Chip>());
            Assert.True(GameController.Instance.GetMainCamera().gameObject.activeSelf);
            Assert.Equal(WindowState.Closed, UIMainController.Instance.GetWindow("Match3Window").CurrentState);
            Assert.True(UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").HUDShown);
        }
    }
}
