using System.Collections.Generic;
using Analytics;

namespace Match3Engine
{
    /// <summary>Sends a level's analytics events: its start, moves, boosters, energy and completion.</summary>
    public class Match3LevelAnalyticsCollector
    {
        private readonly LevelLogic _logic;
        private int _movesMade;
        private int _movesLeft;
        private int _energy;
        private readonly List<BoosterType> _boosters = new List<BoosterType>();

        public Match3LevelAnalyticsCollector(LevelLogic logic)
        {
            _logic = logic;
        }

        private void Send(string name, Dictionary<string, object> parameters)
        {
            parameters["level"] = _logic.CurrLevelId;
            AnalyticsService.LogEvent(name, parameters);
        }

        public void OnLevelStart()
        {
            Send("m3_level_start", new Dictionary<string, object>());
        }

        /// <summary>A move is spent, or moves are given.</summary>
        public void OnMoveCountChanged()
        {
            if (_logic.IsFirstMoveMaked)
                _movesMade++;
        }

        /// <summary>Keeps the moves left as the level is won, before they turn into coins.</summary>
        public void CacheMovesCount()
        {
            _movesLeft = _logic.MovesCount;
        }

        public void OnUseBooster(BoosterType booster)
        {
            _boosters.Add(booster);
            Send("m3_use_booster", new Dictionary<string, object> { { "booster", booster.ToString() } });
        }

        public void OnEnergyCollected()
        {
            _energy++;
        }

        public void OnLevelComplete(LevelFinishData data)
        {
            Send("m3_level_complete", new Dictionary<string, object>
            {
                { "moves", _movesMade }, { "moves_left", _movesLeft }, { "coins", data.coins }, { "energy", _energy }, { "boosters", _boosters.Count }
            });
        }

        public void OnLevelComplete()
        {
            Send("m3_level_complete", new Dictionary<string, object> { { "moves", _movesMade }, { "moves_left", _movesLeft }, { "energy", _energy } });
        }
    }

    /// <summary>The game's analytics.</summary>
    public class AnalyticsController : MonoSingleton<AnalyticsController>
    {
    }
}
