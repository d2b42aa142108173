/*
 * Handles the end of a level in sequence mode. Awake sets the base handler's flags without calling
 * base.Awake. On a win it reports to daily challenges, fills the challenge progress popup and
 * quits the level unless the sequence runs in InfinityMode. After that it always saves storage,
 * calls PostTPoints and logs analytics. On a loss it reports the failure and opens an out-of-moves
 * or time-up window, depending on whether the session is timed.
 */
using UnityEngine;
using Match3Engine.UI.EventQueueController;

namespace Match3Engine
{
public class SequenceLevelFinishHandler : LevelFinishHandler
{
    private int _finishedLevel;

    protected override void Awake()
    {
        ConvertLeftMovesToPowerups = false;
        CheckLevelWasStarted = true;
        RewardForLevelComplete = false;
        NonSpentEnergyOnFinish = true;
    }

    public override void OnLevelWasFinished(LevelFinishData levelFinishData)
    {
        // Captured before QuitMatch3Level runs further down this branch.
        _finishedLevel = GameController.Instance.GetMatch3Level();

        if (LevelLoadController.Instance.SequenceMode != LevelSequenceMod.InfinityMode)
        {
            GameController.Instance.DailyChallenges.OnLevelFinished();
            //модал окно про прохождание
            var challengesWindow =
                UIMainController.Instance.GetWindow<UIChallengesProgressPopup>
                    ("ChallengeProgressPopup");
            challengesWindow.m3TournamentPanel.SetData(levelFinishData, _finishedLevel);

            GameController.Instance.QuitMatch3Level();
        }

        Assets.Scripts.Core.StorageController.Instance.SaveAll(true);
        PostTPoints();
        SessionAssistant.logic.AnalyticsCollector.OnLevelComplete();
    }

    public override void OnLevelWasFailed()
    {
        if (!Logic.IsTimerSession)
        {
            GameController.Instance.DailyChallenges.OnLevelFailed();
            UISeqLevelOutOfMovesWindow wnd =
                    UIMainController.Instance.GetWindow<UISeqLevelOutOfMovesWindow>
                        ("SeqLevelOutOfMoves");
            {
                // Window data is set only for CollectLevelLogic levels; with other logic types the
                // window opens without SetData.
                if (this.Logic is CollectLevelLogic)
                {
                    wnd.SetData(this.Logic.CurrLevelId, (Logic as CollectLevelLogic).Collecting,
                        (Logic as CollectLevelLogic).FailsCount);
                }
            }
            wnd.OpenWindow();
        }
        else
        {
            GameController.Instance.DailyChallenges.OnLevelFailed();
            UISeqLevelTimeUpWindow wnd =
                UIMainController.Instance.GetWindow<UISeqLevelTimeUpWindow>
                    ("SeqLevelTimeUp");
            {
                if (this.Logic is CollectLevelLogic)
                {
                    wnd.SetData(this.Logic.CurrLevelId, (Logic as CollectLevelLogic).Collecting,
                        (Logic as CollectLevelLogic).FailsCount);
                }
            }
            wnd.OpenWindow();
        }
    }
}
}
