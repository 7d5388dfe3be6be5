/*
 * Asset holding one skin's display name and its sprite list.
 */
using UnityEngine;


public class SkinSprite : ScriptableObject
{
    public string SkinName = "Skin name here";
    public Sprite[] SpriteList;
}
