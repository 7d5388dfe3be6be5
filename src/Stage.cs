/// <summary>
/// A stage as a plain record: the mode is kept as its number (see ExtensionMethods.GetModes).
/// </summary>
[System.Serializable]
public class Stage
{
    public int StageMode;
}
