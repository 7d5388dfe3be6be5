/*
 * Drives the game through Session host scripts to check hints: spending from
 * DataManager.Instance.HintLimit, the capture pairs kept in GameManager's private _hintLine,
 * refusals on a dead board or with no hints left, and that the private searchWinningLine leaves
 * the board, pieces and pool as they were. Private GameManager members are reached by reflection,
 * so a renamed field or method fails only when the test runs. Each test builds its own Session,
 * which resets the engine first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HintTests
{
    // Stage 1 plays the tutorial, so these use stage 2 (five pieces, four captures), opened as
    // after a clear of stage 1.
    private static Session OpenStageTwo()
    {
        Session session = new Session();
        // Written before Run, so the value is already in PlayerPrefs when the menu scene loads and
        // lists the stages.
        PlayerPrefs.SetString("KingsPloySSaveGame", "10");
        session.Run("wait 2;touch 100 100;release;call MoveScene.activateScene;wait 3;click Stage 2;wait 3");
        return session;
    }

    /// <summary>
    /// Reads a non-public instance field of the live GameManager.Instance by name and casts it to
    /// T. An unknown name gives a null FieldInfo and so a NullReferenceException, and a wrong T
    /// gives an InvalidCastException.
    /// </summary>
    private static T Field<T>(string argName)
    {
        return (T)typeof(GameManager).GetField(argName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameManager.Instance);
    }

    private static string Tap(Vector2 argTile)
    {
        // Ends with ';' so several taps can be joined into one script, as the capture loop does.
        // For example, (0, 2) becomes "tile 0 2;".
        return string.Format("tile {0} {1};", argTile.x, argTile.y);
    }

    [Fact]
    public void HintAfterHintClearsTheStage()
    {
        Session session = OpenStageTwo();
        // One hint per capture: each pass spends exactly one, so after pass i the count is 4 - i,
        // e.g. 3 after the first.
        DataManager.Instance.HintLimit = 4;

        for (int i = 1; i <= 4; i++) {
            session.Run("call GameManager.Hint;call GameManager.Hint");
            // The second tap shows the same capture again and spends nothing.
            Assert.Equal(4 - i, DataManager.Instance.HintLimit);
            // The first pair is the next capture: Key is the mover and Value the piece taken,
            // tapped in that order. The 1.5 s wait lets the move finish before the next hint is
            // asked for.
            KeyValuePair<Character, Character> capture = Field<List<KeyValuePair<Character, Character>>>("_hintLine")[0];
            session.Run(Tap(capture.Key.TilePosition) + Tap(capture.Value.TilePosition) + "wait 1.5");
        }

        Assert.True(Field<bool>("_isCleared"));
        session.AssertNoException();
    }

    [Fact]
    public void DeadBoardGivesNoLineAndSpendsNothing()
    {
        Session session = OpenStageTwo();
        // The rook at (0, 2) takes the knight at (0, 0): captures are left, a clear is not.
        string output = session.Run("tile 0 2;tile 0 0;wait 1.5;call GameManager.Hint;wait 0.5;texts");

        // Null, not an empty list, is what marks that no line was found.
        Assert.Null(Field<List<KeyValuePair<Character, Character>>>("_hintLine"));
        // The expected message is looked up by its text id, so the check follows the current
        // language.
        Assert.Contains(DataManager.Instance.TextList["TXT0650"], output);
        // A failed search must leave the count where it was.
        Assert.Equal(2, DataManager.Instance.HintLimit);
    }

    [Fact]
    public void NoHintLeftIsRefused()
    {
        Session session = OpenStageTwo();
        DataManager.Instance.HintLimit = 0;
        string output = session.Run("call GameManager.Hint;texts");

        Assert.Contains(DataManager.Instance.TextList["TXT0630"], output);
        // The refusal must come before any hint work marks itself done.
        Assert.False(Field<bool>("_hintProcessDone"));
    }

    [Fact]
    public void SearchLeavesTheBoardAsItWas()
    {
        // Pawn's Journey 2: two rooks, a star, and a pawn whose job the search changes.
        Session session = new Session();
        session.OpenStage(Modes.PawnsJourneyS, 2);
        // One move first, so the search starts from a position that play has already changed.
        session.Run("tile 3 0;tile 1 0;wait 1.5");
        GameManager manager = GameManager.Instance;
        MethodInfo search = typeof(GameManager).GetMethod("searchWinningLine", BindingFlags.NonPublic | BindingFlags.Instance);

        // Snapshot taken before the search. ToList copies each list, so the later checks compare
        // old contents with the live lists, not a list with itself.
        string state = manager.SaveState();
        List<Character> pieces = manager.CharaList.ToList();
        var looks = pieces.Select(argChara => (argChara.transform.position, argChara.Sprite.sprite, argChara.name)).ToList();
        List<Character> unused = Field<List<Character>>("_unusedCharacterPoolList").ToList();
        int count = manager.CharaCount;

        // Invoked with no arguments; a non-null result means a line was found, so the search
        // really ran through its moves.
        Assert.NotNull(search.Invoke(manager, null));
        Assert.Equal(state, manager.SaveState());
        Assert.Equal(pieces, manager.CharaList);
        // The same piece objects are checked for position, sprite and name, which catches a search
        // that reused or restyled a piece even if the list order came back right.
        Assert.Equal(looks, pieces.Select(argChara => (argChara.transform.position, argChara.Sprite.sprite, argChara.name)).ToList());
        Assert.Equal(unused, Field<List<Character>>("_unusedCharacterPoolList"));
        Assert.Equal(count, manager.CharaCount);
    }
}
