/*
 * The out-of-moves and time-up windows differ only in type and share one body: SetData records the
 * lost level, its collect items and the fail count, and each button closes the window before
 * handing control to LevelLoadController.
 */
namespace Match3Engine.UI.EventQueueController
{
    /// <summary>A level of a sequence is lost: retry the sequence from its first level to win, or give up.</summary>
    public abstract class UISeqLevelFailWindow : UIBaseWindow
    {
        public int LevelId { get; private set; }
        public CollectItem[] Collecting { get; private set; }
        public int FailsCount { get; private set; }

        /// <summary>
        /// The properties have private setters, so this call is their only writer.
        /// </summary>
        public void SetData(int levelId, CollectItem[] collecting, int fails)
        {
            LevelId = levelId;
            Collecting = collecting;
            FailsCount = fails;
        }

        public void OnRetryButtonClick()
        {
            CloseWindow();
            MonoSingleton<LevelLoadController>.Instance.RestartLevelSequence();
        }

        public void OnGiveUpButtonClick()
        {
            CloseWindow();
            MonoSingleton<LevelLoadController>.Instance.EndMatch3Game();
        }
    }

    public class UISeqLevelOutOfMovesWindow : UISeqLevelFailWindow
    {
    }

    public class UISeqLevelTimeUpWindow : UISeqLevelFailWindow
    {
    }
}
