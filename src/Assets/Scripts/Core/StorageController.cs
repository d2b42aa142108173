using UnityEngine;

namespace Assets.Scripts.Core
{
    /// <summary>Keeps the player's data and writes it to a file beside the program.</summary>
    public class StorageController : MonoSingleton<StorageController>
    {
        public PlayerProgress Progress = new PlayerProgress();

        public void SaveAll(bool force) { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
    }

    [System.Serializable]
    public class PlayerProgress
    {
        public bool InfM3LevelCompleted;
        public string userName = "Player";
    }

    /// <summary>The player's achievements: levels won and boosters used.</summary>
    public class Achievements : MonoSingleton<Achievements>
    {
        public void LevelComleted(int level) { throw new System.NotImplementedException("Winning, losing and leaving a level"); }
        public void TrackUseBooster(BoosterType booster) { throw new System.NotImplementedException("Boosters, the energy meter and extra goods"); }
    }
}
