/*
 * Handles the end of a match-3 level. On a win, OnLevelWasFinished plays sounds, records the
 * current totals and completes the level according to the sequence mode. It then saves and opens
 * the completion window, either directly or after a share popup, and then posts tournament points
 * and analytics. On a loss, OnLevelWasFailed opens an out-of-moves or a time-up window.
 * _finishedLevel is shared by the win path, PostTPoints and the completion window, so
 * OnLevelWasFinished must run before they read it.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.Match3.Stage1;
using Assets.Scripts.Models;
using Facebook.Unity;
using Match3Client;
using UnityEngine;

namespace Match3Engine
{
    public class LevelFinishHandler : MonoBehaviour
    {
        public LevelLogic Logic = null;

        public bool ConvertLeftMovesToPowerups { get; set; }
        public bool CheckLevelWasStarted { get; set; }
        public bool RewardForLevelComplete { get; set; }
        public bool NonSpentEnergyOnFinish { get; set; }

        /// <summary>
        /// Level number read from GameController on a win; zero until OnLevelWasFinished has run.
        /// </summary>
        private int _finishedLevel;

        /// <summary>
        /// Sets the default flags; virtual, so a subclass can change them.
        /// </summary>
        protected virtual void Awake()
        {
            ConvertLeftMovesToPowerups = true;
            CheckLevelWasStarted = true;
            RewardForLevelComplete = true;
            NonSpentEnergyOnFinish = false;
        }

        /// <summary>
        /// levelFinishData is a struct copy, so the oldCoins, oldStars and addKeys set below change
        /// only this copy, which is what reaches the completion window and analytics.
        /// </summary>
        public virtual void OnLevelWasFinished(LevelFinishData levelFinishData)
        {
            MonoSingleton<AudioAssistant>.Instance.Shot("YouWin", 0);
            MonoSingleton<AudioAssistant>.Instance.PlayMusic("Menu");
            MonoSingleton<Achievements>.Instance.LevelComleted(levelFinishData.levelNum);
            SocialServices.PostLevelToLeaderBoard(levelFinishData.levelNum);

            if (MonoSingleton<FieldAssistant>.Instance.fieldData.photoFragment != null)
            {
                PhotoFragment randomPhoto = MonoSingleton<GameController>.Instance.Journal.GetRandomPhotoFragment();
                if (randomPhoto != null)
                {
                    MonoSingleton<GameController>.Instance.Journal.UnlockPhotoFragment(randomPhoto);
                }
            }

            int coins = MonoSingleton<GameController>.Instance.GetCoins();
            int stars = MonoSingleton<GameController>.Instance.GetStars();
            // These are taken before the completion calls below, so they hold the totals as they
            // stood when the level ended.
            levelFinishData.oldCoins = coins;
            levelFinishData.oldStars = stars;
            MonoSingleton<HUDController>.Instance.coinsCountTextElement.text = coins.ToString();
            MonoSingleton<HUDController>.Instance.starsCounterTextElement.text = stars.ToString();
            MonoSingleton<HUDController>.Instance.LockUpdateProgress(true);

            // This is read before CompleteMatch3Level, so it holds the level number as it was on
            // entry.
            _finishedLevel = MonoSingleton<GameController>.Instance.GetMatch3Level();
            LevelSequenceMod seqMode = MonoSingleton<LevelLoadController>.Instance.SequenceMode;
            switch (seqMode)
            {
                case LevelSequenceMod.InfinityMode:
                    MonoSingleton<GameController>.Instance.CompleteMatch3Level(0, levelFinishData.coins, true);
                    MonoSingleton<Assets.Scripts.Core.StorageController>.Instance.Progress.InfM3LevelCompleted = true;
                    break;
                case LevelSequenceMod.FUEMode:
                    MonoSingleton<LevelLoadController>.Instance.OnFUELevelCompeted(true);
                    MonoSingleton<GameController>.Instance.CompleteMatch3Level(0, levelFinishData.coins, true);
                    break;
                // Any other sequence mode passes 1 and false and sets addKeys to 1. The infinity
                // and FUE cases pass 0 and true and leave addKeys at 0.
                default:
                    MonoSingleton<GameController>.Instance.CompleteMatch3Level(1, levelFinishData.coins, false);
                    levelFinishData.addKeys = 1;
                    break;
            }

            MonoSingleton<Assets.Scripts.Core.StorageController>.Instance.SaveAll(true);
            int levelComplexity = MonoSingleton<LevelLoadController>.Instance.GetLevelComplexity(levelFinishData.levelNum);
            // With complexity above zero and sharing available, the completion window opens only
            // when the popup's callback runs. The lambda captures this local copy, so it sees the
            // addKeys and old totals already set.
            if (levelComplexity > 0 && MonoSingleton<SocialController>.Instance.IsShareAvailable(SocialShareType.LevelCompleted))
            {
                UIPopupWindow popup = UIMainController.Instance.GetWindow<UIPopupWindow>("ShareMotivationPopup");
                popup.OpenPopup(x =>
                    {
                        OpenLevelCompleteWindow(levelFinishData);
                    } );
            }
            else
            {
                OpenLevelCompleteWindow(levelFinishData);
            }

            // Runs right after the window opens or the popup is shown, not after the popup closes.
            PostTPoints();
            SessionAssistant.logic.AnalyticsCollector.OnLevelComplete(levelFinishData);
        }

        protected virtual void PostTPoints()
        {
            TournamentSettings settings = ResourceManager.GetTournamentSettings();
            // Posts only when tournaments are enabled and the finished level reaches the minimum;
            // with a minimum of 10 and level 9, nothing is posted. The points come from the
            // session logic, not from levelFinishData.tPoints.
            if (!settings.disableTournaments && _finishedLevel >= settings.minM3LevelForTournaments)
            {
                int tPoints = SessionAssistant.logic.TournamentPoints;
                UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
                gameWindow.SetAddedTPointsCount(tPoints);

                MonoSingleton<GameController>.Instance.M3Tournaments.PostScore(tPoints, () => {
                    Debug.Log("GameController.Instance.M3Tournaments.PostScore result");
                });
            }
        }

        public virtual void OnLevelWasFailed()
        {
            // Logic must be assigned first. Timer sessions get the time-up window and others the
            // out-of-moves one. Only a CollectLevelLogic passes its collecting data and fail
            // count; otherwise the window opens without SetData.
            if (!Logic.IsTimerSession)
            {
                UIOutOfMovesWindow window = UIMainController.Instance.GetWindow<UIOutOfMovesWindow>("OutOfMoves");
                if (Logic is CollectLevelLogic)
                {
                    window.SetData((Logic as CollectLevelLogic).Collecting, (Logic as CollectLevelLogic).FailsCount);
                }
                window.OpenWindow();
            }
            else
            {
                UITimeUpWindow window = UIMainController.Instance.GetWindow<UITimeUpWindow>("TimeUp");
                if (Logic is CollectLevelLogic)
                {
                    window.SetData((Logic as CollectLevelLogic).Collecting, (Logic as CollectLevelLogic).FailsCount);
                }
                window.OpenWindow();
            }
        }

        private void OpenLevelCompleteWindow(LevelFinishData levelFinishData)
        {
            UILevelCompleteWindow window = UIMainController.Instance.GetWindow<UILevelCompleteWindow>("LevelComplete");
            window.SetData(levelFinishData, _finishedLevel);
            window.OpenWindow();
        }
    }
}
