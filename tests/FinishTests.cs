/*
 * Drives whole level endings through the UI: winning level 1 by play, running out of moves,
 * running out of time on level 2, and giving up. Each test starts the match-3 game on the shared
 * singletons and plays until a named window reaches WindowState.Opened. It then checks rewards,
 * saved progress, analytics events and the return to the garden screen. Window and IsOpen look
 * windows up by string name in UIMainController, so these names must match the registered windows.
 * The win test also restarts the scene to show that progress comes back from the save file.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Match3.Stage1;
using Match3Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FinishTests : GameTest
    {
        /// <summary>
        /// Typed lookup of a registered window; the name must match the one the window was
        /// registered under.
        /// </summary>
        private static T Window<T>(string name) where T : UIBaseWindow
        {
            return UIMainController.Instance.GetWindow<T>(name);
        }

        private static bool IsOpen(string name)
        {
            return UIMainController.Instance.GetWindow(name).CurrentState == WindowState.Opened;
        }

        [Fact]
        public void WinningGivesTheRewardAndTheNextLevelAndSavesThePlayer()
        {
            // A fresh player starts on level 1, as the later asserts on levelNum and FinishedLevel
            // confirm.
            LevelLoadController.Instance.StartMatch3Game();
            Settle();
            // One Swap booster is spent before winning, so the completion event reports one boost
            // used in the level.
            HUDController.Instance.OnBoosterButtonClick(BoosterType.Swap);
            Host.RunFrames(20);
            Touch(0, 0, Vector3.right);
            Settle();
            // movesLeft is read after the win, so the coin reward below is 50 plus the unspent
            // moves; for example, 10 moves left gives 60 coins.
            WinByPlay();
            int movesLeft = SessionAssistant.Instance.MovesCount;

            // The share popup opens first, and by then the board has no slots left; closing the
            // popup leaves LevelComplete open.
            Assert.True(Host.RunUntil(() => IsOpen("ShareMotivationPopup"), 30f));
            Assert.Empty(FieldAssistant.Instance.allSlots);
            Window<UIPopupWindow>("ShareMotivationPopup").CloseWindow();
            Assert.True(IsOpen("LevelComplete"));

            var data = Window<UILevelCompleteWindow>("LevelComplete").Data;
            Assert.Equal(1, data.levelNum);
            Assert.Equal(50 + movesLeft, data.coins);
            Assert.Equal(1, Window<UILevelCompleteWindow>("LevelComplete").FinishedLevel);
            // The stored level has advanced to 2, and the coin total equals this reward exactly,
            // so the player started with no coins.
            Assert.Equal(2, GameController.Instance.GetMatch3Level());
            Assert.Equal(data.coins, GameController.Instance.GetCoins());

            // The raw save text is checked, so the disk write itself is verified and not only the
            // in-memory progress.
            var saved = File.ReadAllText(StorageController.Instance.filePath);
            Assert.Contains("<level>2</level>", saved);
            Assert.Contains("<coins>" + data.coins + "</coins>", saved);
            // Exactly one play-level event and one complete-level event are sent; the complete
            // event carries level 1, moves left, the move limit 25, the coins and one booster
            // used.
            var sent = Analytics.AnalyticsService.Sent;
            Assert.Equal(1, Assert.Single(sent, e => e.name == AnalyticsConstants.DTD_EVENT_PLAY_LEVEL).parameters[AnalyticsConstants.DTD_PARAM_LEVEL]);
            var complete = Assert.Single(sent, e => e.name == AnalyticsConstants.DTD_EVENT_COMPLETE_NORMAL_LEVEL).parameters;
            Assert.Equal(1, complete[AnalyticsConstants.DTD_PARAM_LEVEL]);
            Assert.Equal(movesLeft, complete[AnalyticsConstants.DTD_PARAM_MOVES_LEFT]);
            Assert.Equal(25, complete[AnalyticsConstants.DTD_PARAM_MOVES_LIMIT]);
            Assert.Equal(data.coins, complete[AnalyticsConstants.DTD_PARAM_COINS]);
            Assert.Equal(1, complete[AnalyticsConstants.DTD_PARAM_BOOST_USED_IN_LEVEL]);

            // Continue leaves match-3 mode, and the garden HUD shows the new level and coin total.
            Window<UILevelCompleteWindow>("LevelComplete").OnContinueButtonClick();
            Assert.False(GameController.Instance.isMatch3Mode);
            var garden = Window<UIGameWindow>("GameUI");
            Assert.True(garden.HUDShown);
            Assert.Equal(2, garden.Level);
            Assert.Equal(data.coins, garden.Coins);

            // Resetting the host and starting the scene again reloads progress, so level 2 and the
            // same coins must come back.
            Host.Reset();
            StartScene();
            LevelLoadController.Instance.StartMatch3Game();
            Assert.Equal(2, LevelLoadController.Instance.LoadedLevelNum);
            Assert.Equal(data.coins, GameController.Instance.GetCoins());
        }

        /// <summary>Plays level 1 down to its last move and spends it.</summary>
        private static void RunOutOfMoves()
        {
            LevelLoadController.Instance.StartMatch3Game();
            Settle();
            // Forcing the count to 1 makes the next move the last one, which must open OutOfMoves.
            SessionAssistant.Instance.MovesCount = 1;
            PlayAnyMove();
            Assert.True(Host.RunUntil(() => IsOpen("OutOfMoves"), 10f));
        }

        [Fact]
        public void RunningOutOfMovesOffersMoreAndContinuing()
        {
            RunOutOfMoves();

            var window = Window<UIOutOfMovesWindow>("OutOfMoves");
            // The window holds the logic's own Collecting list, not a copy, and counts this as the
            // first fail; play is paused while the window is open.
            Assert.Same(SessionAssistant.logic.Collecting, window.Collecting);
            Assert.Equal(1, window.FailsCount);
            Assert.False(SessionAssistant.Instance.IsPlaying);

            // The first continue happens before any coins are set, and the window stays open.
            window.OnContinueButtonClick();
            Assert.True(IsOpen("OutOfMoves"));

            // With 1000 coins, continuing leaves 100, so it costs 900. It grants 5 moves after the
            // last was spent, and one more move then leaves 4.
            StorageController.Instance.Progress.coins = 1000;
            window.OnContinueButtonClick();
            Assert.False(IsOpen("OutOfMoves"));
            Assert.Equal(100, GameController.Instance.GetCoins());
            Assert.Equal(5, SessionAssistant.Instance.MovesCount);
            Assert.True(SessionAssistant.Instance.IsPlaying);
            PlayAnyMove();
            Assert.Equal(4, SessionAssistant.Instance.MovesCount);
        }

        [Fact]
        public void TheStartPrintsALostLevelOnlyOnceItsWindowHasOpened()
        {
            LevelLoadController.Instance.StartMatch3Game();
            Settle();
            SessionAssistant.Instance.MovesCount = 1;
            // Picks the first move that has a solution and swipes right when its target lies to
            // the right, otherwise up.
            var move = SessionAssistant.Instance.FindMoves().First(m => m.solution != null);
            Touch(move.fromX, move.fromY, move.toX > move.fromX ? Vector3.right : Vector3.up);
            // The OutOfMoves window must already be open once Program.Settle returns, with no
            // extra waiting loop.
            Program.Settle();
            Assert.True(IsOpen("OutOfMoves"));
        }

        [Fact]
        public void TimedLevelRunningOutOfTimeOpensTimeUp()
        {
            // Level 2 is timed, as TimeLimitMode confirms. One move is played, then only 2 time
            // units are left, and TimeUp must open within 10 seconds of running, which stops play.
            LevelLoadController.Instance.LoadLevel(2);
            Settle();
            Assert.True(HUDController.Instance.TimeLimitMode);
            PlayAnyMove();
            SessionAssistant.logic.TimeLeft = 2;
            Assert.True(Host.RunUntil(() => IsOpen("TimeUp"), 10f));
            Assert.False(SessionAssistant.Instance.IsPlaying);
        }

        [Fact]
        public void GivingUpGoesBackToTheGarden()
        {
            RunOutOfMoves();
            // Giving up clears the board and returns to the garden without advancing past level 1.
            Window<UIOutOfMovesWindow>("OutOfMoves").OnGiveUpButtonClick();
            Assert.False(GameController.Instance.isMatch3Mode);
            Assert.Empty(FieldAssistant.Instance.allSlots);
            Assert.Equal(1, GameController.Instance.GetMatch3Level());
        }
    }
}
