using System.Xml.Serialization;

namespace Match3Level
{
    /// <summary>A colour bottle: the colours it takes in turn and how much of each fills it.</summary>
    public class ColorBottleData
    {
        [XmlAttribute] public float capacity;
        public int[] colorEnumeration;
    }
}
