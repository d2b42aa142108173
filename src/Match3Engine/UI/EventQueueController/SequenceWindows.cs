namespace Match3Engine.UI.EventQueueController
{
    /// <summary>A sequence level is out of moves: retry the sequence or give up.</summary>
    public class UISeqLevelOutOfMovesWindow : UIBaseWindow
    {
        public void SetData(int levelId, CollectItem[] collecting, int fails) { throw new System.NotImplementedException("Daily challenges and endless play"); }
    }

    /// <summary>A sequence level's time is up: retry the sequence or give up.</summary>
    public class UISeqLevelTimeUpWindow : UIBaseWindow
    {
        public void SetData(int levelId, CollectItem[] collecting, int fails) { throw new System.NotImplementedException("Daily challenges and endless play"); }
    }
}
