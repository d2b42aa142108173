using Match3Level;

namespace Match3Engine
{
    /// <summary>The colour bottles of a level: they fill from matched chips of their colour.</summary>
    public class ColorBottleMiniLogic : LevelMiniLogic
    {
        public override void Initialize(FieldData fd) { throw new System.NotImplementedException("Level modes"); }
    }

    /// <summary>The honey of a level: the goal is all of it, each cleared honey counts, and the mode is complete when none is left.</summary>
    public class HoneyMiniLogic : LevelMiniLogic
    {
        public override void Initialize(FieldData fd)
        {
            base.Initialize(fd);
            var goal = System.Array.Find(SessionAssistant.logic.Collecting, g => g.id == (int)CollectItemId.Honey);
            if (goal != null)
            {
                goal.need = MonoSingleton<FieldAssistant>.Instance.GetCachedItemsCount(typeof(Honey));
                MonoSingleton<HUDController>.Instance.SetGoal(goal.id, goal.collected, goal.need);
            }
        }

        public override bool IsComplete
        {
            get { return !MonoSingleton<FieldAssistant>.Instance.HasCachedItems(typeof(Honey)); }
        }
    }

    /// <summary>The jam of a level: jars are born until the goal's total, and count on reaching a collector.</summary>
    public class JuiceMiniLogic : LevelMiniLogic
    {
        public override void Initialize(FieldData fd) { throw new System.NotImplementedException("Level modes"); }
        public int GetBornCount() { throw new System.NotImplementedException("Level modes"); }
        public void AddJuiceInBubble() { throw new System.NotImplementedException("Level modes"); }
        public void HideJuice(Juice juice) { throw new System.NotImplementedException("Level modes"); }
    }

    /// <summary>The starred berries of a level.</summary>
    public class BerryWithStarMiniLogic : LevelMiniLogic
    {
        /// <summary>True when one goal counts starred berries of every colour, false when each colour has its own.</summary>
        public static bool CollectAllBerries;

        public override void Initialize(FieldData fd) { throw new System.NotImplementedException("Level modes"); }
    }

    /// <summary>The corn of a level.</summary>
    public class BombcornMiniLogic : LevelMiniLogic
    {
        public override void Initialize(FieldData fd) { throw new System.NotImplementedException("Level modes"); }
    }
}
