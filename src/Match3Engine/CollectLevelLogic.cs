using System.Collections.Generic;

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

        public List<int> GetNeedCollectList(bool all = false) { throw new System.NotImplementedException("Playing moves"); }
        public List<int> GetNotCollectedList() { throw new System.NotImplementedException("Playing moves"); }
    }
}
