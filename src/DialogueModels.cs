/*
 * Dialogue entries mapped from XML, each a situation type with interchangeable content lines.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
using TMPro;
using DG.Tweening;

public enum DialogueContents { Start, DoingGood, DoingBad, Won, Lose, DrawGame }

[System.Serializable]
public class Dialogue{
	[XmlAttribute("dialogueType")]
	public DialogueContents DialogueType;

	[XmlElement("Content")]
	public string[] Contents;

    public string getContent()
    {
        // Integer Range excludes the maximum, so any index from 0 to Length-1; an empty Contents
        // array throws.
        int random = UnityEngine.Random.Range(0, Contents.Length);
        return Contents[random];
    }
}
