using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// What the pieces say in their balloons, read from Resources/Dialogue: one Character entry per
/// piece type, each with one Dialogue per DialogueContents value.
/// </summary>
[XmlRoot("DialogueData")]
public class DialogueData
{
    [XmlElement("Character")]
    public CharacterDialogue[] Characters;

    public static DialogueData Load()
    {
        var textFile = Resources.Load<TextAsset>("Dialogue");
        XmlSerializer serializer = new XmlSerializer(typeof(DialogueData));
        using (StringReader reader = new StringReader(textFile.text))
        {
            return serializer.Deserialize(reader) as DialogueData;
        }
    }

    public CharacterDialogue getDialogues(CharacterTypes argType)
    {
        return System.Array.Find(Characters, (argCharacter) => argCharacter.CharacterType == argType);
    }
}

public class CharacterDialogue
{
    [XmlAttribute("characterType")]
    public CharacterTypes CharacterType;

    [XmlElement("Dialogue")]
    public Dialogue[] Dialogues;

    public Dialogue getDialogue(DialogueContents argContent)
    {
        return System.Array.Find(Dialogues, (argDialogue) => argDialogue.DialogueType == argContent);
    }
}
