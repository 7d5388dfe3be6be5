/// <summary>
/// A level made by a player, as the web server sends it: a line "ID,Mode,Author,Likes,Dislikes",
/// then the stage text as DeserializeStage wrote it.
/// </summary>
[System.Serializable]
public class CreatorStageData : StageData
{
    public string ID;
    public new int StageMode;
    public int Likes;
    public int Dislikes;

    public override void SerializeStageData(string argData)
    {
        argData = argData.Trim('\n', '\r');
        int lineEnd = argData.IndexOf('\n');
        string[] record = argData.Substring(0, lineEnd).Split(',');

        ID = record[0];
        StageMode = int.Parse(record[1]);
        Likes = int.Parse(record[3]);
        Dislikes = int.Parse(record[4]);

        base.SerializeStageData(argData.Substring(lineEnd + 1));
        // The server's mode is the one the level was published under.
        base.StageMode = this.GetModes();
    }
}
