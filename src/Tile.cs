using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Tile : MonoBehaviour
{
    //Identifies the position of the tile
    [HideInInspector]
    public Vector2 TilePosition;

    //Identifies the neighbour or the adjacent tile for the tile
    private Tile[] _neighbor = new Tile[8];

    //Identifies whether the tile is passable or does the effect needed for the character upon stepping on it
    [SerializeField]
    protected bool _passable;

    [SerializeField]
    protected TileType tileType;

    protected MeshRenderer _meshRenderer;

    public MeshRenderer Mesh {
        get {
            return _meshRenderer;
        }
    }

    protected virtual void Awake()
    {
        tileType = TileType.Normal;
        _meshRenderer = GetComponent<MeshRenderer>();
    }

    /// <summary>
    /// For portal moving
    /// </summary>
    protected virtual void Update()
    {

    }

    /// <summary>
    /// find the tile on the GameManager.Instance.TileDict
    /// </summary>
    /// <param name="argTilePosition"> the key for Dictionary </param>
    /// <returns> The tile the user found </returns>
    public static Tile GetTileAt(Vector2 argTilePosition)
    {
        Tile returningValue = null;
        if (GameManager.Instance.TileDict.ContainsKey(argTilePosition))
        {
            returningValue = GameManager.Instance.TileDict[argTilePosition];
        }

        return returningValue;
    }

    /// <summary>
    /// Getter for the type of the tile
    /// </summary>
    public TileType GetTileType()
    {
        return tileType;
    }

    /// <summary>
    /// Getter whether the tile is passable or not
    /// </summary>
    public bool GetTilePassability()
    {
        return _passable;
    }

    /// <summary>
    /// Setter whether the tile is passable or not
    /// </summary>
    public void SetTilePassability(bool argPassable)
    {
        _passable = argPassable;
    }


    /// <summary>
    /// Find all the adjacent tiles of the tile
    /// Index [0] is to find the upper tile
    /// Index [1] is to find the lower tile
    /// Index [2] is to find the right tile
    /// Index [3] is to find the left tile
    /// Index [4] is to find the right-top tile
    /// Index [5] is to find the left-top tile
    /// Index [6] is to find the right-bottom tile
    /// Index [7] is to find the left-bottom tile
    /// </summary>
    public void GenerateTileNeighbours()
    {
        _neighbor[0] = GetTileAt(new Vector2(TilePosition.x, TilePosition.y + 1));
        _neighbor[1] = GetTileAt(new Vector2(TilePosition.x, TilePosition.y - 1));
        _neighbor[2] = GetTileAt(new Vector2(TilePosition.x + 1, TilePosition.y));
        _neighbor[3] = GetTileAt(new Vector2(TilePosition.x - 1, TilePosition.y));
        _neighbor[4] = GetTileAt(new Vector2(TilePosition.x + 1, TilePosition.y + 1));
        _neighbor[5] = GetTileAt(new Vector2(TilePosition.x - 1, TilePosition.y + 1));
        _neighbor[6] = GetTileAt(new Vector2(TilePosition.x + 1, TilePosition.y - 1));
        _neighbor[7] = GetTileAt(new Vector2(TilePosition.x - 1, TilePosition.y - 1));
    }

    /// <summary>
    /// Getter for the tile's adjacent tile
    /// </summary>
    /// <param name="argTileNeighbor"> Identifies the wanted neighbour or adjacent tile</param>
    public Tile GetTileNeighbour(TileNeighbours argTileNeighbor)
    {
        return _neighbor[(int)argTileNeighbor];
    }

    /// <summary>
    /// Execute the tile effect
    /// </summary>
    public virtual void ExecuteTileEffect(Sequence argSeq, Character argOccupier)
    {

    }

    /// <summary>
    /// Excute the tile value for hint purposes
    /// </summary>
    public virtual void ExecuteTileEffectOnHint(Character argOccupier)
    {

    }

}
