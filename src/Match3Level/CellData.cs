using System.Xml.Serialization;

namespace Match3Level
{
    /// <summary>One cell of a level file: what lies on it.</summary>
    public class CellData
    {
        [XmlAttribute] public int yogurt;
        [XmlAttribute] public string mud;
        [XmlAttribute] public int afterIdleDelay;
        [XmlAttribute] public int afterLockingDelay;
        [XmlAttribute] public int afterMovingDelay;
        [XmlAttribute] public int sleepMoves;
        [XmlAttribute] public float movingSpeed;
    }
}
