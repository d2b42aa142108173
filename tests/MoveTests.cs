/*
 * Checks basic moves on fixture levels: a run of three, a swap with no match, and runs of four and
 * five that make bombs. It also covers bomb and rainbow combinations, the shuffle of a board with
 * no move, and the idle hint. Move counts show which actions spend a move. Levels 901 and 902
 * start at 50, as the later asserts of 49 after one move and 48 after two imply.
 */
using System.Collections.Generic;
using System.Linq;
using Match3Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MoveTests : GameTest
    {
        /// <summary>Every chip the board destroys is offered to the level's collect hook; this records their ids.</summary>
        private static List<int> RecordCollected()
        {
            var ids = new List<int>();
            SessionAssistant.logic.OnCollectItem = d => { ids.Add(d.id); return false; };
            return ids;
        }

        [Fact]
        public void RunOfThreeIsClearedRefilledAndCounted()
        {
            Load(901);
            // A valid swipe spends one move and counts three cleared chips toward Collecting[0],
            // which the HUD goal entry 1 shows as 3 of 10.
            int moves = SessionAssistant.Instance.MovesCount;
            Touch(2, 2, Vector3.down);
            Settle();

            Assert.Equal(moves - 1, SessionAssistant.Instance.MovesCount);
            Assert.Equal(3, SessionAssistant.logic.Collecting[0].collected);
            Assert.Equal(new KeyValuePair<int, int>(3, 10), HUDController.Instance.Goals[1]);
            Assert.Equal(0, At(2, 1).id);
            // After the refill, every slot holds a chip resting exactly on its slot position, so
            // none is left mid-fall.
            foreach (var slot in FieldAssistant.Instance.allSlots)
            {
                Assert.NotNull(slot.GetChip());
                Assert.Equal(slot.transform.position, slot.GetChip().transform.position);
            }
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void SwapWithoutMatchComesBackAndSpendsNothing()
        {
            Load(901);
            var a = At(0, 0);
            var b = At(1, 0);
            int moves = SessionAssistant.Instance.MovesCount;
            // With no match, both chips return to their own slots and positions, and the move
            // count is unchanged.
            Touch(0, 0, Vector3.right);
            Settle();

            Assert.Same(a, At(0, 0));
            Assert.Same(b, At(1, 0));
            Assert.Equal(a.parentSlot.transform.position, a.transform.position);
            Assert.Equal(moves, SessionAssistant.Instance.MovesCount);
        }

        [Fact]
        public void RunOfFourMakesABombThatExplodesWhenSwapped()
        {
            Load(902);
            Touch(2, 2, Vector3.down);
            Settle();

            // The run of four leaves a bomb of id 21 at the swipe target (2,2).
            var bomb = At(2, 2);
            Assert.Equal(Chip.PowerupType.Bomb, bomb.powerup);
            Assert.Equal(21, bomb.id);
            Assert.Single(FieldAssistant.Instance.allBombs);

            // The ids of the four cells the blast should clear are read before the swipe. The
            // first four collected ids must match them in any order, and this second move brings
            // the count to 48.
            var blast = new[] { At(1, 3).id, At(3, 3).id, At(2, 4).id, At(2, 3).id };
            var collected = RecordCollected();
            Touch(2, 2, Vector3.up);
            Settle();
            Assert.Equal(blast.OrderBy(i => i), collected.Take(4).OrderBy(i => i));
            Assert.Equal(48, SessionAssistant.Instance.MovesCount);
        }

        [Fact]
        public void RunOfFourWhileBombsAreHeldBackIsClearedAsARun()
        {
            Load(902);
            // With bomb matching switched off, the run of four clears like a normal run, leaving
            // no bomb and no pending match.
            SessionAssistant.Instance.CanMatchingBombs(false);
            Touch(2, 2, Vector3.down);
            Settle();

            Assert.Empty(FieldAssistant.Instance.allBombs);
            Assert.Null(FieldAssistant.Instance.allSlotsForChip.Select(s => s.MatchAnaliz()).FirstOrDefault(s => s != null));
        }

        [Fact]
        public void RunOfFiveMakesALargerBomb()
        {
            Load(904);
            Touch(2, 2, Vector3.down);
            Settle();
            // Five in a row gives id 22, a bomb of radius 1.
            Assert.Equal(22, At(2, 2).id);
            Assert.Equal(1, At(2, 2).GetComponent<Bomb>().Radius);
        }

        [Fact]
        public void TwoBombsCombineIntoOneBlast()
        {
            Load(901);
            var field = FieldAssistant.Instance;
            // Bombs of id 21 replace the chips at (0,0) and (1,0). Swiping them together spends
            // one move, removes both bombs and collects at least five chips.
            foreach (var x in new[] { 0, 1 })
            {
                var slot = field.GetSlot(x, 0);
                slot.GetChip().HideChip();
                slot.SetChip(field.GetNewBombByRadius(x, 0, slot.transform.position, 21));
            }
            var collected = RecordCollected();
            Touch(0, 0, Vector3.right);
            Settle();

            Assert.Empty(field.allBombs);
            Assert.Equal(49, SessionAssistant.Instance.MovesCount);
            Assert.True(collected.Count >= 5, "the row and the cross around it are cleared");
        }

        [Fact]
        public void RainbowSwappedWithAChipClearsThatColour()
        {
            Load(901);
            var field = FieldAssistant.Instance;
            var slot = field.GetSlot(0, 0);
            slot.GetChip().HideChip();
            // After two frames the id 2 chips on the board are counted; swapping the rainbow right
            // must collect exactly that many and remove the rainbow.
            slot.SetChip(field.GetNewRainbow(0, 0, slot.transform.position, -1));
            Host.RunFrames(2);
            int twos = field.allSlots.Count(s => s.GetChip() && s.GetChip().id == 2);
            var collected = RecordCollected();

            Touch(0, 0, Vector3.right);
            Settle();

            Assert.Equal(twos, collected.Count(id => id == 2));
            Assert.Empty(field.allRainbows);
            Assert.Equal(49, SessionAssistant.Instance.MovesCount);
        }

        [Fact]
        public void BoardWithNoMoveIsShuffled()
        {
            // Right after LoadLevel the board has no move. After settling, it must have a move, no
            // ready match and all 16 chips.
            LevelLoadController.Instance.LoadLevel(903);
            Assert.DoesNotContain(SessionAssistant.Instance.FindMoves(), m => m.solution != null);
            Settle();

            Assert.Contains(SessionAssistant.Instance.FindMoves(), m => m.solution != null);
            Assert.Null(FieldAssistant.Instance.allSlotsForChip.Select(s => s.MatchAnaliz()).FirstOrDefault(s => s != null));
            Assert.Equal(16, FieldAssistant.Instance.allSlots.Count(s => s.GetChip()));
        }

        [Fact]
        public void IdleBoardFlashesTheChipsOfAValidMove()
        {
            Load(910);
            // Within 8 seconds of idling, at least three chips play Hint, and all of them share
            // one id.
            System.Func<List<Chip>> flashing = () => FieldAssistant.Instance.allChips.Where(c => c && c.AnimationIsPlaying && c.GetAnimation().IsPlaying("Hint")).ToList();
            Assert.True(Host.RunUntil(() => flashing().Count >= 3, 8f));
            Assert.Single(flashing().Select(c => c.id).Distinct());
        }
    }
}
