using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// Keeps the player's data. It is read from its file when the game starts and written back by SaveAll.
    /// </summary>
    public class StorageController : MonoSingleton<StorageController>
    {
        /// <summary>The player's file, beside the program (the working folder, as LevelStat's file).</summary>
        public string filePath = "player.xml";

        public PlayerProgress Progress = new PlayerProgress();

        protected override void Init()
        {
            base.Init();
            if (File.Exists(filePath))
                using (var stream = File.OpenRead(filePath))
                    Progress = (PlayerProgress)new XmlSerializer(typeof(PlayerProgress)).Deserialize(stream);
            else
                foreach (var stock in ResourceManager.GetGameSettings().startBoosters)
                    Progress.boosters.Add(new BoosterStock { type = stock.type, count = stock.count });
        }

        public void SaveAll(bool force)
        {
            using (var stream = File.Create(filePath))
                new XmlSerializer(typeof(PlayerProgress)).Serialize(stream, Progress);
        }
    }

    /// <summary>What the player has: the next level, coins, stars, keys and boosters.</summary>
    [System.Serializable]
    public class PlayerProgress
    {
        public int level = 1;
        public int coins;
        public int stars;
        public int keys;
        public int attempts;
        public int boostersUsed;
        public List<string> unlockedPhotos = new List<string>();
        public List<string> items = new List<string>();
        public DailyChallengeState challengeState;
        public int challengePassed;
        public int challengeFails;
        public long challengeEndTicks;
        public bool InfM3LevelCompleted;
        public string userName = "Player";
        public List<BoosterStock> boosters = new List<BoosterStock>();
    }

    [System.Serializable]
    public class BoosterStock
    {
        [XmlAttribute] public BoosterType type;
        [XmlAttribute] public int count;
    }

    /// <summary>The player's achievements: only the boosters used are counted.</summary>
    public class Achievements : MonoSingleton<Achievements>
    {
        private PlayerProgress Progress
        {
            get { return MonoSingleton<StorageController>.Instance.Progress; }
        }

        public void LevelComleted(int level)
        {
        }

        public void TrackUseBooster(BoosterType booster)
        {
            Progress.boostersUsed++;
        }
    }
}
