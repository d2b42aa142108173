/*
 * Holds one balance row per level element read from XML, and finds rows by their id.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Match3Level
{
    /// <summary>The balance file: moves, time, energy capacity and coins of each level.</summary>
    public class LevelsBalance
    {
        [XmlElement("level")] public List<LevelBalance> levels = new List<LevelBalance>();

        public LevelBalance GetLevelBalanceByLevelId(string levelId)
        {
            // Scans the list in order for an exact id match, returning null when no row has that
            // id and the first match when ids repeat.
            return levels.Find(l => l.id == levelId);
        }
    }

    public class LevelBalance
    {
        [XmlAttribute] public string id;
        [XmlAttribute] public int steps;
        [XmlAttribute] public float time;
        [XmlAttribute] public int capacity;
        [XmlAttribute] public int coins;
    }
}
