/*
 * Two-float point serialized to XML as X and Y attributes.
 */
using System.Xml.Serialization;

    public class Coordinate
    {
        [XmlAttribute("X")]
        public float x;
        [XmlAttribute("Y")]
        public float y;
    }
