using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void StageTextReadBackGivesTheSamePieces()
    {
        new Session();
        string text = Resources.Load<TextAsset>("StageData/a/a0010").text;
        StageData stage = new StageData();
        stage.SerializeStageData(text);
        var pieces = stage.DataCharacter.Zip(stage.DataCharacterPosition).ToList();
        Assert.Equal(4, pieces.Count);

        StageData again = new StageData();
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
        string output = session.Run("wait 2;touch 100 100;release;call MoveScene.activateScene;wait 3;texts");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Contains("Play", output);
        session.Run("click Stage 1;wait 2");
        Assert.Equal("GamePlay", SceneManager.GetActiveScene().name);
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
        File.WriteAllText(Path.Combine(stages, "a0020.csv"), File.ReadAllText(Path.Combine(stages, "a0020.csv")).Replace("a0020,4,0,Developer", "broken,9,9,Nobody"));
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
}
