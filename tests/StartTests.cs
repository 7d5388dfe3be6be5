/*
 * The tests start the game through a Session, run semicolon-separated commands such as wait,
 * touch, release, call, click and texts through its Run method, and then check scenes, objects,
 * stored data and the log. Each test builds a fresh Session. Resources.Root and
 * CultureInfo.CurrentCulture are changed for single tests and put back in finally blocks. Tests
 * that need a web server start one with Session.StartServer and kill it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void StageTextReadBackGivesTheSamePieces()
    {
        // The Session is built only for the effects of its constructor, before any stage text is
        // loaded.
        new Session();
        string text = Resources.Load<TextAsset>("StageData/a/a0010").text;
        StageData stage = new StageData();
        stage.SerializeStageData(text);
        // Zip pairs each character with its position by index and stops at the shorter list, so
        // unequal lists would show up as a count below 4.
        var pieces = stage.DataCharacter.Zip(stage.DataCharacterPosition).ToList();
        Assert.Equal(4, pieces.Count);

        StageData again = new StageData();
        // DeserializeStage turns the parsed stage back into text, and a fresh StageData parses
        // that text, so the pieces and the size must come out unchanged.
        again.SerializeStageData(stage.DeserializeStage("a0010"));
        Assert.Equal(pieces, again.DataCharacter.Zip(again.DataCharacterPosition).ToList());
        Assert.Equal(stage.StageSize, again.StageSize);
    }

    [Fact]
    public void EachSceneOfTheTableLoads()
    {
        Session session = new Session();
        foreach (string scene in new[] { "Title", "MainMenu", "GamePlay" })
        {
            // LoadScene finishes on a later frame, which is why the active scene is checked only
            // after the wait.
            SceneManager.LoadScene(scene);
            session.Run("wait 1");
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
        }
        session.AssertNoException();
    }

    [Fact]
    public void TitleOpensTheMenuAndAStage()
    {
        Session session = new Session();
        // The scene change is forced by calling activateScene directly, and texts returns the
        // screen text that is then searched for "Play".
        string output = session.Run("wait 2;touch 100 100;release;call MoveScene.activateScene;wait 3;texts");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Contains("Play", output);
        session.Run("click Stage 1;wait 2");
        Assert.Equal("GamePlay", SceneManager.GetActiveScene().name);
        // Going back and entering the stage a second time must still leave exactly one
        // ProfanityFilter in the scene.
        session.Run("call GameManager.BackToMenu;wait 3;click Stage 1;wait 2");
        Assert.Equal("GamePlay", SceneManager.GetActiveScene().name);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ProfanityFilter>());
        session.AssertNoException();
    }

    [Fact]
    public void LevelToolsWriteABrokenHeaderBackAndReportARepeatedStage()
    {
        // A copy of the game's data: a0020's header broken, a0030 the pieces of a0010.
        string root = Resources.Root, data = Path.Combine(Path.GetTempPath(), "level-tools-" + Guid.NewGuid().ToString("N"), "Resources");
        foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(data, Path.GetRelativePath(root, file))));
            File.Copy(file, Path.Combine(data, Path.GetRelativePath(root, file)));
        }
        string stages = Path.Combine(data, "StageData", "a");
        // The header is wrecked, so the check below expects the tool to write
        // "a0020,4,0,Developer" back.
        File.WriteAllText(Path.Combine(stages, "a0020.csv"), File.ReadAllText(Path.Combine(stages, "a0020.csv")).Replace("a0020,4,0,Developer", "broken,9,9,Nobody"));
        // a0030 is a0010 with only its name changed, so stage 3 repeats stage 1's pieces.
        File.WriteAllText(Path.Combine(stages, "a0030.csv"), File.ReadAllText(Path.Combine(stages, "a0010.csv")).Replace("a0010", "a0030"));
        Resources.Root = data;
        try
        {
            Session session = new Session();
            session.Run("wait 2;call DataManager.CorrectLevelDataHeader");
            Assert.StartsWith("a0020,4,0,Developer,,,,,/\n", File.ReadAllText(Path.Combine(stages, "a0020.csv")));

            // the next start reads the mended stages
            session = new Session();
            session.Run("wait 2;call DataManager.IDChecker KingsPloyS");
            Assert.Contains("Stage 3 same with Stage 1.", session.Log.ToString());
            session.AssertNoException();
        }
        finally
        {
            Resources.Root = root;
        }
    }

    private static void Set(object argOwner, string argField, object argValue)
    {
        // GetField returns null for a wrong name, and SetValue on that null throws.
        argOwner.GetType().GetField(argField, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(argOwner, argValue);
    }

    private static string Text(string argName)
    {
        // Reads the TextMeshProUGUI text on the named object.
        return Engine.FindObject(argName).GetComponent<TextMeshProUGUI>().text;
    }

    [Fact]
    public void TitleLoadsOnlineWithItsMenusAndATapAfterTheVersionFillsTheBarAgain()
    {
        string file = Path.Combine(Path.GetTempPath(), "stages-" + Guid.NewGuid().ToString("N") + ".json");
        Process server = Session.StartServer(file, out int port);
        try
        {
            Session session = new Session();
            // The URL is set after the Session is built but before the first wait lets the title
            // load.
            StandIn.ServerUrl = "http://127.0.0.1:" + port;
            // a bar of 250 at a density of 2 starts 125 wide; one entry in each title menu
            TitleManager title = UnityEngine.Object.FindObjectOfType<TitleManager>();
            Set(title, "_loadingSize", 250f);
            Set(title, "_density", 2f);
            RectTransform bar = (RectTransform)Engine.FindObject("Bar Fill").transform;
            bar.sizeDelta = new Vector2(125, bar.sizeDelta.y);
            CanvasGroup start = new GameObject("Start").AddComponent<CanvasGroup>();
            // Start begins inactive, so seeing it active later shows that the menu was restored.
            start.gameObject.SetActive(false);
            List<CanvasGroup> defaultMenu = new List<CanvasGroup> { start };
            Engine.FindObject("First Menu").GetComponent<TitleMenuParameter>().ObjectList = defaultMenu;
            Engine.FindObject("Connection Menu").GetComponent<ConnectionMenuParameter>().ObjectList = new List<CanvasGroup> { new GameObject("Retry").AddComponent<CanvasGroup>() };

            session.Run("wait 2");
            Assert.Equal("100%", Text("Bar Text"));
            // The bar ends 37.5 wider than its 125 start.
            Assert.Equal(162.5f, bar.sizeDelta.x);

            // the tap starts the loading again, and the web version it waits for restores the first menu
            session.Run("touch 100 100;release;wait 2");
            Assert.Equal("100%", Text("Bar Text"));
            Assert.True(start.gameObject.activeSelf);
            // The list still holds one entry, so restoring the menu added no duplicate.
            Assert.Single(defaultMenu);
            session.AssertNoException();
        }
        finally
        {
            // Passing true kills the server's child processes too.
            server.Kill(true);
            File.Delete(file);
        }
    }

    [Fact]
    public void AWebVersionThatIsNoVersionCountsAsOfflineAndTheMenuOpens()
    {
        string file = Path.Combine(Path.GetTempPath(), "stages-" + Guid.NewGuid().ToString("N") + ".json");
        // The extra "Not Found" argument goes to the server. The test expects that reply to count
        // as no version.
        Process server = Session.StartServer(file, out int port, "Not Found");
        try
        {
            Session session = new Session();
            StandIn.ServerUrl = "http://127.0.0.1:" + port;
            session.Run("wait 2;touch 100 100;release;call MoveScene.activateScene;wait 3");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // The version is recorded as not checked, yet the menu still opened.
            Assert.False(NetManager.Instance.HaveCheckedWebVersion);
            session.AssertNoException();
        }
        finally
        {
            server.Kill(true);
            File.Delete(file);
        }
    }

    [Fact]
    public void TitleTouchOpensTheMenu()
    {
        Session session = new Session();
        // Touch is called directly rather than through a touch and release.
        session.Run("wait 2;call TitleManager.Touch;wait 2");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        session.AssertNoException();
    }

    [Fact]
    public void LoadingDotsStepOneAfterAnotherAndTheSlotsGoRound()
    {
        Session session = new Session();
        Func<string, float> positionX = argName => Engine.FindObject(argName).transform.position.x;
        // slots at 0, 20, 40 and 60; a step is 0.2 s: the first dot has moved on, the last not yet
        session.Run("wait 0.25");
        // After 0.25 s exactly one 0.2 s step has run, so Ball 0 sits at 20 and Ball 2 at 40.
        Assert.Equal(20f, positionX("Ball 0"));
        Assert.Equal(40f, positionX("Ball 2"));
        // five passes of three steps each turn the slots five places round
        session.Run("wait 3");
        // Five places round four slots is one place, so 0, 20, 40, 60 becomes 20, 40, 60, 0.
        Assert.Equal(new[] { 20f, 40f, 60f, 0f }, Enumerable.Range(0, 4).Select(i => positionX("Slot " + i)));
        session.AssertNoException();
    }

    [Fact]
    public void ADayFirstLocaleKeepsTheDailyDate()
    {
        // The invariant culture is read-only, so a clone is changed instead.
        CultureInfo culture = CultureInfo.CurrentCulture, dayFirst = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        dayFirst.DateTimeFormat.ShortDatePattern = "dd.MM.yyyy";
        dayFirst.DateTimeFormat.DateSeparator = ".";
        CultureInfo.CurrentCulture = dayFirst;
        try
        {
            Session session = new Session();
            session.Run("wait 2");
            // The expected day is the UTC date shifted by seven hours.
            DateTime today = DateTime.UtcNow.AddHours(7).Date;
            Assert.Equal(today, DataManager.Instance.DailyDate);
            // The stored date uses the fixed MM/dd/yyyy form followed by "/False", whatever the
            // current culture's pattern is.
            Assert.Equal(today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "/False", PlayerPrefs.GetString("DailyData"));
            session.AssertNoException();
        }
        finally
        {
            // The culture is put back even if an assertion fails.
            CultureInfo.CurrentCulture = culture;
        }
    }
}
