/*
 * Plays the game through Session scripts and checks what the daily puzzle, the paid chance offer,
 * the tutorial and quitting leave behind in PlayerPrefs, on the board, in the shown texts and in
 * the log. Each script is a semicolon-separated list of commands, and every test begins with Menu
 * to reach the main menu. A test either starts a Session with no folder, or on a fresh folder
 * whose PlayerPrefs file is written first. The asserts read global state such as PlayerPrefs,
 * GameManager.Instance and DataManager.Instance as soon as Run returns, so each check belongs
 * after the script it follows.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class DailyTests
{
    /// <summary>
    /// Touches and releases at (100,100), calls MoveScene.activateScene directly, then waits for
    /// the next scene. Every other script here starts from the end of this one.
    /// </summary>
    private const string Menu = "wait 2;touch 100 100;release;call MoveScene.activateScene;wait 3";
    /// <summary>
    /// Clicks the daily button and confirms the prompt with MenuManager.Yes.
    /// </summary>
    private const string OpenDaily = Menu + ";click Daily Button;wait 1;call MenuManager.Yes;wait 2";
    // j0020, the daily puzzle of 2030-01-15, played to its clear.
    private const string ClearDaily = "tile 2 4;tile 3 4;tile 3 4;tile 3 2;tile 3 2;tile 0 2;tile 1 3;tile 0 2;tile 0 2;tile 1 1;wait 2";
    // Stage 1 of the first mode: Knight takes Bishop, Rook takes Knight, King takes Rook.
    private const string ClearStageOne = Menu + ";click Stage 1;wait 2;tile 0 3;tile 1 1;tile 3 1;tile 1 1;tile 0 0;tile 1 1;wait 2";
    /// <summary>
    /// Ends with texts, so Run returns the screen's texts and the tests can search them for the
    /// star message or the mode name.
    /// </summary>
    private const string BackToMenu = "call GameManager.BackToMenu;wait 3;texts";

    // A data folder whose PlayerPrefs hold these "key, type, value" lines.
    private static string dataFolder(params string[] argPrefs)
    {
        // A new Guid names the folder, so no test reads prefs another test wrote.
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // Each entry becomes one tab-separated line, so "Star, i, 3" is written as "Star\ti\t3".
        File.WriteAllLines(Path.Combine(folder, "PlayerPrefs.txt"), Array.ConvertAll(argPrefs, p => p.Replace(", ", "\t")));
        return folder;
    }

    [Fact]
    public void DailyOfADateIsTheSameAllDayAndGivesItsStarOnce()
    {
        // DailyData holds a date and a flag, and the puzzle (and so the King's start tile) is
        // expected to follow the date alone.
        string folder = dataFolder("DailyData, s, 01/15/2030/False");
        Session session = new Session(folder);
        session.Run(OpenDaily);
        Assert.Equal(new Vector2(1, 3), Character.GetKing().TilePosition);
        session.Run(ClearDaily);
        Assert.Equal(1, PlayerPrefs.GetInt("Star"));
        Assert.Equal(1, PlayerPrefs.GetInt("DailyCount"));
        Assert.Contains("You got 1 star(s) from the daily puzzle.", session.Run(BackToMenu));
        session.AssertNoException();

        // A second session on the same folder and date gets the same puzzle, but clearing it again
        // leaves Star and DailyCount at 1 and shows no congratulations.
        session = new Session(folder);
        session.Run(OpenDaily);
        Assert.Equal(new Vector2(1, 3), Character.GetKing().TilePosition);
        session.Run(ClearDaily);
        Assert.Equal(1, PlayerPrefs.GetInt("Star"));
        Assert.Equal(1, PlayerPrefs.GetInt("DailyCount"));
        Assert.DoesNotContain("Congratulations!", session.Run(BackToMenu));

        // Moving DailyData on by a day before the third session opens a different puzzle, whose
        // King starts at (3,4).
        PlayerPrefs.SetString("DailyData", "01/16/2030/False");
        session = new Session(folder);
        session.Run(OpenDaily);
        Assert.Equal(new Vector2(3, 4), Character.GetKing().TilePosition);
        session.AssertNoException();
    }

    [Fact]
    public void DailyRefusesUndoAndHintAndLeavingItGivesNoStar()
    {
        Session session = new Session(dataFolder("DailyData, s, 01/15/2030/False"));
        session.Run(OpenDaily + ";tile 2 4;tile 3 4;wait 1");
        int hints = DataManager.Instance.HintLimit;
        // Both calls come after one move, so the checks below can tell whether either one was
        // taken.
        session.Run("call GameManager.Undo;call GameManager.Hint;wait 1");
        // The piece count staying at 5 and HintLimit staying unchanged show the daily refused both
        // the undo and the hint.
        Assert.Equal(5, GameManager.Instance.CharaCount);
        Assert.Equal(hints, DataManager.Instance.HintLimit);

        // Leaving an unfinished daily gives no star, keeps DailyCount at 0 and leaves DailyData
        // with its flag still False.
        string output = session.Run(BackToMenu);
        Assert.Equal(0, PlayerPrefs.GetInt("Star"));
        Assert.Equal(0, PlayerPrefs.GetInt("DailyCount"));
        Assert.Equal("01/15/2030/False", PlayerPrefs.GetString("DailyData"));
        // The mode select opens on the mode it showed before the daily.
        Assert.Contains("Mode Name: Kun Pluang", output);
        session.AssertNoException();
    }

    [Fact]
    public void ChanceOffersALockedSkinThatStaysLockedUnpaid()
    {
        // ChanceCoolDown at 1 lets the offer appear on this clear, and after an unpaid buy the
        // test expects it to be reset to 24.
        Session session = new Session(dataFolder("ChanceCoolDown, i, 1", "TutorialStatus, i, 3"));
        string output = session.Run(ClearStageOne + ";texts");
        Assert.Contains("Lucky Chance!", output);
        Assert.Contains("Price: $0.99", output);

        session.Run("call GameManager.BuyChance;wait 1");
        Assert.Matches("purchase of skindiscount\\d\\d not paid", session.Log.ToString());
        // UnlockedSkin is 32 flag characters, and only the first is still '1', so nothing was
        // unlocked without payment.
        Assert.Equal("1" + new string('0', 31), PlayerPrefs.GetString("UnlockedSkin"));
        Assert.Equal(24, PlayerPrefs.GetInt("ChanceCoolDown"));

        // Closing through GachaPopUpOutAnimation has to remove the offer from the screen.
        Assert.DoesNotContain("Lucky Chance!", session.Run("call GameManager.GachaPopUpOutAnimation;wait 1;texts"));
        session.AssertNoException();
    }

    [Fact]
    public void PaidChanceUnlocksTheSkinAndClosesThePopUp()
    {
        Session session = new Session(dataFolder("ChanceCoolDown, i, 1", "TutorialStatus, i, 3"));
        session.Run(ClearStageOne + ";call GameManager.BuyChance");
        // The product id is read back from the log, because the test does not choose which
        // discounted skin is offered.
        string product = Regex.Match(session.Log.ToString(), "skindiscount\\d\\d").Value;

        // Completes the store payment outside the game, and the following wait gives the game time
        // to handle it.
        StoreStandIn.CompletePurchase(product);
        string output = session.Run("wait 1;texts");
        // Substring(12) drops "skindiscount" (12 letters) and keeps the skin index, so
        // "skindiscount07" checks UnlockedSkin[7].
        Assert.Equal('1', PlayerPrefs.GetString("UnlockedSkin")[int.Parse(product.Substring(12))]);
        Assert.DoesNotContain("Lucky Chance!", output);
        session.AssertNoException();
    }

    [Fact]
    public void TutorialRefusesOtherMovesAndEndsInNormalPlay()
    {
        // No data folder, so the tutorial runs.
        Session session = new Session();
        // The Info step moves on at a touch; the Move step wants the Rook, not the Knight.
        session.Run(Menu + ";click Stage 1;wait 4;tile 2 2;wait 1.5");
        // Tapping the Knight at (0,3) while the hand points elsewhere shows the warning and takes
        // no piece, so 4 pieces stay on the board.
        Assert.Contains("Not that one! Follow the hand.", session.Run("tile 0 3;texts"));
        Assert.Equal(4, GameManager.Instance.CharaCount);

        session.Run("wait 1.5;tile 3 1;tile 1 1;wait 1.5;tile 0 3;tile 1 1;wait 1.5;call GameManager.Undo;wait 1.5;tile 0 3;tile 1 1");
        // The tutorial is not marked done as soon as the moves are made; only after the 12-second
        // wait does its status turn true.
        Assert.False(DataManager.Instance.getTutorialStatus(TutorialSteps.GameTutorial));
        session.Run("wait 12");
        Assert.True(DataManager.Instance.getTutorialStatus(TutorialSteps.GameTutorial));
        // After the tutorial, the remaining capture plays as normal and clears the stage.
        Assert.Contains("Stage Clear!", session.Run("tile 0 0;tile 1 1;wait 2;texts"));
        session.AssertNoException();
    }

    [Fact]
    public void TutorialUndoWaitsForItsStep()
    {
        Session session = new Session();
        session.Run(Menu + ";click Stage 1;wait 4;tile 2 2;wait 1.5;tile 3 1;tile 1 1;wait 1.5");
        // The Undo comes before the tutorial's undo step, so it is refused with the warning, 3
        // pieces stay and UndoLimit stays at 3.
        string output = session.Run("call GameManager.Undo;wait 0.5;texts");
        Assert.Contains("Not that one! Follow the hand.", output);
        Assert.Equal(3, GameManager.Instance.CharaCount);
        Assert.Equal(3, DataManager.Instance.UndoLimit);
        session.AssertNoException();
    }

    [Fact]
    public void QuittingSendsTheExitEvent()
    {
        Session session = new Session();
        session.Run(Menu + ";quit");
        // The quit command must log an exit_game event that carries a Duration.
        Assert.Contains("exit_game Duration=", session.Log.ToString());
    }
}
