/*
 * Plays real stages through Session host scripts and checks the capture rules: which piece may
 * take which, sliding blocked by the first piece, pawn job changes, portals, winning and losing,
 * undo and restart, the speech balloon and analytics log lines. Board state is compared as the
 * text Pieces builds from GameManager.Instance.CharaList. Rule checks build loose pieces from
 * prefabs with Piece and call Character methods on them directly. Lines reads the expected speech
 * from Dialogue.xml under Resources.Root.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayTests
{
    // Stage 1 of the first mode (a0010): Knight (0,3), Bishop (1,1), Rook (3,1), King (0,0). Its
    // tutorial is marked done, so the board takes any capture.
    private static Session OpenStageOne()
    {
        Session session = new Session();
        // Recorded before the script runs, so stage 1 opens without its tutorial.
        DataManager.Instance.addTutorialStatus(TutorialSteps.GameTutorial);
        session.Run("wait 2;touch 100 100;release;call MoveScene.activateScene;wait 3;click Stage 1;wait 2");
        return session;
    }

    private static string Pieces()
    {
        // Each entry is the type name followed directly by the position's ToString, in list order
        // and separated by spaces, e.g. "King(1.0, 1.0)".
        return string.Join(" ", GameManager.Instance.CharaList.Select(argChara => argChara.CharacterType + "" + argChara.TilePosition));
    }

    private static Character Piece(CharacterTypes argType, ColorTypes argColor)
    {
        // The prefab is loaded by the piece type's name, so each CharacterTypes value needs a
        // prefab of the same name.
        Character chara = (Object.Instantiate(Resources.Load("Prefabs/Characters/" + argType)) as GameObject).GetComponent<Character>();
        chara.InitializePiece(argColor);
        return chara;
    }

    [Fact]
    public void ChosenCapturesWinTheStageAndItsStar()
    {
        Session session = OpenStageOne();
        // All three captures land on (1,1): the Knight takes the Bishop, the Rook takes the
        // Knight, and the King takes the Rook, leaving only the King.
        session.Run("tile 0 3;tile 1 1;wait 1;tile 3 1;tile 1 1;wait 1;tile 0 0;tile 1 1;wait 3");

        Assert.Equal("King(1.0, 1.0)", Pieces());
        Assert.Equal(1, PlayerPrefs.GetInt("Star"));
        Assert.StartsWith("1", PlayerPrefs.GetString("KingsPloySSaveGame"));

        session.Run("call GameManager.BackToMenu;wait 3");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // Leaving a won stage returns to the menu with its stage list open.
        Assert.NotNull(GameObject.Find("Stage Select Menu"));
        session.AssertNoException();
    }

    [Fact]
    public void DeadEndShowsTheLosePopUpAndSavesThePlay()
    {
        Session session = OpenStageOne();
        // The King takes the Bishop first, which leaves no capture for anyone.
        string output = session.Run("tile 0 0;tile 1 1;wait 2;texts");

        Assert.Contains(DataManager.Instance.TextList["TXT0580"], output);
        Assert.Equal(0, GameManager.Instance.countPossibleMoves());
        // A lost play changes the first character of the stage save, which a win sets to "1".
        Assert.StartsWith("2", PlayerPrefs.GetString("KingsPloySSaveGame"));
        session.AssertNoException();
    }

    [Fact]
    public void UndoBringsBackTheLastPieceAndRestartTheStart()
    {
        Session session = OpenStageOne();
        string start = Pieces();
        session.Run("tile 0 3;tile 1 1;wait 1;tile 3 1;tile 1 1;wait 1");

        // Undo takes back only the last capture, the Rook taking the Knight, so the Knight returns
        // to (1,1) and the Rook to (3,1).
        session.Run("call GameManager.Undo;wait 1");
        Assert.Equal("Knight(1.0, 1.0) Rook(3.0, 1.0) King(0.0, 0.0)", Pieces());
        // The undo spent is taken off the allowance, leaving 2.
        Assert.Equal(2, DataManager.Instance.UndoLimit);

        session.Run("call GameManager.Restart;wait 1");
        // Restart rebuilds the starting layout and puts the piece count back to 4.
        Assert.Equal(start, Pieces());
        Assert.Equal(4, GameManager.Instance.CharaCount);
        session.AssertNoException();
    }

    [Fact]
    public void UndoIsRefusedWithNoneLeft()
    {
        Session session = OpenStageOne();
        DataManager.Instance.UndoLimit = 0;
        session.Run("tile 0 3;tile 1 1;wait 1");
        string board = Pieces();

        string output = session.Run("call GameManager.Undo;wait 1;texts");
        // With no undo left, the board stays as it was after the capture and the refusal text is
        // shown.
        Assert.Equal(board, Pieces());
        Assert.Contains(DataManager.Instance.TextList["TXT0620"], output);
    }

    [Fact]
    public void TouchOnAPieceThatMayNotBeTakenChangesNothing()
    {
        Session session = OpenStageOne();
        string start = Pieces();
        // The Bishop reaches the King on its diagonal but may not take it.
        session.Run("tile 1 1;tile 0 0;wait 1");
        Assert.Equal(start, Pieces());
    }

    [Fact]
    public void SlideStopsAtTheFirstPiece()
    {
        OpenStageOne();
        // The Rook at (3,1) looks left along row 1: the Bishop at (1,1) is within reach, and (0,1)
        // behind it is not.
        Character rook = Character.GetCharacterAt(new Vector2(3, 1));
        var reach = rook.GetAvailableTiles(rook).Select(argTile => argTile.TilePosition).ToList();
        Assert.Contains(new Vector2(1, 1), reach);
        Assert.DoesNotContain(new Vector2(0, 1), reach);
    }

    [Theory]
    [InlineData(CharacterTypes.Rook, ColorTypes.None, CharacterTypes.Bishop, ColorTypes.None, true)]
    [InlineData(CharacterTypes.Rook, ColorTypes.None, CharacterTypes.Queen, ColorTypes.None, false)]
    [InlineData(CharacterTypes.Rook, ColorTypes.White, CharacterTypes.Bishop, ColorTypes.White, false)]
    [InlineData(CharacterTypes.Rook, ColorTypes.White, CharacterTypes.Bishop, ColorTypes.Black, true)]
    [InlineData(CharacterTypes.King, ColorTypes.None, CharacterTypes.Queen, ColorTypes.None, true)]
    [InlineData(CharacterTypes.King, ColorTypes.None, CharacterTypes.Pawn, ColorTypes.None, false)]
    [InlineData(CharacterTypes.Queen, ColorTypes.None, CharacterTypes.Rook, ColorTypes.None, true)]
    [InlineData(CharacterTypes.Queen, ColorTypes.None, CharacterTypes.King, ColorTypes.None, false)]
    [InlineData(CharacterTypes.Pawn, ColorTypes.None, CharacterTypes.Queen, ColorTypes.None, true)]
    [InlineData(CharacterTypes.Star, ColorTypes.None, CharacterTypes.Rook, ColorTypes.None, false)]
    public void WhoMayTakeWhom(CharacterTypes argMover, ColorTypes argMoverColor, CharacterTypes argTarget, ColorTypes argTargetColor, bool argAllowed)
    {
        OpenStageOne();
        Character mover = Piece(argMover, argMoverColor), target = Piece(argTarget, argTargetColor);
        // Each row gives the mover, the target, their colors and whether the capture is allowed.
        // Two pieces of the same color may not take each other, while White may take Black.
        Assert.Equal(argAllowed, mover.CheckMovementEligibility(target, mover));
    }

    [Fact]
    public void PawnTakesTheKingOnlyAsTheLastCapture()
    {
        OpenStageOne();
        Character pawn = Piece(CharacterTypes.Pawn, ColorTypes.None), king = Piece(CharacterTypes.King, ColorTypes.None);
        // The count is set directly. With 3 pieces the King is refused; with 2 the capture would
        // be the last one and is allowed.
        GameManager.Instance.CharaCount = 3;
        Assert.False(pawn.CheckMovementEligibility(king, pawn));
        GameManager.Instance.CharaCount = 2;
        Assert.True(pawn.CheckMovementEligibility(king, pawn));
    }

    [Theory]
    [InlineData(CharacterTypes.Rook, PawnTypes.Rook, PawnTypes.Rook)]
    [InlineData(CharacterTypes.Knight, PawnTypes.Knight, PawnTypes.Knight)]
    [InlineData(CharacterTypes.Star, PawnTypes.Rook, PawnTypes.Rook)]
    [InlineData(CharacterTypes.King, PawnTypes.Queen, PawnTypes.Normal)]
    public void PawnTakesTheMovesOfThePieceItTakes(CharacterTypes argTarget, PawnTypes argBefore, PawnTypes argAfter)
    {
        OpenStageOne();
        CharacterPawn pawn = (CharacterPawn)Piece(CharacterTypes.Pawn, ColorTypes.None);
        // The job is set before the capture, so rows such as Star show a job kept when the piece
        // taken gives none.
        pawn.changeJob(argBefore);
        pawn.TrueEvent(Piece(argTarget, ColorTypes.None));

        Assert.Equal(argAfter, pawn.PawnType);
        // Each job is mapped to the tile function the pawn should now use; Normal is checked
        // against the King's tiles.
        GetTile expected = argAfter == PawnTypes.Rook ? TileUtility.GetRookTiles : argAfter == PawnTypes.Knight ? TileUtility.GetKnightTiles : TileUtility.GetKingTiles;
        // The delegates' Method are compared, so the pawn passes whenever it points at the same
        // static function.
        Assert.Equal(expected.Method, pawn.GetAvailableTiles.Method);
    }

    [Fact]
    public void PawnJourneyPawnTakesTheQueensMovesThroughTheBoard()
    {
        // Pawn's Journey L 1 (d0010): the pawn takes the Queen, then a Rook four tiles away on
        // the diagonal, which only the Queen's moves reach.
        Session session = new Session();
        session.OpenStage(Modes.PawnsJourneyL, 1);
        session.Run("tile 3 2;tile 3 0;wait 1;tile 3 0;tile 4 0;wait 1;tile 4 0;tile 4 4;wait 1;tile 4 5;tile 4 4;wait 2;tile 4 4;tile 0 0;wait 2");

        // The stage's key piece is the pawn, read back after the final capture.
        CharacterPawn pawn = (CharacterPawn)Character.GetKeyCharacter();
        Assert.Equal(new Vector2(0, 0), pawn.TilePosition);
        // The pawn's last capture was a Rook, so it keeps the Rook's moves.
        Assert.Equal(PawnTypes.Rook, pawn.PawnType);
        session.AssertNoException();
    }

    [Fact]
    public void PortalSendsTheMoverToItsPair()
    {
        // Portal S 1 (g0010): the Bishop at (1,3) stands on portal 1, whose pair is (3,2).
        Session session = new Session();
        session.OpenStage(Modes.PortalS, 1);
        session.Run("tile 1 2;tile 0 2;wait 1;tile 0 2;tile 1 3;wait 1");

        // Both the world position and the tile index are checked, so a move that updates only one
        // of them fails.
        Assert.Equal(new Vector3(3, 0.3f, 1.6f), Character.GetKing().transform.position);
        Assert.Equal(new Vector2(3, 2), Character.GetKing().TilePosition);
        session.AssertNoException();
    }

    // The lines that Dialogue.xml gives a piece for a moment.
    private static string[] Lines(CharacterTypes argType, DialogueContents argContent)
    {
        // The file is read on every call. Character elements are matched by characterType and
        // Dialogue elements by dialogueType, each against the enum's name, and the Content texts
        // are returned. With no match the array is empty, so Assert.Contains fails.
        return XDocument.Load(Path.Combine(Resources.Root, "Dialogue.xml")).Descendants("Character")
            .Where(argChara => (string)argChara.Attribute("characterType") == argType.ToString()).Elements("Dialogue")
            .Where(argDialogue => (string)argDialogue.Attribute("dialogueType") == argContent.ToString()).Elements("Content")
            .Select(argLine => argLine.Value).ToArray();
    }

    [Fact]
    public void BalloonSaysTheKeysStartLineThenTheMoversDoingGoodLine()
    {
        Session session = OpenStageOne();
        TMPro.TextMeshProUGUI balloon = Object.FindObjectOfType<BalloonBehaviour>().GetComponentInChildren<TMPro.TextMeshProUGUI>();
        // At the start the balloon shows one of the King's start lines.
        Assert.Contains(balloon.text, Lines(CharacterTypes.King, DialogueContents.Start));

        // the Knight takes the Bishop, and the Rook still has a capture
        session.Run("tile 0 3;tile 1 1;wait 1");
        Assert.Contains(balloon.text, Lines(CharacterTypes.Knight, DialogueContents.DoingGood));
        session.AssertNoException();
    }

    [Fact]
    public void AStageLogsItsEventWithTheStarAndTheUndos()
    {
        Session session = OpenStageOne();
        // Capture, undo, then the full winning line, so the win's analytics line reports one undo
        // and a star; Duration may be any whole number.
        session.Run("tile 0 3;tile 1 1;wait 1;call GameManager.Undo;wait 1;tile 0 3;tile 1 1;wait 1;tile 3 1;tile 1 1;wait 1;tile 0 0;tile 1 1;wait 3");
        Assert.Matches(new Regex("Analytics: MODE00 ModeID=MODE00 StageID=STAGE001 Get_star=Yes Duration=[0-9]+ Undo_Count=1 "), session.Log.ToString());

        // a lost stage, left for the menu
        session.Run("call GameManager.BackToMenu;wait 3;click Stage 1;wait 2;tile 0 0;tile 1 1;wait 2;call GameManager.BackToMenu;wait 1");
        Assert.Matches(new Regex("Analytics: MODE00 ModeID=MODE00 StageID=STAGE001 Get_star=No "), session.Log.ToString());
        session.AssertNoException();
    }
}
