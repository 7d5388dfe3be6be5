using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The tutorial's steps, read from Resources/Tutorial. Once the tutorial has been completed,
/// Load gives null, so it plays only until then.
/// </summary>
[XmlRoot("TutorialData")]
public class TutorialData
{
    [XmlElement("MovementSequence")]
    public List<MovementSequence> MovementSequences;

    public static TutorialData Load()
    {
        if (DataManager.Instance.getTutorialStatus(TutorialSteps.GameTutorial))
        {
            return null;
        }

        var textFile = Resources.Load<TextAsset>("Tutorial");
        XmlSerializer serializer = new XmlSerializer(typeof(TutorialData));
        using (StringReader reader = new StringReader(textFile.text))
        {
            return serializer.Deserialize(reader) as TutorialData;
        }
    }
}
