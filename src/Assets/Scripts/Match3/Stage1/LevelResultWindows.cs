using Match3Engine;

namespace Assets.Scripts.Match3.Stage1
{
    /// <summary>Out of moves: the goals left, with extra moves to buy or giving up.</summary>
    public class UIOutOfMovesWindow : UIBaseWindow
    {
        public void SetData(CollectItem[] collecting, int fails) { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
    }

    /// <summary>Time is up: the goals left, with extra time to buy or giving up.</summary>
    public class UITimeUpWindow : UIBaseWindow
    {
        public void SetData(CollectItem[] collecting, int fails) { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
    }

    /// <summary>The level is won: its reward.</summary>
    public class UILevelCompleteWindow : UIBaseWindow
    {
        public void SetData(LevelFinishData data, int finishedLevel) { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
    }
}
