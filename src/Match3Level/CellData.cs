using System.Xml.Serialization;

namespace Match3Level
{
    /// <summary>One cell of a level file: what lies on it.</summary>
    public class CellData
    {
        /// <summary>No slot here.</summary>
        [XmlAttribute] public bool hole;
        /// <summary>The chip the cell starts with (a fruit, 6 a nut, 8 a jar, 21 to 25 a bomb), or the fruit a fruit box throws; -1 draws one from the level's fruits.</summary>
        [XmlAttribute] public int chip = -1;
        /// <summary>A wall on the right side, or above.</summary>
        [XmlAttribute] public bool wallRight;
        [XmlAttribute] public bool wallTop;

        /// <summary>What lies on the cell, each by its level or power (0 for none).</summary>
        [XmlAttribute] public int block;
        [XmlAttribute] public int stone;
        [XmlAttribute] public int colorBlock;
        /// <summary>The colour of a colour block.</summary>
        [XmlAttribute] public int color;
        [XmlAttribute] public int gardenBox;
        [XmlAttribute] public int fruitbox;
        [XmlAttribute] public int bottle;
        [XmlAttribute] public bool bubbleBottle;
        /// <summary>A block over several cells, "WxH", from this cell to the right and down.</summary>
        [XmlAttribute] public string multiBlock;
        /// <summary>A fruit basket over this cell and the three up and right: how many fruits fill it, and which fruits in turn (-1 picks a goal).</summary>
        [XmlAttribute] public int basket;
        [XmlAttribute] public string basketFruits;
        [XmlAttribute] public int jelly;
        [XmlAttribute] public int lockPower;
        [XmlAttribute] public int shell;
        [XmlAttribute] public int soil;
        /// <summary>A portal: -n is the input of pair n, n its output.</summary>
        [XmlAttribute] public int portal;
        [XmlAttribute] public bool obstacle;
        [XmlAttribute] public bool collector;
        /// <summary>Chips that are creatures or items: an empty cell, a cat of that kind, a snail.</summary>
        [XmlAttribute] public bool empty;
        [XmlAttribute] public int cat;
        [XmlAttribute] public bool snail;
        /// <summary>A lizards' hole, and the colour of its lizards (-1 any).</summary>
        [XmlAttribute] public bool lizardHole;
        [XmlAttribute] public int lizardColor = -1;
        /// <summary>A piece of the photo of that number, hidden under the jelly.</summary>
        [XmlAttribute] public int photo;
        /// <summary>A roller of the cell's colour, the line it sweeps and the chips that charge it.</summary>
        [XmlAttribute] public bool roller;
        [XmlAttribute] public int rollerDirX;
        [XmlAttribute] public int rollerDirY = 1;
        [XmlAttribute] public int rollerCharge = 1;
        /// <summary>A colour bottle: its index in the level's colour bottles.</summary>
        [XmlAttribute] public int colorBottle = -1;
        [XmlAttribute] public int yogurt;
        [XmlAttribute] public string mud;
        [XmlAttribute] public int afterIdleDelay;
        [XmlAttribute] public int afterLockingDelay;
        [XmlAttribute] public int afterMovingDelay;
        [XmlAttribute] public int sleepMoves;
        [XmlAttribute] public float movingSpeed;
    }
}
