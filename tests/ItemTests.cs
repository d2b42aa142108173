/*
 * Checks board obstacles and special items on small fixture levels: blocks, jelly, honey, locks,
 * shells and soil, stones, fruit boxes, portals, the cat, the snail, bubble bottles, ground and
 * fruit baskets. Each test loads a numbered level, keeps references to the pieces at fixed cells,
 * then triggers them with MatchRow, a swipe or the Hammer helper. It checks both the scene objects
 * and the parallel counts in FieldAssistant.field. Frames are run after some hits so follow-up
 * animations and flights finish before counts are read.
 */
using System.Collections.Generic;
using System.Linq;
using Match3Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ItemTests : GameTest
    {
        /// <summary>
        /// One complete Hammer hit: select the booster, tap the cell with a zero swipe, and settle
        /// before returning.
        /// </summary>
        private static void Hammer(int x, int y)
        {
            HUDController.Instance.OnBoosterButtonClick(BoosterType.Hammer);
            Touch(x, y, Vector3.zero);
            Settle();
        }

        [Fact]
        public void MatchBesideABlockLowersItAndFreesItsChipAtZero()
        {
            Load(910);
            var block = SlotAt(1, 1).GetBlock();
            var chip = SlotAt(1, 1).GetChip();
            // The chip under the block cannot match, and field.blocks mirrors the block's level, 2
            // here, beside the scene object.
            Assert.True(chip.lockMatch);
            Assert.Equal(2, FieldAssistant.Instance.field.blocks[1, 1]);

            // The match beside it lowers the block from 2 to 1 but keeps the same chip locked;
            // only the Hammer hit to 0 removes the block, zeroes the field count, unlocks the chip
            // and shows its art.
            MatchRow();
            Assert.Equal(1, block.level);
            Assert.Same(chip, SlotAt(1, 1).GetChip());
            Assert.True(chip.lockMatch);
            Hammer(1, 1);
            Assert.Null(SlotAt(1, 1).GetBlock());
            Assert.Equal(0, FieldAssistant.Instance.field.blocks[1, 1]);
            Assert.False(chip.lockMatch);
            Assert.True(chip.artRoot.activeSelf);
        }

        [Fact]
        public void JellyUnderAMatchIsCleared()
        {
            Load(911);
            // field.jellies holds 1 at (0,2); the match over that cell must remove both the jelly
            // object and the count.
            Assert.Equal(1, FieldAssistant.Instance.field.jellies[0, 2]);
            MatchRow();
            Assert.Null(SlotAt(0, 2).GetJelly());
            Assert.Equal(0, FieldAssistant.Instance.field.jellies[0, 2]);
        }

        [Fact]
        public void HoneyAndLocksHoldTheirChipUntilHit()
        {
            Load(912);
            var honeyChip = SlotAt(1, 3).GetChip();
            var lockedChip = SlotAt(1, 1).GetChip();
            // Honey blocks swapping and a lock blocks destroying; HUD goal 16 stands at 0 of 1
            // before play.
            Assert.True(honeyChip.lockSwap);
            Assert.True(lockedChip.lockDestroy);
            Assert.Equal(new KeyValuePair<int, int>(0, 1), HUDController.Instance.Goals[16]);

            // The match removes the honey and moves goal 16 to 1 of 1, but the lock at (1,1)
            // survives. It takes a direct Hammer hit, after which the same chip stays in place
            // instead of being destroyed.
            MatchRow();
            Assert.Null(SlotAt(1, 3).GetHoney());
            Assert.False(honeyChip.lockSwap);
            Assert.Equal(new KeyValuePair<int, int>(1, 1), HUDController.Instance.Goals[16]);
            Assert.NotNull(SlotAt(1, 1).GetLock());

            Hammer(1, 1);
            Assert.Null(SlotAt(1, 1).GetLock());
            Assert.False(lockedChip.lockDestroy);
            Assert.Same(lockedChip, SlotAt(1, 1).GetChip());
        }

        [Fact]
        public void ShellAndSoilBreak()
        {
            Load(913);
            var shelled = SlotAt(0, 2).GetChip();
            var soiled = SlotAt(1, 3).GetChip();
            Assert.NotNull(shelled.shell);
            // Soil is held in the chip's shell field. Breaking either shell or soil leaves the
            // chip alive and not destroying, and removing the soil also frees it to match.
            Assert.IsType<Soil>(soiled.shell);

            MatchRow();
            Assert.Null(shelled.shell);
            Assert.False(shelled.destroing);
            Assert.Null(soiled.shell);
            Assert.False(soiled.lockMatch);
        }

        [Fact]
        public void ALevelLoadedAfterAnotherBreaksItsShellOnTheCountThePreviousLevelEndedAt()
        {
            Load(913);
            // The match raises EventCount by exactly one. The same level is then loaded again
            // without resetting that count, and its shell must still break.
            var hitAt = SessionAssistant.Instance.EventCount + 1;
            MatchRow();
            Assert.Equal(hitAt, SessionAssistant.Instance.EventCount);

            Load(913);
            var shelled = SlotAt(0, 2).GetChip();
            MatchRow();
            Assert.Null(shelled.shell);
        }

        [Fact]
        public void ColourBlockTakesOnlyItsColour()
        {
            Load(914);
            MatchRow();
            Assert.Null(SlotAt(1, 3).GetBlock());
            Assert.NotNull(SlotAt(1, 1).GetBlock());
            Assert.Equal(1, SessionAssistant.logic.Collecting[0].collected);
        }

        [Fact]
        public void ABrokenStoneLetsItsColumnFill()
        {
            Load(922);
            // No chip sits at (3,1) while the stone is there; breaking it must clear the block and
            // lift lockGravity so the column can fill.
            Assert.Null(At(3, 1));
            Hammer(3, 1);
            Host.RunFrames(60);
            Assert.Null(SlotAt(3, 1).GetBlock());
            Assert.False(At(3, 1).lockGravity);
        }

        [Fact]
        public void ARollersClearBreaksAStoneHitInTheSameEvent()
        {
            Load(938);
            // After one Hammer hit leaves the stone at level 1, a second clear through
            // ProcessClear on the same slot must remove it.
            Hammer(3, 1);
            Assert.Equal(1, SlotAt(3, 1).GetBlock().level);
            SlotAt(3, 1).ProcessClear();
            Host.RunFrames(60);
            Assert.Null(SlotAt(3, 1).GetBlock());
        }

        [Fact]
        public void ABrokenMultiBlockLeavesNoLockedCell()
        {
            Load(922);
            // One hit on (1,3) breaks a block covering four cells; each of the four must lose its
            // block, regain gravity and free its chip.
            Hammer(1, 3);
            foreach (var slot in new[] { SlotAt(1, 3), SlotAt(2, 3), SlotAt(1, 2), SlotAt(2, 2) })
            {
                Assert.Null(slot.GetBlock());
                Assert.True(slot.gravity);
                Assert.False(slot.GetChip().lockMatch);
            }
        }

        [Fact]
        public void AFruitBoxThrowsItsOwnFruit()
        {
            Load(923);
            Hammer(4, 0);
            Host.RunFrames(120);
            Settle();
            // The box's fruit may land on the board as id 2 or already be counted toward goal 0,
            // so either outcome passes.
            Assert.True(FieldAssistant.Instance.allChips.Any(c => c && c.id == 2) || SessionAssistant.logic.Collecting[0].collected > 0);
        }

        [Fact]
        public void TwoFruitBoxesBurstingTogetherThrowAllTheirFruitToDifferentCells()
        {
            Load(939);
            var collected = new List<int>();
            // The hook logs every collected id. Each fruit id must then total 5 across chips on
            // the board and collected ones, so no fruit from the two boxes is lost by landing on a
            // shared cell.
            SessionAssistant.logic.OnCollectItem = d => { collected.Add(d.id); return false; };
            Touch(2, 1, Vector3.up);
            Host.RunFrames(120);
            Settle();
            foreach (var id in new[] { 2, 4 })
                Assert.Equal(5, FieldAssistant.Instance.allSlots.Count(s => s.GetChip() && s.GetChip().id == id) + collected.Count(c => c == id));
        }

        [Fact]
        public void PortalCarriesAChipAcross()
        {
            Load(915);
            // Hammering (4,1) lets the chip from (4,3) come through the portal into (4,1), and
            // another chip fills (4,3).
            var chip = SlotAt(4, 3).GetChip();
            Hammer(4, 1);
            Assert.Same(chip, SlotAt(4, 1).GetChip());
            Assert.NotNull(SlotAt(4, 3).GetChip());
        }

        [Fact]
        public void CatStealsTheChipsNextToIt()
        {
            Load(916);
            var cat = SlotAt(1, 3).GetChip();
            MatchRow();
            Host.RunFrames(120);
            Settle();
            // The cat's chip must have left (1,3), and no resting chip of id 0 may remain in the
            // slots around it.
            Assert.NotSame(SlotAt(1, 3), cat.parentSlot.slot);
            var near = new List<Slot>();
            FieldAssistant.Instance.ApplySlotsAround(cat.parentSlot.slot, near.Add);
            Assert.DoesNotContain(near, s => s.GetChip() && s.GetChip().id == 0 && !s.GetChip().move);
        }

        [Fact]
        public void SnailMovesAndHidesWhenExploded()
        {
            Load(917);
            var snail = Object.FindObjectOfType<Snail>();
            var start = snail.GetSlot();
            // Two swipes give the snail time to crawl away from its start. A Hammer tap on its
            // current cell must then start SnailHide within 2 seconds of running.
            Touch(2, 2, Vector3.down);
            Settle();
            Touch(0, 0, Vector3.up);
            Settle();
            Assert.NotSame(start, snail.GetSlot());

            HUDController.Instance.OnBoosterButtonClick(BoosterType.Hammer);
            Touch(snail.GetSlot().x, snail.GetSlot().y, Vector3.zero);
            Assert.True(Host.RunUntil(() => snail.PlayingAnimation("SnailHide"), 2f));
        }

        [Fact]
        public void BubbleBottleMakesBubbles()
        {
            Load(918);
            // Three hits on the bottle at (4,0) must release at least one bubble.
            for (int i = 0; i < 3; i++)
                Hammer(4, 0);
            Host.RunFrames(60);
            Assert.NotEmpty(FieldAssistant.Instance.allBubbles);
        }

        [Fact]
        public void BubbleHeldUnderHoneyRisesOnceTheHoneyIsGone()
        {
            Load(937);
            for (int i = 0; i < 3; i++)
                Hammer(4, 0);
            // The single bubble sits at row 1 after the match and rises to row 2 only once the
            // swipe clears the honey at (4,2).
            var bubble = Assert.Single(FieldAssistant.Instance.allBubbles).GetChip();
            MatchRow();
            Assert.Equal(1, bubble.parentSlot.slot.y);
            Touch(3, 4, Vector3.right);
            Settle();
            Assert.Null(SlotAt(4, 2).GetHoney());
            Assert.Equal(2, bubble.parentSlot.slot.y);
        }

        [Fact]
        public void BubbleBottleBlastedWithTheChipAboveItPopsItsBubble()
        {
            Load(918);
            Hammer(4, 0);
            Hammer(4, 0);
            var slot = SlotAt(4, 2);
            slot.GetChip().HideChip();
            // After two hits on the bottle, a bomb of id 21 replaces the chip at (4,2) and is
            // swiped down. The blast must leave no bubble and log no errors.
            slot.SetChip(FieldAssistant.Instance.GetNewBombByRadius(4, 2, slot.transform.position, 21));
            Touch(4, 2, Vector3.down);
            Settle();
            Assert.Empty(Host.Errors);
            Assert.Empty(FieldAssistant.Instance.allBubbles);
        }

        [Fact]
        public void GroundGivesItsCoins()
        {
            Load(919);
            // The ground chip has id 12, which is also the goal id; one match counts it once, and
            // a different chip takes its cell.
            Assert.Equal(12, SlotAt(1, 3).GetChip().id);
            MatchRow();
            Assert.Equal(1, SessionAssistant.logic.Collecting.First(g => g.id == 12).collected);
            Assert.NotEqual(12, SlotAt(1, 3).GetChip().id);
        }

        [Fact]
        public void FruitBasketFillsFromMatchedFruit()
        {
            Load(920);
            // Basket parts fill (2,3) and (3,4); one match plus 60 frames must count one toward
            // goal 53 and remove both parts.
            Assert.IsType<BasketPart>(SlotAt(2, 3).GetBlock());
            Assert.IsType<BasketPart>(SlotAt(3, 4).GetBlock());
            MatchRow();
            Host.RunFrames(60);
            Assert.Equal(1, SessionAssistant.logic.Collecting.First(g => g.id == 53).collected);
            Assert.Null(SlotAt(2, 3).GetBlock());
            Assert.Null(SlotAt(3, 4).GetBlock());
        }

        [Fact]
        public void RunOfFourBesideABasketCountsInIt()
        {
            // A run of four next to the basket also counts one toward goal 53.
            Load(921);
            MatchRow();
            Host.RunFrames(60);
            Assert.Equal(1, SessionAssistant.logic.Collecting.First(g => g.id == 53).collected);
        }
    }
}
