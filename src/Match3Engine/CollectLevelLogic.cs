using System.Collections.Generic;
using System.Linq;

namespace Match3Engine
{
    /// <summary>The ids of collected items that are not plain chips.</summary>
    public enum CollectItemId
    {
        GooseBerry = 7,
        Jam = 8,
        Photo = 11,
        Ground = 12,
        Ladybug = 13,
        Lizard = 15,
        Honey = 16,
        ColorBlock = 17,
        Rainbow = 25,
        Clover = 30,
        Energotank = 31,
        StarBerry = 47,
        Snail = 50,
        Turtle = 52,
        Basket = 53,
        Bubble = 54
    }

    /// <summary>One goal of a level: an item id, how many are needed, how many are in.</summary>
    public class CollectItem
    {
        public int id;
        public int need;
        public int collected;
    }

    /// <summary>
    /// The level logic of collect goals: items collected on the board count into Collecting, and the level is
    /// complete once every goal is met.
    /// </summary>
    public class CollectLevelLogic : LevelLogic
    {
        public enum CollectItemId
        {
            Photo = Match3Engine.CollectItemId.Photo
        }

        public CollectItem[] Collecting { get; set; }

        /// <summary>The goals are the level's tasks: an item id and how many are needed.</summary>
        public override void Initialize(int levelNum, Match3Level.FieldData fd)
        {
            var tasks = MonoSingleton<LevelLoadController>.Instance.GetLevelTasks(levelNum);
            Collecting = tasks == null ? new CollectItem[0]
                : tasks.Values.Select(t => new CollectItem { id = t.Key, need = t.Value }).ToArray();
            base.Initialize(levelNum, fd);
        }

        public List<int> GetNeedCollectList(bool all = false) { throw new System.NotImplementedException("Playing moves"); }
        public List<int> GetNotCollectedList() { throw new System.NotImplementedException("Playing moves"); }
    }
}
