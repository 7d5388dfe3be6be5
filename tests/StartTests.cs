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
        Assert.Single(Object.FindObjectsOfType<ProfanityFilter>());
        session.AssertNoException();
    }
}
