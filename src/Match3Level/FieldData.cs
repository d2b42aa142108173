using System.Collections.Generic;
using System.Xml.Serialization;

namespace Match3Level
{
    /// <summary>A level's board and goals, as its level file holds them.</summary>
    public class FieldData
    {
        [XmlAttribute] public int width;
        [XmlAttribute] public int height;
        [XmlAttribute] public int complexity;

        [XmlArrayItem("fruit")] public List<FruitData> fruits = new List<FruitData>();
        [XmlArrayItem("line")] public List<LineData> lines = new List<LineData>();

        public GoalData goal1, goal2, goal3;
        public GoalData starGoal1, starGoal2;
        public CountGoal turtleGoal, bubbleGoal, snailGoal, fruitsBasketGoal;
        public JamData jam;
        public YogurtData yogurt;
        public NutsData nuts;
        public PhotoFragmentData photoFragment;
        public LizardSettings lizardSettings;
        public CornSettings cornSettings;
        public RollerSettings rollerSettings;
        [XmlArrayItem("bottle")] public ColorBottleData[] colorBottles;

        [XmlIgnore] public bool fixedTasks;
        [XmlIgnore] public string LevelId { get; set; }
    }

    /// <summary>A fruit the generator makes, with its share of the new chips.</summary>
    public class FruitData
    {
        [XmlAttribute] public int num;
        [XmlAttribute] public float probability;
    }

    public class LineData
    {
        [XmlElement("cell")] public List<CellData> cells = new List<CellData>();
    }

    /// <summary>A goal of collecting chips of one colour.</summary>
    public class GoalData
    {
        [XmlAttribute] public int colorId;
        [XmlAttribute] public int count;
    }

    /// <summary>A goal of collecting a number of items.</summary>
    public class CountGoal
    {
        [XmlAttribute] public int count;
    }

    public class JamData
    {
        [XmlAttribute] public int total;
        /// <summary>The chance, in percent, that a new chip is a jar while jars are still to come.</summary>
        [XmlAttribute] public int chance = 20;
    }

    public class YogurtData
    {
    }

    public class NutsData
    {
        [XmlAttribute] public int chance;
        [XmlAttribute] public int max;
    }

    public class PhotoFragmentData
    {
        [XmlAttribute] public string photoId;
    }

    public class LizardSettings
    {
        [XmlAttribute] public int bornMovesCount;
        [XmlAttribute] public int maxOnField;
        [XmlAttribute] public int squidLevelTarget;
    }

    /// <summary>Corn: every few moves some chips pop into bombs.</summary>
    public class CornSettings
    {
        [XmlAttribute] public int everyMoves = 3;
        [XmlAttribute] public int count = 1;
        [XmlAttribute] public int radius;
    }

    public class RollerSettings
    {
    }
}
