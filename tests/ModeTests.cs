/*
 * Plays levels built around special goals: an escaping lizard, nuts, photos under jelly, rollers,
 * colour bottles, honey, starred berries, corn bombs and jam. Goal reads how many of one goal id
 * the session logic has collected. IsWon waits up to 30 seconds for either win window, since the
 * share popup opens before LevelComplete. Each test triggers its item with a match, a move or a
 * Hammer tap, then runs frames so flights and animations finish before counts are read.
 */
using System.Linq;
using Match3Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ModeTests : GameTest
    {
        private static int Goal(int id) { return SessionAssistant.logic.Collecting.First(g => g.id == id).collected; }

        private static bool IsWon()
        {
            return Host.RunUntil(() => new[] { "ShareMotivationPopup", "LevelComplete" }.Any(w => UIMainController.Instance.GetWindow(w).CurrentState == WindowState.Opened), 30f);
        }

        [Fact]
        public void LizardClimbsEachMoveAndOneThatCanEscapeFailsTheLevel()
        {
            Load(15);
            PlayAnyMove();
            Host.RunFrames(60);
            // The first move leaves exactly one lizard on the board, and its column x is passed to
            // PlayAnyMove for later moves.
            var lizard = Assert.Single(FieldAssistant.Instance.GetCachedItems(typeof(Lizard))) as Lizard;
            int y = lizard.GetChip().parentSlot.slot.y;

            int x = lizard.GetChip().parentSlot.slot.x;
            PlayAnyMove(x);
            Host.RunFrames(60);
            // Each move lifts the lizard exactly one row.
            Assert.Equal(y + 1, lizard.GetChip().parentSlot.slot.y);

            var window = UIMainController.Instance.GetWindow<UILizardRunAwayWindow>("LizardRunAway");
            // Up to 12 more moves are tried. The escape window must open with the lizard at row 4,
            // which stops play.
            for (int i = 0; i < 12 && window.CurrentState != WindowState.Opened; i++)
            {
                PlayAnyMove(x);
                Host.RunFrames(60);
            }
            Assert.Equal(WindowState.Opened, window.CurrentState);
            Assert.Equal(4, lizard.GetChip().parentSlot.slot.y);
            Assert.False(SessionAssistant.Instance.IsPlaying);

            // With 900 coins, continuing pushes the lizard back below row 4 and play resumes.
            Assets.Scripts.Core.StorageController.Instance.Progress.coins = 900;
            window.OnContinueButtonClick();
            Settle();
            Assert.True(lizard.GetChip().parentSlot.slot.y < 4);
            Assert.True(SessionAssistant.Instance.IsPlaying);
        }

        [Fact]
        public void NutsAreGeneratedUpToTheMaximum()
        {
            Load(931);
            MatchRow();
            // Nuts reach three and never exceed it after another move, and the nut chip id is not
            // in ChipSet.
            Assert.Equal(3, FieldAssistant.Instance.allNuts.Count);
            PlayAnyMove();
            Assert.True(FieldAssistant.Instance.allNuts.Count <= 3);
            Assert.False(ChipSet.HasChip((int)ChipSet.ChipId.ChipIdXmas_Nut));
        }

        [Fact]
        public void PhotoFreedOfJellyIsCollected()
        {
            Load(932);
            // The photo counts as one cached item until the jelly over it clears; it then adds one
            // to the Photo goal and leaves the cache.
            Assert.Equal(1, FieldAssistant.Instance.GetCachedItemsCount(typeof(Photo)));
            MatchRow();
            Host.RunFrames(120);
            Assert.Equal(1, Goal((int)CollectItemId.Photo));
            Assert.Equal(0, FieldAssistant.Instance.GetCachedItemsCount(typeof(Photo)));
        }

        [Fact]
        public void RollerChargedByItsColourSweeps()
        {
            Load(933);
            Assert.IsType<Roller>(SlotAt(4, 4).GetBlock());
            MatchRow();
            Host.RunFrames(180);
            Settle();
            Assert.Null(SlotAt(4, 4).GetBlock());
            Assert.Empty(FieldAssistant.Instance.GetCachedItems(typeof(Roller)));
        }

        [Fact]
        public void RollerFacingTheEdgeOfTheBoardIsSpentWithoutASweep()
        {
            // A roller facing the edge is still removed from (0,4) and (4,4). No slot may be left
            // waiting for a chip, and no error may be logged.
            Load(936);
            MatchRow();
            Host.RunFrames(180);
            Settle();
            Assert.Null(SlotAt(0, 4).GetBlock());
            Assert.Null(SlotAt(4, 4).GetBlock());
            Assert.Empty(FieldAssistant.Instance.GetCachedItems(typeof(Roller)));
            Assert.DoesNotContain(FieldAssistant.Instance.allSlots, s => s.waitChip);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ColourBottleFillsAndCounts()
        {
            Load(934);
            // The bottle targets colour 1. The match fills it, counts one Energotank and removes
            // it, which must win the level.
            Assert.Equal(1, SlotAt(4, 4).GetColorBottle().TargetColor);
            MatchRow();
            Host.RunFrames(180);
            Assert.Equal(1, Goal((int)CollectItemId.Energotank));
            Assert.Null(SlotAt(4, 4).GetColorBottle());
            Assert.True(IsWon());
        }

        [Fact]
        public void HoneyLevelIsWonOnceTheLastHoneyGoes()
        {
            Load(924);
            MatchRow();
            Assert.Equal(1, Goal((int)CollectItemId.Honey));
            Assert.True(IsWon());
        }

        [Fact]
        public void StarredBerriesComeOnTheBoardAndCountWhenCleared()
        {
            Load(21);
            var starred = FieldAssistant.Instance.GetCachedItems(typeof(BerryWithStar));
            // Level 21 seeds three starred berries, and a Hammer on the first one's cell counts
            // one StarBerry.
            Assert.Equal(3, starred.Count);
            var slot = ((BerryWithStar)starred[0]).GetChip().parentSlot.slot;
            HUDController.Instance.OnBoosterButtonClick(BoosterType.Hammer);
            Touch(slot.x, slot.y, Vector3.zero);
            Settle();
            Assert.Equal(1, Goal((int)CollectItemId.StarBerry));
        }

        [Fact]
        public void CornPopsAChipIntoABombEveryThreeMoves()
        {
            Load(22);
            // Each of three plain runs of three is checked to start with no bomb on the board;
            // after the third move exactly one bomb exists.
            for (int i = 0; i < 3; i++)
            {
                Assert.Empty(FieldAssistant.Instance.allBombs);
                var move = SessionAssistant.Instance.FindMoves().First(m => m.solution != null && m.solution.count == 3);
                Touch(move.fromX, move.fromY, move.toX > move.fromX ? Vector3.right : Vector3.up);
                Settle();
            }
            Assert.Single(FieldAssistant.Instance.allBombs);
        }

        [Fact]
        public void JamReachingACollectorCounts()
        {
            Load(935);
            // The jam chip, id 8, starts at (1,3). Reaching a collector counts one Jam and leaves
            // no juice on the board.
            Assert.Equal(8, SlotAt(1, 3).GetChip().id);
            MatchRow();
            Host.RunFrames(60);
            Assert.Equal(1, Goal((int)CollectItemId.Jam));
            Assert.Empty(FieldAssistant.Instance.allJuices);
        }
    }
}
