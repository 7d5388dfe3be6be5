/*
 * Holds one stage: header fields, three parallel lists describing pieces, and a map from board
 * position to a two-character special-tile code. SerializeStageData parses the comma-and-newline
 * text into these collections, DeserializeStage writes them back out while consuming them, and
 * EditorStageToStageData fills them from GameManager's editor state. DeserializeStage checks only
 * the first remaining piece against each square, so the lists must be in its scan order.
 * CurrentStageID builds a short key from the pieces, while CopyData and Clear duplicate or empty
 * the contents.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using UnityEngine.Networking;


[System.Serializable]
public class StageData
{
    public string StageName;
    public string StageAuthor;
    public int StageSize;

    public Modes StageMode;

    /// <summary>
    /// Index-aligned with DataCharacterPosition and DataColor: entry i of each list describes the
    /// same piece.
    /// </summary>
    public List<CharacterTypes> DataCharacter;
    public List<Vector2> DataCharacterPosition;
    public List<ColorTypes> DataColor;
    /// <summary>
    /// Values are two-character codes, such as XX for an empty tile or P1, P2 for portal pairs.
    /// </summary>
    public Dictionary<Vector2, string> DataTile;

    public StageData()
    {
        DataCharacter = new List<CharacterTypes>();
        DataCharacterPosition = new List<Vector2>();
        DataColor = new List<ColorTypes>();
        DataTile = new Dictionary<Vector2, string>();
    }

    /// <summary>
    /// 주어진 데이터를 토대로 스테이지 데이터를 설정합니다.
    /// </summary>
    /// <param name="argData">설정할 스테이지 데이터.</param>
    public virtual void SerializeStageData(string argData)
    {
        string[] data = argData.Split('\n');
        string[] head = data[0].Split(',');

        StageName = head[0];
        // int.Parse throws a FormatException if the size or mode field is not a number.
        StageSize = int.Parse(head[1]);
        StageMode = (Modes)int.Parse(head[2]);
        StageAuthor = head[3];

        DataCharacter.Clear();
        DataCharacterPosition.Clear();
        DataColor.Clear();
        DataTile.Clear();
        for (int line = 1; line < data.Length - 1; line++)
        {
            string[] tiles = data[line].Split(',');
            for (int tile = 0; tile < tiles.Length - 1; tile++)
            {
                int index = 0;
                Vector2 tilePos = new Vector2(tile, StageSize - line);
                if (tiles[tile] != string.Empty)
                {
                    // The first character is an optional color: L or D adds white or black and
                    // advances past it; _ adds no color and does not advance; any other character
                    // adds None without advancing, so it is read again below as the piece.
                    switch (tiles[tile].Substring(index, 1))
                    {
                        case "_":
                            break;
                        case "L":
                            DataColor.Add(ColorTypes.White);
                            index++;
                            break;
                        case "D":
                            DataColor.Add(ColorTypes.Black);
                            index++;
                            break;
                        default:
                            DataColor.Add(ColorTypes.None);
                            break;
                    }
                    switch (tiles[tile].Substring(index, 1))
                    {
                        case "P":
                            DataCharacter.Add(CharacterTypes.Pawn);
                            DataCharacterPosition.Add(tilePos);
                            break;
                        case "B":
                            DataCharacter.Add(CharacterTypes.Bishop);
                            DataCharacterPosition.Add(tilePos);
                            break;
                        case "N":
                            DataCharacter.Add(CharacterTypes.Knight);
                            DataCharacterPosition.Add(tilePos);
                            break;
                        case "R":
                            DataCharacter.Add(CharacterTypes.Rook);
                            DataCharacterPosition.Add(tilePos);
                            break;
                        case "Q":
                            DataCharacter.Add(CharacterTypes.Queen);
                            DataCharacterPosition.Add(tilePos);
                            break;
                        case "K":
                            DataCharacter.Add(CharacterTypes.King);
                            DataCharacterPosition.Add(tilePos);
                            break;
                        case "*":
                            DataCharacter.Add(CharacterTypes.Star);
                            DataCharacterPosition.Add(tilePos);
                            break;
                        case "_":
                            break;
                    }
                    index++;
                    // A cell longer than two characters carries a tile code right after the color
                    // and piece; "LKP1" adds a white king plus code P1, and "_P1" adds only code
                    // P1, because _ is read twice and then skipped.
                    if (tiles[tile].Length > 2)
                    {
                        DataTile.Add(tilePos, tiles[tile].Substring(index, 2));
                    }
                }
            }
        }
    }

    /// <summary>
    /// 에디터의 현재 상태를 토대로 값을 재설정합니다.
    /// </summary>
    public void EditorStageToStageData()
    {
        // Starts empty, and GameManager's character list is sorted before it is copied into the
        // three parallel lists.
        Clear();
        GameManager.Instance.SortCharacterList();
        for (int i = 0; i < GameManager.Instance.CharaList.Count; i++)
        {
            DataCharacter.Add(GameManager.Instance.CharaList[i].CharacterType);
            DataCharacterPosition.Add(GameManager.Instance.CharaList[i].TilePosition);
            DataColor.Add(GameManager.Instance.CharaList[i].ColorType);
        }
        foreach (KeyValuePair<Vector2, Tile> pair in GameManager.Instance.TileDict)
        {
            switch (pair.Value.GetTileType())
            {
                case TileType.Empty:
                    // Empty tiles are stored with the code XX.
                    DataTile.Add(pair.Key, "XX");
                    break;
                case TileType.Portal:
                    // Portals are stored in pairs: the first tile of a pair seen gives both it and
                    // its partner the same code, and the ContainsKey check then skips the partner.
                    if (!DataTile.ContainsKey(pair.Key))
                    {
                        TilePortal target = pair.Value as TilePortal;
                        int count = 0;
                        string pid = string.Empty;
                        // Picks the lowest unused P number; with P1 and P2 taken, count reaches 3
                        // and the pair gets P3.
                        do
                        {
                            count++;
                            pid = string.Format("P{0}", count);
                        } while (DataTile.ContainsValue(pid));
                        DataTile.Add(pair.Key, pid);
                        DataTile.Add(target.GetPair(), pid);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// 현재 스테이지를 문자열로 바꾸어 반환합니다.
    /// </summary>
    /// <returns>변환된 문자열</returns>
    public virtual string DeserializeStage(string argTitle = "Untitled")
    {
        // The header is written as eight comma-terminated fields with only the first four filled,
        // then "/" and a newline; e.g. "Untitled,8,mode,name,,,,,/".
        StringBuilder builder = new StringBuilder();

        List<string> data = new List<string>();
        data.Add(argTitle);
        data.Add(StageSize.ToString());
        data.Add(((int)DataManager.Instance.EditorStageMode).ToString());
        data.Add(GoogleAPIManager.Instance.PlayerName);
        for (int i = 0; i < 8; i++)
        {
            if (i < data.Count)
            {
                builder.Append(data[i]);
            }
            builder.Append(",");
        }
        builder.Append("/\n");
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                // Always scans an 8 by 8 grid from the top row down; with StageSize 8, row i 0 is
                // y 7 and row i 7 is y 0, and column j is x.
                Vector2 tilePos = new Vector2(j, StageSize - (i + 1));
                //if character data left and matches with current position
                if (DataCharacter.Count != 0 && DataCharacterPosition[0] == tilePos)
                {
                    // A matched piece is removed from all three lists, so this call consumes the
                    // data it writes; a color of None writes no letter.
                    switch (DataColor[0])
                    {
                        case ColorTypes.Black:
                            builder.Append("D");
                            break;
                        case ColorTypes.White:
                            builder.Append("L");
                            break;
                    }
                    switch (DataCharacter[0])
                    {
                        case CharacterTypes.King:
                            builder.Append("K");
                            break;
                        case CharacterTypes.Queen:
                            builder.Append("Q");
                            break;
                        case CharacterTypes.Bishop:
                            builder.Append("B");
                            break;
                        case CharacterTypes.Knight:
                            builder.Append("N");
                            break;
                        case CharacterTypes.Rook:
                            builder.Append("R");
                            break;
                        case CharacterTypes.Pawn:
                            builder.Append("P");
                            break;
                        case CharacterTypes.Star:
                            builder.Append("*");
                            break;
                    }
                    DataCharacter.Remove(DataCharacter[0]);
                    DataCharacterPosition.Remove(DataCharacterPosition[0]);
                    DataColor.Remove(DataColor[0]);
                }
                //if the tile is special tile or just set the tile to be empty
                if (DataTile.Count != 0 && DataTile.ContainsKey(tilePos))
                {
                    // When GetCharacterAt returns null, a _ is written before the code, which the
                    // parser reads as no color and no piece.
                    if (Character.GetCharacterAt(tilePos) == null)
                    {
                        builder.Append("_");
                    }
                    builder.Append(DataTile[tilePos]);
                    DataTile.Remove(tilePos);
                }
                builder.Append(",");
            }
            builder.Append("/\n");
        }
        // A closing row of slash fields follows the eight board rows; the parser drops this last
        // line.
        builder.Append("/,/,/,/,/,/,/,/,/");
        return builder.ToString();
    }

    /// <summary>
    /// 현재 데이터를 이용해 스테이지 ID를 생성합니다.
    /// </summary>
    public string CurrentStageID
    {
        get { return generateStageID(); }
    }
    private string generateStageID()
    {
        // Each piece adds its color letter (l or d), its piece letter and x + y as an integer; a
        // white king at (4,0) gives "lk4". DataColor and DataCharacterPosition are indexed
        // alongside DataCharacter, so they must be at least as long.
        StringBuilder idBuilder = new StringBuilder();


        if (DataCharacter.Count > 0)
        {
            for (int i = 0; i < DataCharacter.Count; i++)
            {
                switch (DataColor[i])
                {
                    case ColorTypes.White:
                        idBuilder.Append("l");
                        break;
                    case ColorTypes.Black:
                        idBuilder.Append("d");
                        break;
                }
                switch (DataCharacter[i])
                {
                    case CharacterTypes.King:
                        idBuilder.Append("k");
                        break;
                    case CharacterTypes.Queen:
                        idBuilder.Append("q");
                        break;
                    case CharacterTypes.Bishop:
                        idBuilder.Append("b");
                        break;
                    case CharacterTypes.Knight:
                        idBuilder.Append("n");
                        break;
                    case CharacterTypes.Rook:
                        idBuilder.Append("r");
                        break;
                    case CharacterTypes.Pawn:
                        idBuilder.Append("p");
                        break;
                    case CharacterTypes.Star:
                        idBuilder.Append("s");
                        break;
                }
                int idInt = (int)(DataCharacterPosition[i].x + DataCharacterPosition[i].y);
                idBuilder.Append(idInt.ToString());
            }
        }

        return idBuilder.ToString(); ;
    }

    static Dictionary<string, int> appearanceCounts;
    /// <summary>
    /// Clears this stage, then copies the header fields and collection contents into its own lists
    /// and dictionary, so later edits to either stage's collections leave the other unchanged.
    /// </summary>
    public void CopyData(StageData argTargetData)
    {
        Clear();

        StageName = argTargetData.StageName;
        StageAuthor = argTargetData.StageAuthor;
        StageMode = argTargetData.StageMode;
        StageSize = argTargetData.StageSize;

        DataCharacter.AddRange(argTargetData.DataCharacter);
        DataCharacterPosition.AddRange(argTargetData.DataCharacterPosition);

        DataColor.AddRange(argTargetData.DataColor);

        foreach (KeyValuePair<Vector2, string> pair in argTargetData.DataTile)
        {
            DataTile.Add(pair.Key, pair.Value);
        }
    }
    /// <summary>
    /// Empties the three lists and the tile map but leaves name, author, size and mode unchanged.
    /// </summary>
    public void Clear()
    {
        DataCharacter.Clear();
        DataCharacterPosition.Clear();
        DataColor.Clear();
        DataTile.Clear();
    }
}
