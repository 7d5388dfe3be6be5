/*
 * King piece: after base setup it sets its type and the king tile search, and replaces the default
 * movement check with a king-specific one.
 */
using UnityEngine;
using DG.Tweening;

//=================================================================
//StartOn2023:킹기물 코드
//=================================================================
public class CharacterKing: Character
{
    protected override void Awake()
    {
        base.Awake();

        CharacterType = CharacterTypes.King;
        GetAvailableTiles = TileUtility.GetKingTiles;
        CheckMovementEligibility = TileUtility.KingCheckMovement;
    }
}
