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
        public CollectItem[] Collecting { get; set; }

        /// <summary>The goals are the level's tasks: an item id and how many are needed.</summary>
        public override void Initialize(int levelNum, Match3Level.FieldData fd)
        {
            var tasks = MonoSingleton<LevelLoadController>.Instance.GetLevelTasks(levelNum);
            Collecting = tasks == null ? new CollectItem[0]
                : tasks.Values.Select(t => new CollectItem { id = t.Key, need = t.Value }).ToArray();
            foreach (var goal in Collecting)
                MonoSingleton<HUDController>.Instance.SetGoal(goal.id, goal.collected, goal.need);
            base.Initialize(levelNum, fd);
        }

        /// <summary>The level is won once every goal is met and every mode of the level is complete.</summary>
        public override bool IsComplete
        {
            get { return Collecting != null && Collecting.All(g => g.collected >= g.need) && IsAllMiniLogicsComplete(); }
        }

        /// <summary>
        /// An item collected on the board counts into its goal while the goal is not met; the level's modes
        /// are asked first. True when the item was taken.
        /// </summary>
        public override bool Collect(CollectItemData data)
        {
            if (base.Collect(data))
                return true;
            var goal = Collecting == null ? null : Collecting.FirstOrDefault(g => g.id == data.id && g.collected < g.need);
            if (goal == null || IsFinished)
                return false;
            goal.collected++;
            MonoSingleton<HUDController>.Instance.SetGoal(goal.id, goal.collected, goal.need);
            CheckComplete();
            return true;
        }

        /// <summary>A new list of the goal ids still to collect; with all, every goal id.</summary>
        public List<int> GetNeedCollectList(bool all = false)
        {
            return Collecting.Where(g => all || g.collected < g.need).Select(g => g.id).ToList();
        }

        /// <summary>A new list of the level's fruits that no goal asks for.</summary>
        public List<int> GetNotCollectedList()
        {
            var goals = GetNeedCollectList(true);
            return MonoSingleton<FieldAssistant>.Instance.fieldData.fruits.Select(f => f.num).Where(id => !goals.Contains(id)).ToList();
        }
    }
}
