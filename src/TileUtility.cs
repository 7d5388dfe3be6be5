/*
 * Computes candidate destination tiles for chess-style movement patterns and decides whether one
 * character may attack another. The tile finders start from the Tile at the character's
 * TilePosition, walk TileNeighbours directions, and keep only tiles that exist and report
 * passable; the sliding ones stop at the first tile holding a character but still include it. None
 * of the finders compare colours or piece types, so occupied tiles come back in the lists, while
 * the check methods below take a target and a mover and rule on colour and piece type.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileUtility
{
    /// <summary>
    /// Returns at most one tile per direction, one step away, over every enum value from N through
    /// NW; current is dereferenced without a check, so argFrom must stand on an existing tile.
    /// </summary>
    public static List<Tile> GetKingTiles(Character argFrom)
    {
        List<Tile> returnTiles = new List<Tile>();
        Tile current = Tile.GetTileAt(argFrom.TilePosition);

        Tile neighbour;
        for (TileNeighbours i = TileNeighbours.N; i <= TileNeighbours.NW; i++)
        {
            neighbour = current.GetTileNeighbour(i);
            if (neighbour != null && neighbour.GetTilePassability())
            {
                returnTiles.Add(neighbour);
            }
        }
        return returnTiles;
    }

    public static List<Tile> GetQueenTiles(Character argFrom)
    {
        List<Tile> returnTiles = new List<Tile>();
        Tile current = Tile.GetTileAt(argFrom.TilePosition);

        Tile neighbour;
        for (TileNeighbours i = TileNeighbours.N; i <= TileNeighbours.NW; i++)
        {
            neighbour = current.GetTileNeighbour(i);
            // Walks outward until the board edge, an impassable tile or an occupied tile; the
            // occupied tile is added before the break, so a blocker's square is a candidate but
            // nothing beyond it. Example: an empty tile, then a character two steps north, gives
            // two tiles in that direction.
            while (neighbour != null && neighbour.GetTilePassability())
            {
                returnTiles.Add(neighbour);
                if (Character.GetCharacterAt(neighbour.TilePosition) == null)
                {
                    neighbour = neighbour.GetTileNeighbour(i);
                }
                else
                {
                    break;
                }
            }
        }

        return returnTiles;
    }

    /// <summary>
    /// Tries the eight L-shaped offsets directly by coordinates, not through neighbours, so it
    /// needs no tile under argFrom; from (3,3) it tries
    /// (2,1),(4,1),(2,5),(4,5),(1,4),(1,2),(5,4),(5,2) and keeps those that exist and are passable.
    /// Anything in between is ignored.
    /// </summary>
    public static List<Tile> GetKnightTiles(Character argFrom)
    {
        List<Tile> returnTiles = new List<Tile>();
        Tile current;

        current = Tile.GetTileAt(new Vector2(argFrom.TilePosition.x - 1, argFrom.TilePosition.y - 2));
        if (current != null && current.GetTilePassability())
        {
            returnTiles.Add(current);
        }
        current = Tile.GetTileAt(new Vector2(argFrom.TilePosition.x + 1, argFrom.TilePosition.y - 2));
        if (current != null && current.GetTilePassability())
        {
            returnTiles.Add(current);
        }
        current = Tile.GetTileAt(new Vector2(argFrom.TilePosition.x - 1, argFrom.TilePosition.y + 2));
        if (current != null && current.GetTilePassability())
        {
            returnTiles.Add(current);
        }
        current = Tile.GetTileAt(new Vector2(argFrom.TilePosition.x + 1, argFrom.TilePosition.y + 2));
        if (current != null && current.GetTilePassability())
        {
            returnTiles.Add(current);
        }
        current = Tile.GetTileAt(new Vector2(argFrom.TilePosition.x - 2, argFrom.TilePosition.y + 1));
        if (current != null && current.GetTilePassability())
        {
            returnTiles.Add(current);
        }
        current = Tile.GetTileAt(new Vector2(argFrom.TilePosition.x - 2, argFrom.TilePosition.y - 1));
        if (current != null && current.GetTilePassability())
        {
            returnTiles.Add(current);
        }
        current = Tile.GetTileAt(new Vector2(argFrom.TilePosition.x + 2, argFrom.TilePosition.y + 1));
        if (current != null && current.GetTilePassability())
        {
            returnTiles.Add(current);
        }
        current = Tile.GetTileAt(new Vector2(argFrom.TilePosition.x + 2, argFrom.TilePosition.y - 1));
        if (current != null && current.GetTilePassability())
        {
            returnTiles.Add(current);
        }

        return returnTiles;
    }

    public static List<Tile> GetRookTiles(Character argFrom)
    {
        List<Tile> returnTiles = new List<Tile>();
        Tile current = Tile.GetTileAt(argFrom.TilePosition);

        Tile neighbour;

        // Same sliding walk as the queen, limited to enum values N through W; which directions
        // that covers follows the TileNeighbours declaration order.
        for (TileNeighbours i = TileNeighbours.N; i <= TileNeighbours.W; i++)
        {
            neighbour = current.GetTileNeighbour(i);
            while (neighbour != null && neighbour.GetTilePassability())
            {
                returnTiles.Add(neighbour);
                if (Character.GetCharacterAt(neighbour.TilePosition) == null)
                {
                    neighbour = neighbour.GetTileNeighbour(i);
                }
                else
                {
                    break;
                }
            }
        }

        return returnTiles;
    }

    public static List<Tile> GetBishopTiles(Character argFrom)
    {
        List<Tile> returnTiles = new List<Tile>();
        Tile current = Tile.GetTileAt(argFrom.TilePosition);

        Tile neighbour;
        // Same sliding walk over enum values NE through NW.
        for (TileNeighbours i = TileNeighbours.NE; i <= TileNeighbours.NW; i++)
        {
            neighbour = current.GetTileNeighbour(i);
            while (neighbour != null && neighbour.GetTilePassability())
            {
                returnTiles.Add(neighbour);
                if (Character.GetCharacterAt(neighbour.TilePosition) == null)
                {
                    neighbour = neighbour.GetTileNeighbour(i);
                }
                else
                {
                    break;
                }
            }
        }

        return returnTiles;
    }

    public static List<Tile> GetPawnTiles(Character argFrom)
    {
        List<Tile> returnTiles = new List<Tile>();
        Tile current = Tile.GetTileAt(argFrom.TilePosition);

        Tile neighbour;
        // Single steps over enum values NE through NW, the range the bishop slides along; occupied
        // tiles are included.
        for (TileNeighbours i = TileNeighbours.NE; i <= TileNeighbours.NW; i++)
        {
            neighbour = current.GetTileNeighbour(i);
            if (neighbour != null && neighbour.GetTilePassability())
            {
                returnTiles.Add(neighbour);
            }
        }

        return returnTiles;
    }

    //------Attack Validators------------

    public static bool DefaultCheckMovement(Character argTarget, Character argFrom)
    {
        // Every validator first requires different colours, or a mover whose colour is None, in
        // which case even same-coloured targets pass this gate; otherwise it returns false. Here
        // King, Queen and Pawn targets are refused and any other type passes: a rook meeting an
        // enemy knight gives true, an enemy queen false.
        if (argTarget.ColorType != argFrom.ColorType || argFrom.ColorType == ColorTypes.None)
        {
            if (argTarget.CharacterType == CharacterTypes.King || argTarget.CharacterType == CharacterTypes.Queen || argTarget.CharacterType == CharacterTypes.Pawn)
            {
                return false;
            }
            return true;
        }
        return false;
    }

    public static bool KingCheckMovement(Character argTarget, Character argFrom)
    {
        if (argTarget.ColorType != argFrom.ColorType || argFrom.ColorType == ColorTypes.None)
        {
            // Kings may take any opposing type except Pawn.
            if (argTarget.CharacterType != CharacterTypes.Pawn)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    public static bool QueenCheckMovement(Character argTarget, Character argFrom)
    {
        if (argTarget.ColorType != argFrom.ColorType || argFrom.ColorType == ColorTypes.None)
        {
            // Queens are refused against King and Pawn targets only.
            if (argTarget.CharacterType != CharacterTypes.King && argTarget.CharacterType != CharacterTypes.Pawn)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    public static bool PawnCheckMovement(Character argTarget, Character argFrom)
    {
        if (argTarget.ColorType != argFrom.ColorType || argFrom.ColorType == ColorTypes.None)
        {
            // Pawns may take anything but a King; a King becomes a valid target only when
            // GameManager reports a CharaCount of exactly 2.
            if (argTarget.CharacterType != CharacterTypes.King)
            {
                return true;
            }
            if (argTarget.CharacterType == CharacterTypes.King && GameManager.Instance.CharaCount == 2)
            {
                return true;
            }
        }
        return false;
    }
}
