using System.Collections.Generic;
using Analytics;

namespace Match3Engine
{
    /// <summary>
    /// Sends a level's analytics events under AnalyticsConstants' names: its start, the boosters used, and its
    /// completion with the moves left, the moves the player had and the coins.
    /// </summary>
    public class Match3LevelAnalyticsCollector
    {
        private readonly LevelLogic _logic;
        private int _movesCount;
        private int _movesMade;
        private int _movesLeft;
        private readonly List<BoosterType> _boosters = new List<BoosterType>();

        public Match3LevelAnalyticsCollector(LevelLogic logic)
        {
            _logic = logic;
            _movesCount = logic.MovesCount;
        }

        private void Send(string name, Dictionary<string, object> parameters)
        {
            parameters[AnalyticsConstants.DTD_PARAM_LEVEL] = _logic.CurrLevelId;
            AnalyticsService.LogEvent(name, parameters);
        }

        public void OnLevelStart()
        {
            Send(AnalyticsConstants.DTD_EVENT_PLAY_LEVEL, new Dictionary<string, object>());
        }

        /// <summary>The moves counter changed: each move spent counts as made.</summary>
        public void OnMoveCountChanged()
        {
            if (_logic.MovesCount < _movesCount)
                _movesMade += _movesCount - _logic.MovesCount;
            _movesCount = _logic.MovesCount;
        }

        /// <summary>Keeps the moves left as the level is won, before they turn into coins.</summary>
        public void CacheMovesCount()
        {
            _movesLeft = _logic.MovesCount;
        }

        /// <summary>A booster used: the in-level ones on the level, the others chosen before it. The swap booster gives its move back.</summary>
        public void OnUseBooster(BoosterType booster)
        {
            _boosters.Add(booster);
            if (booster == BoosterType.Swap)
                _movesMade--;
            var onLevel = System.Array.IndexOf(HUDController.InLevelBoosters, booster) >= 0;
            Send(onLevel ? AnalyticsConstants.DTD_EVENT_BUY_BOOSTER_ON_LEVEL : AnalyticsConstants.DTD_EVENT_BUY_BOOSTER_BEFORE_LEVEL, new Dictionary<string, object>
            {
                { AnalyticsConstants.DTD_PARAM_BOOSTER_ID, System.Array.IndexOf(AnalyticsConstants.boosterAnalyticsIds, booster) }
            });
        }

        /// <summary>A rainbow of the energy meter: no analytics key counts it.</summary>
        public void OnEnergyCollected()
        {
        }

        /// <summary>A level won from the garden, with its reward.</summary>
        public void OnLevelComplete(LevelFinishData data)
        {
            var parameters = CompletionParameters();
            parameters[AnalyticsConstants.DTD_PARAM_COINS] = data.coins;
            Send(AnalyticsConstants.DTD_EVENT_COMPLETE_NORMAL_LEVEL, parameters);
        }

        /// <summary>A level of a challenge or of endless play won.</summary>
        public void OnLevelComplete()
        {
            Send(AnalyticsConstants.DTD_EVENT_COMPLETE_CHALLENGE_LEVEL, CompletionParameters());
        }

        /// <summary>The moves left, the moves the player had (made and left) and the boosters used.</summary>
        private Dictionary<string, object> CompletionParameters()
        {
            return new Dictionary<string, object>
            {
                { AnalyticsConstants.DTD_PARAM_MOVES_LEFT, _movesLeft }, { AnalyticsConstants.DTD_PARAM_MOVES_LIMIT, _movesMade + _movesLeft },
                { AnalyticsConstants.DTD_PARAM_BOOST_USED_IN_LEVEL, _boosters.Count }
            };
        }
    }

    /// <summary>The game's analytics.</summary>
    public class AnalyticsController : MonoSingleton<AnalyticsController>
    {
    }
}
