namespace Match3Engine
{
    /// <summary>Sends a level's analytics events: its start, moves, boosters, energy and completion.</summary>
    public class Match3LevelAnalyticsCollector
    {
        private readonly LevelLogic _logic;

        public Match3LevelAnalyticsCollector(LevelLogic logic)
        {
            _logic = logic;
        }

        public void OnLevelStart() { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
        public void OnMoveCountChanged() { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
        public void CacheMovesCount() { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
        public void OnUseBooster(BoosterType booster) { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
        public void OnEnergyCollected() { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
        public void OnLevelComplete(LevelFinishData data) { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
        public void OnLevelComplete() { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
    }

    /// <summary>The game's analytics.</summary>
    public class AnalyticsController : MonoSingleton<AnalyticsController>
    {
    }
}
