/*
 * Queen piece: after base setup it sets its type and the queen tile search, and replaces the
 * default movement check with a queen-specific one.
 */
using DG.Tweening;
using UnityEngine;

//=================================================================
//StartOn2023:퀸기물 관련 코드
//=================================================================
public class CharacterQueen: Character
{
    protected override void Awake()
    {
        base.Awake();

        CharacterType = CharacterTypes.Queen;
        GetAvailableTiles = TileUtility.GetQueenTiles;
        CheckMovementEligibility = TileUtility.QueenCheckMovement;
    }
}
