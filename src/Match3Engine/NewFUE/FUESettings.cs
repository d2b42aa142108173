using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Match3Engine.NewFUE
{
    /// <summary>The tutorials of the levels, from the settings file FUESettings.</summary>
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

    /// <summary>A level's tutorial: its key and its mechanic.</summary>
    public class FUEEntry
    {
        public string key;
        public int level;
        public FUEMechanic mechanic;

        public FUEMechanic GetMechanic(Match3Type type, string tag, int levelNum)
        {
            return mechanic;
        }
    }

    /// <summary>The actions of a tutorial, run in order.</summary>
    public class FUEMechanic : ScriptableObject
    {
        public List<FUEAction> actions = new List<FUEAction>();
    }

    /// <summary>A step of a tutorial; the tutorial goes on to the next step once it is done.</summary>
    [XmlInclude(typeof(FUEMoveAction)), XmlInclude(typeof(FUEUseEnergyAction))]
    public abstract class FUEAction
    {
        public virtual void Begin()
        {
        }

        public abstract bool IsDone();
    }

    /// <summary>The step that shows a move: done once the player has made that many moves.</summary>
    public class FUEMoveAction : FUEAction
    {
        public int moves = 1;
        private int _startMoves;

        public override void Begin()
        {
            _startMoves = MonoSingleton<SessionAssistant>.Instance.MovesCount;
        }

        public override bool IsDone()
        {
            return _startMoves - MonoSingleton<SessionAssistant>.Instance.MovesCount >= moves;
        }
    }

    /// <summary>The step that has the player spend the energy meter: its rainbow lands beside a goal chip. Done once it is on the board.</summary>
    public class FUEUseEnergyAction : FUEAction
    {
        public override bool IsDone()
        {
            return MonoSingleton<FieldAssistant>.Instance.allRainbows.Count > 0;
        }
    }
}
