/*
 * Knight piece: after base setup it sets its type and the knight tile search, and keeps the
 * default movement check from the base class.
 */
using DG.Tweening;
using UnityEngine;

//=================================================================
//StartOn2023:나이트 기물 코드
//=================================================================
public class CharacterKnight: Character
{
    protected override void Awake()
    {
        base.Awake();

        CharacterType = CharacterTypes.Knight;
        GetAvailableTiles = TileUtility.GetKnightTiles;
    }
}
