/*
 * Rook piece: after base setup it sets its type and the rook tile search, and keeps the default
 * movement check.
 */
using DG.Tweening;
using UnityEngine;

//=================================================================
//StartOn2023:룩 기물 코드
//=================================================================
public class CharacterRook: Character
{
    protected override void Awake()
    {
        base.Awake();

        CharacterType = CharacterTypes.Rook;
        GetAvailableTiles = TileUtility.GetRookTiles;
    }
}
