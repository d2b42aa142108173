/*
 * Exercises boosters in running match-3 sessions: pre-level boosters selected before the game
 * starts and placed as bombs and rainbows, hammer and swap used through a HUD click and a touch,
 * the energy meter that brings a rainbow, and an extra bundle applied through the session logic.
 * Each test then checks board lists, booster counts, moves and the HUD.
 */
using System.Linq;
using Match3Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BoosterTests : GameTest
    {
        [Fact]
        public void ChosenPreLevelBoosterIsPlacedAndChargedOnTheFirstMove()
        {
            var game = GameController.Instance;
            Assert.Equal(1, game.GetBoosterCount(BoosterType.TwoBombs));
            game.SelectBooster(BoosterType.TwoBombs);
            LevelLoadController.Instance.StartMatch3Game();
            Settle();

            Assert.Single(FieldAssistant.Instance.allBombs);
            Assert.False(game.IsBoosterSelected(BoosterType.TwoBombs));
            // The selection is cleared once the game starts, but the count stays 1; it drops to 0
            // only after moves are played.
            Assert.Equal(1, game.GetBoosterCount(BoosterType.TwoBombs));

            PlayAnyMove();
            PlayAnyMove();
            Assert.Equal(0, game.GetBoosterCount(BoosterType.TwoBombs));
            Assert.Equal(1, Assets.Scripts.Core.StorageController.Instance.Progress.boostersUsed);
            // Exactly one buy-before-level event is sent, and its booster id parameter is 2;
            // Assert.Single with a predicate returns that event.
            Assert.Equal(2, Assert.Single(Analytics.AnalyticsService.Sent, e => e.name == AnalyticsConstants.DTD_EVENT_BUY_BOOSTER_BEFORE_LEVEL)
                .parameters[AnalyticsConstants.DTD_PARAM_BOOSTER_ID]);
        }

        [Fact]
        public void MegaBombAndDynamiteWithLightningArePlacedAsTheirPieces()
        {
            var game = GameController.Instance;
            foreach (var type in new[] { BoosterType.MegaBomb, BoosterType.DynamiteAndLightning })
            {
                game.AddBooster(type, 1);
                game.SelectBooster(type);
            }
            LevelLoadController.Instance.StartMatch3Game();
            Settle();

            // Two bombs, of radius 1 and 3 after sorting, and one rainbow come from the two
            // selected boosters together.
            Assert.Equal(new[] { 1, 3 }, FieldAssistant.Instance.allBombs.Select(b => b.Radius).OrderBy(r => r));
            Assert.Single(FieldAssistant.Instance.allRainbows);
        }

        [Fact]
        public void HammerClearsTheTappedChipAndSpendsOne()
        {
            Load(901);
            var chip = At(4, 4);
            var collected = new System.Collections.Generic.List<int>();
            // The hook records the id of every collected item, so the test can check what the
            // hammer removed.
            SessionAssistant.logic.OnCollectItem = d => { collected.Add(d.id); return false; };
            HUDController.Instance.OnBoosterButtonClick(BoosterType.Hammer);
            Assert.True(GameController.Instance.IsBoosterSelected(BoosterType.Hammer));
            int moves = SessionAssistant.Instance.MovesCount;

            Touch(4, 4, Vector3.zero);
            Settle();

            // Only one item, with id 2, is collected; the hammer leaves the move count unchanged,
            // and the HUD button shows the same count of 2 as the controller.
            Assert.Equal(new[] { 2 }, collected);
            Assert.Equal(2, GameController.Instance.GetBoosterCount(BoosterType.Hammer));
            Assert.False(GameController.Instance.IsBoosterSelected(BoosterType.Hammer));
            Assert.Equal(moves, SessionAssistant.Instance.MovesCount);
            Assert.Equal(2, HUDController.Instance.BoosterButtons[BoosterType.Hammer]);
        }

        [Fact]
        public void SwapBoosterSwapsWithoutMatchAndGivesTheMoveBack()
        {
            Load(901);
            var a = At(0, 0);
            var b = At(1, 0);
            int moves = SessionAssistant.Instance.MovesCount;
            HUDController.Instance.OnBoosterButtonClick(BoosterType.Swap);
            Host.RunFrames(20);

            // A touch at (0,0) towards Vector3.right swaps it with (1,0); the two chips trade
            // slots without a match, no move is spent, and forceSwap is false again afterwards.
            Touch(0, 0, Vector3.right);
            Settle();

            Assert.Same(b, At(0, 0));
            Assert.Same(a, At(1, 0));
            Assert.Equal(moves, SessionAssistant.Instance.MovesCount);
            Assert.Equal(2, GameController.Instance.GetBoosterCount(BoosterType.Swap));
            Assert.False(AnimationAssistant.Instance.forceSwap);
        }

        [Fact]
        public void FullEnergyMeterBringsARainbow()
        {
            Load(901);
            var slot = FieldAssistant.Instance.GetSlot(4, 4);
            // The radius-21 bomb is used here only as the source passed to CollectEnergy.
            var bomb = FieldAssistant.Instance.GetNewBombByRadius(4, 4, slot.transform.position, 21);
            SessionAssistant.logic.CollectEnergy(6, bomb.GetComponent<Bomb>());
            // After 6 energy the meter shows 6 and no rainbow exists; a second 6 brings a rainbow,
            // which settles on its slot's position, and the meter returns to 0.
            Assert.True(Host.RunUntil(() => HUDController.Instance.Energy == 6, 3f));
            Assert.Empty(FieldAssistant.Instance.allRainbows);

            SessionAssistant.logic.CollectEnergy(6, bomb.GetComponent<Bomb>());
            Assert.True(Host.RunUntil(() => FieldAssistant.Instance.allRainbows.Count > 0, 5f));
            Settle();
            var rainbow = Assert.Single(FieldAssistant.Instance.allRainbows);
            Assert.NotNull(rainbow.GetChip().parentSlot);
            Assert.Equal(rainbow.GetChip().parentSlot.transform.position, rainbow.transform.position);
            Assert.Equal(0, HUDController.Instance.Energy);
        }

        [Fact]
        public void ExtraBundleAddsItsMovesSpecialsAndBoosters()
        {
            Load(901);
            int moves = SessionAssistant.Instance.MovesCount;
            // ApplyGoods reports success; the bundle adds 3 moves, two bombs, one rainbow for its
            // lightning, and one hammer, so the hammer count ends at 4.
            Assert.True(SessionAssistant.logic.ApplyGoods(new ExtraBundle { MovesCount = 3, BombsCount = 2, LightningCount = 1, HammerCount = 1 }));
            Settle();

            Assert.Equal(moves + 3, SessionAssistant.Instance.MovesCount);
            Assert.Equal(2, FieldAssistant.Instance.allBombs.Count);
            Assert.Single(FieldAssistant.Instance.allRainbows);
            Assert.Equal(4, GameController.Instance.GetBoosterCount(BoosterType.Hammer));
        }
    }
}
