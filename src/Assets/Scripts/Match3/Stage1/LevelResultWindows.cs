using Match3Engine;

namespace Assets.Scripts.Match3.Stage1
{
    /// <summary>
    /// A level lost: the goals left, with more moves or time to buy with coins, or giving up back to the garden.
    /// </summary>
    public abstract class UILevelFailWindow : UIBaseWindow
    {
        public int price = 900;

        public CollectItem[] Collecting { get; private set; }
        public int FailsCount { get; private set; }

        public void SetData(CollectItem[] collecting, int fails = 0)
        {
            Collecting = collecting;
            FailsCount = fails;
        }

        protected abstract Goods Extra();

        /// <summary>The buy button: the extra goods go on the board and play goes on; with too few coins nothing happens.</summary>
        public void OnContinueButtonClick()
        {
            if (!MonoSingleton<GameController>.Instance.SpendCoins(price))
                return;
            CloseWindow();
            SessionAssistant.logic.ApplyGoods(Extra());
        }

        /// <summary>The give-up button: back to the garden.</summary>
        public void OnGiveUpButtonClick()
        {
            CloseWindow();
            MonoSingleton<LevelLoadController>.Instance.EndMatch3Game();
        }
    }

    /// <summary>Out of moves.</summary>
    public class UIOutOfMovesWindow : UILevelFailWindow
    {
        public int extraMoves = 5;

        protected override Goods Extra()
        {
            return new ExtraMoves { Count = extraMoves };
        }
    }

    /// <summary>Time is up.</summary>
    public class UITimeUpWindow : UILevelFailWindow
    {
        public float extraTime = 15f;

        protected override Goods Extra()
        {
            return new ExtraTime { Count = extraTime };
        }
    }

    /// <summary>The level is won: its reward; continuing goes back to the garden.</summary>
    public class UILevelCompleteWindow : UIBaseWindow
    {
        public LevelFinishData Data { get; private set; }
        public int FinishedLevel { get; private set; }

        public void SetData(LevelFinishData data, int finishedLevel)
        {
            Data = data;
            FinishedLevel = finishedLevel;
        }

        /// <summary>Back to the garden; in endless play, on to another level.</summary>
        public void OnContinueButtonClick()
        {
            CloseWindow();
            var llc = MonoSingleton<LevelLoadController>.Instance;
            if (llc.SequenceMode == LevelSequenceMod.InfinityMode)
                llc.LoadNextLevelFromSequence();
            else
                llc.EndMatch3Game();
        }
    }
}
