/*
 * Drives the daily challenge through its map popup and its match-3 runs: opening the map for the
 * current challenge, starting its first unplayed level, winning levels by play until the run ends,
 * and losing by moves or by time. Progress fields in StorageController are set before a map opens,
 * to pick the starting level or the end time. Results are read back from the progress, the saved
 * file, the HUD and the analytics events sent. Waits use Host.RunUntil with a time limit, so a
 * flow that never gets there fails its assertion.
 */
using System.Linq;
using Assets.Scripts.Core;
using Match3Engine;
using Match3Engine.UI.EventQueueController;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ChallengeTests : GameTest
    {
        private static UIChallengesProgressPopup OpenMap()
        {
            var map = UIMainController.Instance.GetWindow<UIChallengesProgressPopup>("ChallengeProgressPopup");
            map.SetData(GameController.Instance.DailyChallenges.GetCurrentPlayingChallenge());
            map.OpenWindow();
            Host.RunFrames(2);
            return map;
        }

        /// <summary>Starts the challenge from its map, as its play button does.</summary>
        private static UIChallengesProgressPopup StartChallenge()
        {
            var map = OpenMap();
            map.OpenStartMatch3Window();
            Settle();
            return map;
        }

        /// <summary>Wins the run's level by play, then waits for its next level or, after the last, the garden.</summary>
        private static void WinChallengeLevel()
        {
            var llc = LevelLoadController.Instance;
            // This is the sequence number the next level should have. The wait below ends when the
            // run reaches it with a new session logic that is not finished, or when the game
            // leaves match-3 after the last level, within 60 seconds.
            int next = llc.CurrSequenceNum + 1;
            WinByPlay();
            Assert.True(Host.RunUntil(() => llc.CurrSequenceNum == next && SessionAssistant.logic && !SessionAssistant.logic.IsFinished
                || !GameController.Instance.isMatch3Mode, 60f));
            Settle();
        }

        [Fact]
        public void MapShowsTheChallengeWithItsPassedLevelsAndTime()
        {
            // With two levels passed, the first two circles show as passed, and the third,
            // labelled 3, carries a reward while the first has none.
            StorageController.Instance.Progress.challengePassed = 2;
            var map = OpenMap();

            // Five circles, one per level, and four tracks between them.
            Assert.Equal(5, map.circlesRoot.childCount);
            Assert.Equal(4, map.tracksRoot.childCount);
            var circles = Enumerable.Range(0, 5).Select(i => map.circlesRoot.GetChild(i).GetComponent<UIChallengesProgressElement>()).ToArray();
            Assert.Equal(new[] { true, true, false, false, false }, circles.Select(c => c.Passed));
            Assert.Equal("3", circles[2].textElement.text);
            Assert.NotNull(circles[2].Reward);
            Assert.Equal(3, circles[2].LevelNum);
            Assert.Null(circles[0].Reward);
            Assert.Equal("1d 00:00:00", map.timerText.text);
            Assert.Equal("Spring challenge", map.titleText.text);
            Assert.True(map.playButton.activeSelf);
        }

        [Fact]
        public void PlayStartsTheFirstUnplayedLevelAndAWinReportsAndOpensTheNext()
        {
            // With one level passed, play starts the second, so the HUD shows 2/5 and the level
            // loaded is number 2. After the win the HUD shows 3/5 while LoadedLevelNum is 1, so
            // the run's position and the level number differ.
            StorageController.Instance.Progress.challengePassed = 1;
            var map = OpenMap();
            map.OpenStartMatch3Window();
            Settle();

            var llc = LevelLoadController.Instance;
            Assert.Equal(LevelSequenceMod.DailyChallangeMode, llc.SequenceMode);
            Assert.Equal(2, llc.LoadedLevelNum);
            Assert.Equal("2/5", HUDController.Instance.LevelLabel);
            Assert.Equal(DailyChallengeState.Progress, StorageController.Instance.Progress.challengeState);
            Assert.True(GameController.Instance.DailyChallenges.GetCurrentPlayingChallenge().GetSecondsLeft() > 0);

            WinChallengeLevel();
            Assert.Equal(2, StorageController.Instance.Progress.challengePassed);
            Assert.Equal(1, llc.LoadedLevelNum);
            Assert.Equal("3/5", HUDController.Instance.LevelLabel);
        }

        [Fact]
        public void ChallengePlayedToItsEndIsCompletedAndSaved()
        {
            var map = StartChallenge();
            var first = SessionAssistant.logic;
            // Five wins end the run; the map is still open, and after 120 frames map.shtick sits
            // at the fifth circle's position.
            for (int i = 0; i < 5; i++)
                WinChallengeLevel();
            Assert.Equal(WindowState.Opened, map.CurrentState);
            Assert.Equal(5, map.circlesRoot.childCount);
            Host.RunFrames(120);
            Assert.Equal(GameController.Instance.DailyChallenges.GetCurrentPlayingChallenge().DCSO.map[4].circlePos, map.shtick.GetRectTr().anchoredPosition);
            Assert.Equal(DailyChallengeState.Completed, GameController.Instance.DailyChallenges.GetCurrentPlayingChallenge().CurrentState);
            // The saved progress file holds the completed state and five passed levels as XML
            // elements.
            var saved = System.IO.File.ReadAllText(StorageController.Instance.filePath);
            Assert.Contains("<challengeState>Completed</challengeState>", saved);
            Assert.Contains("<challengePassed>5</challengePassed>", saved);
            var completed = Analytics.AnalyticsService.Sent.Where(e => e.name == AnalyticsConstants.DTD_EVENT_COMPLETE_CHALLENGE_LEVEL).ToList();
            Assert.Equal(5, completed.Count);
            // The first completion event carries the first session's level id and its moves left.
            Assert.Equal(first.CurrLevelId, completed[0].parameters[AnalyticsConstants.DTD_PARAM_LEVEL]);
            Assert.Equal(first.MovesCount, completed[0].parameters[AnalyticsConstants.DTD_PARAM_MOVES_LEFT]);
        }

        [Fact]
        public void SecondLevelOfARunClearsItsRunsOfFour()
        {
            StartChallenge();
            WinChallengeLevel();
            // After each of five moves on the run's second level, no slot with a chip has a match
            // found by MatchAnaliz.
            for (int i = 0; i < 5; i++)
            {
                PlayAnyMove();
                Assert.DoesNotContain(FieldAssistant.Instance.allSlotsForChip, s => s.GetChip() && s.MatchAnaliz() != null);
            }
        }

        [Fact]
        public void LosingAChallengeLevelOpensItsOwnWindowAndARetriedLevelCountsOnce()
        {
            StartChallenge();
            WinChallengeLevel();
            WinChallengeLevel();
            // Setting moves to 0 on the run's third level opens the out-of-moves window for level
            // 1 and counts one fail.
            SessionAssistant.Instance.MovesCount = 0;
            Assert.True(Host.RunUntil(() => UIMainController.Instance.GetWindow("SeqLevelOutOfMoves").CurrentState == WindowState.Opened, 10f));
            var window = UIMainController.Instance.GetWindow<UISeqLevelOutOfMovesWindow>("SeqLevelOutOfMoves");
            Assert.Equal(1, window.LevelId);
            Assert.Equal(1, StorageController.Instance.Progress.challengeFails);

            // Retrying plays the level again at sequence number 1; after its win two levels count
            // as passed and no coins are given.
            window.OnRetryButtonClick();
            Settle();
            Assert.True(SessionAssistant.Instance.IsPlaying);
            Assert.Equal(1, LevelLoadController.Instance.CurrSequenceNum);
            WinChallengeLevel();
            Assert.Equal(2, StorageController.Instance.Progress.challengePassed);
            Assert.Equal(0, GameController.Instance.GetCoins());
        }

        [Fact]
        public void ATimedChallengeLevelOutOfTimeOpensItsOwnWindowAndCountsAFail()
        {
            StorageController.Instance.Progress.challengePassed = 1;
            StartChallenge();
            Assert.True(SessionAssistant.logic.IsTimerSession);
            PlayAnyMove();
            // With one level passed, the timed level is the second, so the time-up window reports
            // level 2 once the two seconds left run out.
            SessionAssistant.logic.TimeLeft = 2;
            Assert.True(Host.RunUntil(() => UIMainController.Instance.GetWindow("SeqLevelTimeUp").CurrentState == WindowState.Opened, 10f));
            Assert.Equal(2, UIMainController.Instance.GetWindow<UISeqLevelTimeUpWindow>("SeqLevelTimeUp").LevelId);
            Assert.Equal(1, StorageController.Instance.Progress.challengeFails);
        }

        [Fact]
        public void ALevelsRewardIsShownFromTheMap()
        {
            var map = OpenMap();
            // Level 3's reward opens as one item of 100 coins, with no play button. Closing and
            // reopening still shows a single item, so old items are not kept.
            map.OpenRewardInfo(3);
            var popup = UIMainController.Instance.GetWindow<UIChallengeRewardPopUp>("ChallengeRewardPopup");
            Assert.Equal(WindowState.Opened, popup.CurrentState);
            var item = Assert.Single(popup.rewardsRoot.GetComponentsInChildren<UIRewardItem>());
            Assert.Equal(100, ((CoinsReward)item.Reward).GetAmount());
            Assert.False(popup.butPlay.activeSelf);

            popup.CloseWindow();
            map.OpenRewardInfo(3);
            Host.RunFrames(1);
            Assert.Single(popup.rewardsRoot.GetComponentsInChildren<UIRewardItem>());
        }

        [Fact]
        public void ExpiredChallengeShowsNoPlayButton()
        {
            // An end time 5 seconds in the past turns the timer to ---, hides play, and stores the
            // Expired state.
            StorageController.Instance.Progress.challengeEndTicks = System.DateTime.UtcNow.AddSeconds(-5).Ticks;
            var map = OpenMap();
            Assert.Equal("---", map.timerText.text);
            Assert.False(map.playButton.activeSelf);
            Assert.Equal(DailyChallengeState.Expired, StorageController.Instance.Progress.challengeState);
        }

        [Fact]
        public void EndlessPlayLoadsAnotherLevelAfterAWin()
        {
            var llc = LevelLoadController.Instance;
            // This is a one-level endless sequence. After a win the share popup opens within 30
            // seconds and is closed, and then Continue on the level-complete window loads another
            // level in match-3.
            llc.SetLevelSequence(LevelSequenceMod.InfinityMode, new[] { 1 }, 0);
            llc.StartMatch3Game();
            Settle();
            Assert.Equal("Endless", HUDController.Instance.LevelLabel);

            WinByPlay();
            Assert.True(Host.RunUntil(() => UIMainController.Instance.GetWindow("ShareMotivationPopup").CurrentState == WindowState.Opened, 30f));
            UIMainController.Instance.GetWindow("ShareMotivationPopup").CloseWindow();
            Assert.True(StorageController.Instance.Progress.InfM3LevelCompleted);
            UIMainController.Instance.GetWindow<Assets.Scripts.Match3.Stage1.UILevelCompleteWindow>("LevelComplete").OnContinueButtonClick();
            Settle();
            Assert.True(GameController.Instance.isMatch3Mode);
            Assert.True(SessionAssistant.Instance.IsPlaying);
            Assert.NotEmpty(FieldAssistant.Instance.allSlots);
        }
    }
}
