using System.Xml.Serialization;

namespace Match3Level
{
    /// <summary>One cell of a level file: what lies on it.</summary>
    public class CellData
    {
        /// <summary>No slot here.</summary>
        [XmlAttribute] public bool hole;
        /// <summary>The chip the cell starts with; -1 draws one from the level's fruits.</summary>
        [XmlAttribute] public int chip = -1;
        /// <summary>A wall on the right side, or above.</summary>
        [XmlAttribute] public bool wallRight;
        [XmlAttribute] public bool wallTop;
        [XmlAttribute] public int yogurt;
        [XmlAttribute] public string mud;
        [XmlAttribute] public int afterIdleDelay;
        [XmlAttribute] public int afterLockingDelay;
        [XmlAttribute] public int afterMovingDelay;
        [XmlAttribute] public int sleepMoves;
        [XmlAttribute] public float movingSpeed;
    }
}
