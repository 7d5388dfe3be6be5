using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One tutorial step: what the player does, the tiles it goes from and to (Move and Tap; the
/// balloon stands on the piece at from), and the balloon text.
/// </summary>
public class MovementSequence
{
    [XmlAttribute("type")]
    public TutorialCommands type;

    [XmlElement("From")]
    public Coordinate From;

    [XmlElement("To")]
    public Coordinate To;

    [XmlElement("Description")]
    public string Description = string.Empty;

    [XmlIgnore]
    public Vector2 from
    { get { return new Vector2(From.x, From.y); } }

    [XmlIgnore]
    public Vector2 to
    { get { return new Vector2(To.x, To.y); } }
}
