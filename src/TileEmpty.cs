using UnityEngine;

/// <summary>
/// Empty tile cannot be step
/// </summary>
public class TileEmpty : Tile
{
    protected override void Awake()
    {
        base.Awake();
        tileType = TileType.Empty;
        _passable = false;
    }
}
