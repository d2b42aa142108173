using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine.NewFUE
{
    /// <summary>The tutorials of the levels.</summary>
    public class FUESettings : ScriptableObject
    {
        public bool disableFUE;
        public List<FUEEntry> entries = new List<FUEEntry>();

        /// <summary>The tutorial of the level, or null.</summary>
        public FUEEntry GetFUE(int levelNum, Match3Type type, string tag)
        {
            return entries.Find(e => e.level == levelNum);
        }
    }

    /// <summary>A level's tutorial.</summary>
    [System.Serializable]
    public class FUEEntry
    {
        public string key;
        public int level;

        public FUEMechanic GetMechanic(Match3Type type, string tag, int levelNum) { throw new System.NotImplementedException("Tutorials (FUE) on the levels that have one"); }
    }

    /// <summary>The actions of a tutorial, in order.</summary>
    public class FUEMechanic : ScriptableObject
    {
        public List<FUEAction> actions = new List<FUEAction>();
    }

    /// <summary>A step of a tutorial.</summary>
    public abstract class FUEAction
    {
    }

    /// <summary>The step that has the player spend the energy meter: its rainbow lands beside a goal chip.</summary>
    public class FUEUseEnergyAction : FUEAction
    {
    }
}
