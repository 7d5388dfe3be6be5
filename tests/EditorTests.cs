/*
 * Builds levels in the level editor through Session scripts, then checks what submitting, test
 * play, publishing and the creator list do. Tests that need the web server start one with
 * Session.StartServer on a temp JSON file, point StandIn at its port, and kill the process and
 * delete the file in finally, even when an assert fails. The server's file is read back to check
 * what was stored, such as a published level's masked text or a new rating. Other tests reach
 * private state by reflection: the active camera, to turn a tile into a screen point, and the
 * filter's word list, to add a word.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class EditorTests
{
    // A player with every mode unlocked, in the editor of argMode.
    private static Session OpenEditor(string argMode, Action argSettings = null)
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // Same tab-separated key, type, value format as the tests' PlayerPrefs file, with 511
        // being the nine lowest bits set.
        File.WriteAllText(Path.Combine(folder, "PlayerPrefs.txt"), "UnlockedMode\ti\t511\n");
        Session session = new Session(folder);
        // The settings callback runs after the Session is made and before its first script.
        argSettings?.Invoke();
        session.Run("wait 2;touch 100 100;release;call MoveScene.activateScene;wait 3;click Creator Stage Button;wait 1;call MenuManager.Editor " + argMode + ";wait 3");
        return session;
    }

    [Fact]
    public void BuiltTestedLevelIsPublishedMasked()
    {
        string file = Path.Combine(Path.GetTempPath(), "stages-" + Guid.NewGuid().ToString("N") + ".json");
        // The port the server listens on comes back through the out argument.
        Process server = Session.StartServer(file, out int port);
        try {
            Session session = OpenEditor("WorldsGapS", () =>
            {
                StandIn.ServerUrl = "http://127.0.0.1:" + port;
                StandIn.LocalPlayer = "Tester";
            });
            // King (0,0), Bishop (1,1), Rook (0,2), an empty tile (3,3): the King takes the Bishop, then the Rook.
            session.Run("press King;drag 0 0;press Bishop;drag 1 1;press Rook;drag 0 2;press Tile Empty;drag 3 3");
            // Submit with Yes starts a test play of the new level, which the next script then
            // clears.
            session.Run("call GameManager.Submit;wait 0.5;call GameManager.Yes;wait 1");
            session.Run("tile 0 0;tile 1 1;wait 1;tile 1 1;tile 0 2;wait 3");
            // The level name holds a word the filter masks, so the stored text has to show it
            // masked.
            string output = session.Run("call GameManager.Publish CrapCastle;wait 1;texts");

            Assert.Contains(DataManager.Instance.TextList["TXT1470"], output);
            JsonElement stage = JsonDocument.Parse(File.ReadAllText(file)).RootElement[0];
            Assert.Equal(4, stage.GetProperty("Mode").GetInt32());
            // The stored text starts with the masked name, a 4 and the mode 4, then the board rows
            // from y=3 down to y=0: the empty tile marker "_XX" at x=3, then the Rook at x=0, the
            // Bishop at x=1 and the King at x=0.
            Assert.StartsWith("C**pCastle,4,4,Tester,,,,,/\n,,,_XX,,,,,/\nR,,,,,,,,/\n,B,,,,,,,/\nK,,,,,,,,/\n", stage.GetProperty("Text").GetString());
            session.AssertNoException();
        } finally {
            // Kill(true) also ends any processes the server started.
            server.Kill(true);
            File.Delete(file);
        }
    }

    [Fact]
    public void CreatorRecordIsReadBack()
    {
        // The Session is created only for the game state it sets up; no script runs.
        new Session();
        CreatorStageData stage = new CreatorStageData();
        // Rows run from y=3 downward, so "_P1" puts portal P1 on (3,3), "R" puts a Rook on (0,2),
        // and "K,RP1" puts the King on (0,0) and a Rook on portal P1 at (1,0). The expected piece
        // order, Rook, King, Rook, is the reading order.
        stage.SerializeStageData("r3p3s5k0,6,g1,7,2\nGate,4,6,Tester,,,,,/\n,,,_P1,,,,,/\nR,,,,,,,,/\n,,,,,,,,/\nK,RP1,,,,,,,/\n,,,,,,,,/\n,,,,,,,,/\n,,,,,,,,/\n,,,,,,,,/\n/,/,/,/,/,/,/,/,/");

        Assert.Equal("r3p3s5k0", stage.ID);
        Assert.Equal(Modes.PortalS, ((StageData)stage).StageMode);
        Assert.Equal((7, 2), (stage.Likes, stage.Dislikes));
        Assert.Equal("Gate", stage.StageName);
        Assert.Equal(new[] { CharacterTypes.Rook, CharacterTypes.King, CharacterTypes.Rook }, stage.DataCharacter);
        Assert.Equal(new[] { new Vector2(0, 2), new Vector2(0, 0), new Vector2(1, 0) }, stage.DataCharacterPosition);
        Assert.Equal("P1", stage.DataTile[new Vector2(3, 3)]);
        Assert.Equal("P1", stage.DataTile[new Vector2(1, 0)]);
    }

    [Fact]
    public void SubmitRefusesUnpairedAndFullPortals()
    {
        Session session = OpenEditor("PortalS");
        // A single portal has no pair, so Submit shows TXT1450.
        string output = session.Run("press King;drag 0 0;press Tile Portal;drag 2 2;call GameManager.Submit;texts");
        Assert.Contains(DataManager.Instance.TextList["TXT1450"], output);

        // Both ends of the pair taken.
        output = session.Run("press Tile Portal;drag 3 3;press Rook;drag 2 2;press Bishop;drag 3 3;call GameManager.Submit;texts");
        Assert.Contains(DataManager.Instance.TextList["TXT1460"], output);
        Assert.DoesNotContain(DataManager.Instance.TextList["TXT1350"], output);
        session.AssertNoException();
    }

    [Fact]
    public void PieceLiftsAfterATestPlay()
    {
        Session session = OpenEditor("KingsPloyS");
        session.Run("press King;drag 0 0;press Rook;drag 1 1;call GameManager.Submit;wait 0.5;call GameManager.Yes;wait 1;call GameManager.CancelTest;wait 2");

        // A held touch on the Rook's tile, moved onto (2,2).
        Camera camera = (Camera)typeof(GameManager).GetField("_activeCamera", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameManager.Instance);
        Vector3 at = camera.WorldToScreenPoint(new Vector3(1, 0, 1));
        // The touch is held for 0.1 s before the drag, so the piece is lifted rather than tapped.
        session.Run(string.Format("touch {0} {1};wait 0.1;drag 2 2", at.x, at.y));

        Assert.Equal(new Vector2(2, 2), Character.GetCharacterAt(new Vector2(2, 2))?.TilePosition);
        Assert.Null(Character.GetCharacterAt(new Vector2(1, 1)));
        session.AssertNoException();
    }

    [Fact]
    public async Task TheNameFilterGoesOnPastATwoLetterWordInCapitals()
    {
        new Session();
        ProfanityFilter filter = ProfanityFilter.Instance;
        ((List<string>)typeof(ProfanityFilter).GetField("_wordList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(filter)).Add("FU");
        // a two-letter word keeps its first and last letters, so it is its own token
        Task<string> masked = Task.Run(() => filter.FilterWord("FU Crap Hill"));
        // The filter runs on the thread pool and races a 5-second delay, so a filter that never
        // returns fails this assert instead of hanging the test run.
        Assert.Same(masked, await Task.WhenAny(masked, Task.Delay(5000)));
        Assert.Equal("FU C**p Hill", await masked);
    }

    [Fact]
    public void PublishNeedsAClearableLevelAndASignedInPlayer()
    {
        Session session = OpenEditor("KingsPloyS");
        // Neither piece reaches the other: no line clears it.
        string output = session.Run("press King;drag 0 0;press Rook;drag 2 2;call GameManager.Submit;wait 0.5;call GameManager.No;wait 0.5;call GameManager.Publish Nope;texts");
        Assert.Contains(DataManager.Instance.TextList["TXT1390"], output);

        // The King takes a Bishop, then the Rook: clearable, but nobody is signed in.
        output = session.Run("press Bishop;drag 1 1;call GameManager.Submit;wait 0.5;call GameManager.No;wait 0.5;call GameManager.Publish Mine;wait 1;texts");
        Assert.Contains(DataManager.Instance.TextList["TXT1490"], output);
        session.AssertNoException();
    }

    [Fact]
    public void CreatorListShowsTheServersLevelsAndALikeReachesIt()
    {
        // Hill: King (0,0), Bishop (1,1), Rook (0,2), liked twice and disliked once; Dale: King and Bishop.
        string file = Path.Combine(Path.GetTempPath(), "stages-" + Guid.NewGuid().ToString("N") + ".json");
        string rows = ",,,,,,,,/\n,,,,,,,,/\n,,,,,,,,/\n,,,,,,,,/\n/,/,/,/,/,/,/,/,/";
        // Ratings map player ids to 1 for a like and 0 for a dislike, so the first level should be
        // listed as (2/1) and the second, which has none, as (0/0).
        File.WriteAllText(file, JsonSerializer.Serialize(new object[] {
            new { ID = "r2b2k0", Mode = 0, Author = "g1", Text = "Hill,4,0,Ann,,,,,/\n,,,,,,,,/\nR,,,,,,,,/\n,B,,,,,,,/\nK,,,,,,,,/\n" + rows,
                Ratings = new { g7 = 1, g8 = 1, g9 = 0 } },
            new { ID = "b2k0", Mode = 0, Author = "g2", Text = "Dale,4,0,Bob,,,,,/\n,,,,,,,,/\n,,,,,,,,/\n,B,,,,,,,/\nK,,,,,,,,/\n" + rows },
        }));
        Process server = Session.StartServer(file, out int port);
        try {
            Session session = new Session();
            StandIn.ServerUrl = "http://127.0.0.1:" + port;
            StandIn.LocalPlayer = "Tester";
            string output = session.Run("wait 2;touch 100 100;release;call MoveScene.activateScene;wait 3;click Creator Stage Button;wait 1;call MenuManager.CreatorStageLevel;wait 3;texts");
            Assert.Contains("Title: Hill", output);
            Assert.Contains("Ann (2/1)", output);
            Assert.Contains("Title: Dale", output);
            Assert.Contains("Bob (0/0)", output);

            // Clicks the first listed level and clears it, which should bring up the TXT1520
            // prompt.
            output = session.Run("click 1. Hill;wait 3;tile 0 0;tile 1 1;wait 1;tile 1 1;tile 0 2;wait 3;texts");
            Assert.Contains(DataManager.Instance.TextList["TXT1520"], output);
            session.Run("call GameManager.Yes;wait 3");
            JsonElement ratings = JsonDocument.Parse(File.ReadAllText(file)).RootElement[0].GetProperty("Ratings");
            // Answering Yes stores a like of 1 under the signed-in player's id in the server's
            // file.
            Assert.Equal(1, ratings.GetProperty(GoogleAPIManager.Instance.PlayerID).GetInt32());
            session.AssertNoException();
        } finally {
            server.Kill(true);
            File.Delete(file);
        }
    }
}
