/*
 * Bishop piece: after base setup it sets its type and the bishop tile search.
 */
using DG.Tweening;
using UnityEngine;

public class CharacterBishop : Character {
    protected override void Awake() {
        base.Awake();

        CharacterType = CharacterTypes.Bishop;
        GetAvailableTiles = TileUtility.GetBishopTiles;
    }
}
