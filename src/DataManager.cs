/*
 * Holds the game's loaded content and the player's progress in one component that persists across
 * scenes. On Awake it loads skin sprites, the stage CSV texts of every mode, sound settings, saved
 * progress from PlayerPrefs, the current skin and the language table, then reports achievements.
 * Other code reads a stage through ParseStageData, which fills the shared StageData for the
 * current mode. Results go back through SaveGame, which updates the per-mode progress string,
 * stars and the chance cooldown. Progress is kept as strings with one character per stage or skin,
 * plus an int bit mask of unlocked modes. LoadAllLevelData must run before LoadSaveGame, because
 * stage save data is sized by MaxLevelPerMode.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System.Text;
using System.IO;
using System.Collections.Generic;

public class DataManager : MonoBehaviour
{
    #region Singleton
    private static DataManager _instance;
    /// <summary>
    /// Searches the scene on first use and caches the result. If no DataManager exists, it creates
    /// a GameObject named "Data Manager" carrying this component.
    /// </summary>
    public static DataManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<DataManager>();
            }

            if (_instance == null) {
                var singleton = new GameObject("Data Manager");
                _instance = singleton.AddComponent<DataManager>();
            }

            return _instance;
        }
    }
    #endregion

    // audio
    public GameObject AudioControllerPref;

    #region StageData
    public StageData StageData;
    /// <summary>
    /// Holds one character per stage of the current mode. It is loaded and trimmed by
    /// LoadStageSaveGameData, edited by SaveGame and stored under _currentStageSaveGameID.
    /// </summary>
    public string FullCompleteStage { get; private set; }

    public CreatorStageData ChoosenStageData;
    public List<CreatorStageData> CreatorStagesData;

    /// <summary>
    /// Turns the current mode's enum value into a letter, so value 0 gives 'a' and 4 gives 'e'.
    /// These letters match the StageData/&lt;letter&gt; resource folders read in LoadAllLevelData.
    /// </summary>
    public char StageModeChar {
        get {
            char modeCharIndex = 'a';
            int index = (int)this.StageData.StageMode;
            return (char)(modeCharIndex + index);
        }
    }

    // save game data
    public int UnlockedMode;
    public int ChanceCoolDown;
    public int Star;
    public int SkinCount;
    public int UndoGetCount;
    public int HintGetCount;
    public int ChoosenIndex;
    public Modes EditorStageMode;
    public Languages Language;
    /// <summary>
    /// Holds one character per SkinType, indexed by the enum value: '1' means unlocked and '0'
    /// means locked.
    /// </summary>
    public string UnlockedSkin { get; private set; }

    // current skin
    public SkinType Skin { get; private set; }

    // list skin
    public List<Sprite[]> SpritesList { get; private set; }

    /// <summary>
    /// Holds the number of stage files per mode, indexed by the mode's enum value. It bounds the
    /// progress string in LoadStageSaveGameData and the loop in IDChecker.
    /// </summary>
    public List<int> MaxLevelPerMode;
    public Dictionary<string, string> TextList;

    // sprite and image
    public Sprite[] SpriteList;
    public Sprite[] PortalList;
    public Sprite StarSprite;

    // utility
    public EventSystem Event_System { get; private set; }
    /// <summary>
    /// Above 0, this is the 1-based stage of the current mode. SaveGame treats -1 as the daily
    /// puzzle and -3 as a chance roll, and IDChecker leaves it at 0 so that no stage progress is
    /// written afterwards.
    /// </summary>
    public int CurrentStage;
    /// <summary>
    /// The largest stage count of any single mode; LoadAllLevelData only ever raises it.
    /// </summary>
    public int TheMostLevel;
    public int DailyStarAmount;

    public DialogueData DialogueData;

    private TutorialData _tutorialData;
    private MenuManager _menuManager;
    private GameManager _gameManager;
    /// <summary>
    /// Raw CSV text of every stage. The outer index is the mode value and the inner index is the
    /// stage number minus one, in the order Resources.LoadAll returned the files.
    /// </summary>
    private List<string[]> _stageData;

    // current stage save game id
    private string _currentStageSaveGameID = string.Empty;

    // daily bonus
    private System.DateTime _today;
    private System.DateTime _previousDay;
    private bool _gotDailyBonus;
    private bool _gotUpdated;
    private bool _databaseProcessDone;
    private bool _gotCreatorStageData;
    /// <summary>
    /// The HintLimit and UndoLimit setters cap these two limits at 9.
    /// </summary>
    private int _hintLimit;
    private int _undoLimit;
    private int _clearedStageCount;
    private int _dailyCount;
    private bool _musicOn;
    private bool _bGMOn;
    private bool _isDaily;
    private bool _haveDoneDaily;
    private bool _isInTutorial;
    /// <summary>
    /// _isInTutorial clears when the last movement sequence is taken. _isTutorial stays set until
    /// LoadTutorialData runs again, so SaveGame keeps skipping cooldown changes for the tutorial
    /// stage.
    /// </summary>
    private bool _isTutorial;
    #endregion

    #region Properties
    public bool MusicOn {
        get {
            return _musicOn;
        }

        // Drives the SFX category, not BGM, and stores the choice as 1 or 0 under "Music".
        // LoadSettingPref restores it through this same setter, so the audio volume and the flag
        // stay matched.
        set {
            if (value == false) {
                // adjust audio level
                AudioController.SetCategoryVolume("SFX", 0.0f);
                PlayerPrefs.SetInt("Music", 0);
            } else {
                // adjust audio level
                AudioController.SetCategoryVolume("SFX", 1.0f);
                PlayerPrefs.SetInt("Music", 1);
            }

            _musicOn = value;
        }
    }

    public bool GotUpdated
    {
        get {
            return _gotUpdated;
        }
    }

    public bool IsInTutorial
    {
        get {
            return _isInTutorial;
        }
    }

    public bool GotCreatorStageData
    {
        get {
            return _gotCreatorStageData;
        }
    }

    // bg sfx
    public bool BGMOn {
        get {
            return _bGMOn;
        }

        // Works the same way as MusicOn, but for the BGM category and the "BGM" key.
        set {
            if (value == false) {
                // adjust audio level
                AudioController.SetCategoryVolume("BGM", 0.0f);
                PlayerPrefs.SetInt("BGM", 0);
            } else {
                // adjust audio level
                AudioController.SetCategoryVolume("BGM", 1.0f);
                PlayerPrefs.SetInt("BGM", 1);
            }

            _bGMOn = value;
        }
    }

    // daily bonus
    public bool GotDailyBonus {
        get {
            return _gotDailyBonus;
        }

        set {
            _gotDailyBonus = value;
        }
    }

    public bool IsDaily {
        get {
            return _isDaily;
        }

        // Setting true only sticks while today's daily puzzle is not done. Setting true after it
        // is done, or setting false, leaves _isDaily false.
        set {
            if (value == true && _haveDoneDaily == false) {
                _isDaily = value;
            } else {
                _isDaily = false;
            }
        }
    }

    public int UndoLimit {
        get {
            return _undoLimit;
        }

        // Caps the value at 9 but sets no floor, and saves it on every assignment. For example, 7
        // plus 3 stores 9.
        set {
            _undoLimit = value;

            if (_undoLimit > 9) {
                _undoLimit = 9;
            }

            PlayerPrefs.SetInt("UndoLimit", _undoLimit);
        }
    }

    public int HintLimit {
        get {
            return _hintLimit;
        }

        set {
            _hintLimit = value;

            if (_hintLimit > 9) {
                _hintLimit = 9;
            }

            PlayerPrefs.SetInt("HintLimit", _hintLimit);
        }
    }

    public int DailyCount {
        get {
            return _dailyCount;
        }

        // Saves the value, then reports achievement progress again. This happens on every
        // assignment, including the load in LoadSaveGame and the increment in SaveGame's daily
        // branch.
        set {
            _dailyCount = value;
            PlayerPrefs.SetInt("DailyCount", value);
            checkDailyCount();
        }
    }
    #endregion

    // load all level data
    public void LoadAllLevelData()
    {
        // Both lists are rebuilt on each call, but TheMostLevel keeps its earlier maximum.
        MaxLevelPerMode = new List<int>();
        _stageData = new List<string[]>();

        // Reads the 11 folders 'a' to 'k' in order, so each list index equals the mode's enum
        // value, as StageModeChar and ParseStageData expect.
        int ALLMODE = 11;
        for (int i = 0; i < ALLMODE; i++) {
            char modeLetter = (char)('a' + i);

            // parsing th csv document to a string array
            var levelFiles = Resources.LoadAll<TextAsset>("StageData/" + modeLetter);
            string[] stringArrayCSV = new string[levelFiles.Length];
            for (int j = 0; j < levelFiles.Length; j++) {
                stringArrayCSV [j] = levelFiles [j].text;
            }

            // check the max level
            if (TheMostLevel < stringArrayCSV.Length) {
                TheMostLevel = stringArrayCSV.Length;
            }

            // set all the mode to _stageData
            _stageData.Add(stringArrayCSV);

            // set a maximum number of level of a mode
            MaxLevelPerMode.Add(stringArrayCSV.Length);
        }
    }

    // correct level data header only execute it once in editor before release
    public void CorrectLevelDataHeader()
    {
        // load all current csv without header
        int ALLMODE = 11;
        char[] delimiter = new char[1] {'\n'};
        for (int i = 0; i < ALLMODE; i++) {
            char modeLetter = (char)('a' + i);
            // Writes into the project's Resources folder under Application.dataPath, next to the
            // assets it has just loaded.
            string filePath = Application.dataPath + "/Resources/StageData/" + modeLetter;

            var levelFiles = Resources.LoadAll<TextAsset>("StageData/" + modeLetter);
            for (int j = 0; j < levelFiles.Length; j++) {
                // Even-indexed modes get size 4, odd ones get 6.
                int stageSize = (i % 2 == 0) ? 4 : 6;
                // For mode index 2 ('c') and file j = 4, this gives "c0050" and the header
                // "c0050,4,2,Developer,,,,,/". Names come from the load position, not the old file
                // name, so the files are renumbered in load order.
                string filename = string.Format("{0}{1:000}0", modeLetter, j + 1);
                // Empty lines are dropped, so blank rows vanish from the rewritten file. array[0]
                // is then the first non-empty line, and the new header replaces it.
                string[] array = levelFiles [j].text.Split(delimiter, System.StringSplitOptions.RemoveEmptyEntries);
                string newHeader = string.Format("{0},{1},{2},{3},,,,,/", filename, stageSize, i, "Developer");

                array [0] = newHeader;
                string levelData = string.Join("\n", array);

                using (StreamWriter outputFile = new StreamWriter(Path.Combine(filePath, filename + ".csv"))) {
                    outputFile.WriteLine(levelData);
                }
            }
        }
    }

    // parse it to level data
    public void ParseStageData(int stageNumber)
    {
        // c# is 0-based array
        string wholeLevelData = _stageData [(int)this.StageData.StageMode] [stageNumber - 1];
        // Set before serializing so that SaveGame later marks the stage that was actually loaded.
        CurrentStage = stageNumber;

        this.StageData.SerializeStageData(wholeLevelData);
    }

    public void ParseNextStageData()
    {
        // Advances from whatever CurrentStage holds, so asking for the stage after a mode's last
        // one throws inside ParseStageData.
        CurrentStage++;
        ParseStageData(CurrentStage);
    }

    private void loadLanguagePack()
    {
        if (!PlayerPrefs.HasKey("Language")) {
            PlayerPrefs.SetInt("Language", (int)Languages.EN);
        }

        Language = (Languages)PlayerPrefs.GetInt("Language");

        // A stored value outside 0..1 falls back to EN.
        if ((int)Language >= 2 || Language < 0) {
            Language = Languages.EN;
        }

        // The text is taken from column 2 plus the language value, so language 0 reads column 2
        // and language 1 reads column 3.
        int startIndex = 2 + (int)Language;

        TextList = new Dictionary<string, string>();

        var textFile = Resources.Load("Language") as TextAsset;
        string[] eachRow = textFile.text.Split(new char[] {'\n'});
        StringBuilder holder = new StringBuilder(string.Empty);

        // Starts at 1 to skip the header row. Rows are split on '\n' only.
        for (int i = 1; i < eachRow.Length; i++) {
            char[] chars = eachRow [i].ToCharArray();
            List<string> columns = new List<string>();

            // read text by char
            bool inQuotes = false;

            holder.Length = 0;
            // Parses the row one character at a time. An unquoted comma closes a column, double
            // quotes switch quoting on or off and are not kept, and a backslash starts an escape.
            for (int j = 0; j < chars.Length; j++) {

                if (chars [j] == ',' && inQuotes == false) {
                    columns.Add(holder.ToString());
                    holder.Length = 0;
                } else if (chars [j] == '\"') {
                    inQuotes = !inQuotes;
                } else if (chars [j] == '\\') {
                    // An escape turns \n into a line break and \" into a quote. Any other escaped
                    // character is kept together with its backslash.
                    j++;
                    switch (chars[j]) {
                    case 'n':
                        holder.Append('\n');
                        break;
                    case '\"':
                        holder.Append('\"');
                        // After \" this extra step also skips the character right after the quote.
                        j++;
                        break;
                    default:
                        holder.Append('\\').Append(chars[j]);
                        break;
                    }
                } else {
                    holder.Append(chars [j]);
                }
            }

            // Only columns closed by an unquoted comma are collected, so the text after a row's
            // last comma is never stored. A row must close more than startIndex + 1 columns: with
            // startIndex 2, that means 4 commas. Rows with an empty key are skipped, and a
            // repeated key makes Dictionary.Add throw.
            if ((columns.Count - 1) > startIndex && columns [0] != string.Empty) {
                TextList.Add(columns [0], columns [startIndex]);
            }
        }

        holder.Length = 0;
    }

    public void LoadSettingPref()
    {
        if (!PlayerPrefs.HasKey("Music")) {
            PlayerPrefs.SetInt("Music", 1);
        }

        MusicOn = PlayerPrefs.GetInt("Music") == 1;

        if (!PlayerPrefs.HasKey("BGM")) {
            PlayerPrefs.SetInt("BGM", 1);
        }

        BGMOn = PlayerPrefs.GetInt("BGM") == 1;
    }

    // load current skin to sprite list
    public void LoadSprite()
    {
        // If the chosen skin's asset has no sprites, this falls back to the default skin and
        // resets Skin. The saved CurrentSkin key is left unchanged here.
        SpriteList = SpritesList [(int)Skin];

        if (SpriteList.Length == 0) {
            SpriteList = SpritesList [(int)SkinType.Default];
            Skin = SkinType.Default;
        }

        // DialogueData is reloaded on every call, so changeSkin refreshes it too.
        DialogueData = DialogueData.Load();
    }

    private SkinType loadChanceSprite()
    {
        bool allUnlocked = true;
        // Any '0' in the unlock string means at least one skin is still locked.
        for (int i = 0; i < UnlockedSkin.Length; i++) {
            if (UnlockedSkin.Substring(i, 1) == "0") {
                allUnlocked = false;
                break;
            }
        }

        if (allUnlocked == false) {
            // Random.Range with int bounds excludes the upper bound, so draws run from 1 to Max -
            // 1 and skin 0 is never drawn. The loop repeats until it lands on a skin for which
            // getSkinStatus is true, which means a locked skin.
            SkinType skin = (SkinType)Random.Range(1, (int)SkinType.Max);
            while (getSkinStatus(skin) == false) {
                skin = (SkinType)Random.Range(1, (int)SkinType.Max);
            }

            SpriteList = SpritesList [(int)skin];
            return skin;
        }

        // SkinType.Last signals that no locked skin remains.
        return SkinType.Last;
    }

    private void checkDailyCount()
    {
        int totalStep = GoogleAPIManager.Instance.GetTotalSteps(Achievements.LoyalPlotter);
        int currentStep = GoogleAPIManager.Instance.GetCurrentSteps(Achievements.LoyalPlotter);
        int dailyCount = DailyCount;

        int increment = 0;
        // A step count of -1 is treated as missing data, and the report is skipped once the
        // achievement is complete.
        if (totalStep != -1 && currentStep != -1 && currentStep < totalStep) {
            // Sends only the days not yet counted. For example, total 7, current 2 and DailyCount
            // 5 gives 3. A difference of total or more is replaced by 7.
            increment = dailyCount - currentStep;

            if (increment >= totalStep) {
                increment = 7;
            }

            GoogleAPIManager.Instance.UnlockAchievement(Achievements.LoyalPlotter, increment);
        }
    }

    private void checkModeList()
    {
        // Covers modes from KingsPloyL up to value 10. Only two of them have an achievement; the
        // others fall to default.
        for (Modes mode = Modes.KingsPloyL; (int)mode < 11; mode++) {
            if (!GetModeLockedStatus(mode)) {
                switch (mode) {
                case Modes.KingsPloyL:
                    GoogleAPIManager.Instance.UnlockAchievement(Achievements.TheGreaterPloy, 0);
                    break;

                case Modes.PawnsJourneyS:
                    GoogleAPIManager.Instance.UnlockAchievement(Achievements.TheJourney, 0);
                    break;
                default:
                    // do nothing
                    break;
                }
            }
        }
    }

    private void countClearedStage()
    {
        string modeArray = string.Empty;
        _clearedStageCount = 0;

        for (Modes mode = Modes.KingsPloyS; (int)mode < 11; mode++) {
            string gameModeSaveGame = mode.ToString() + "SaveGame";

            // Creates a missing progress key with "0" for each mode, so later loads always find
            // one.
            if (!PlayerPrefs.HasKey(gameModeSaveGame)) {
                PlayerPrefs.SetString(gameModeSaveGame, "0");
            }

            modeArray = PlayerPrefs.GetString(gameModeSaveGame);

            for (int i = 0; i < modeArray.Length; i++) {
                // check mode is given or play already or cleared
                if (modeArray.Substring(i, 1) != "0" && modeArray.Substring(i, 1) == "1") {
                    _clearedStageCount++;
                }
            }
        }

        checkStageAchievement();
    }

    private void checkStageAchievement()
    {
        // Checked here at startup and again after each new clear in SaveGame.
        if (_clearedStageCount >= 50) {
            GoogleAPIManager.Instance.UnlockAchievement(Achievements.PloyAddict, 0);
        }
    }

    #region Load Save Game

    // check is mode lock or not
    public bool GetModeLockedStatus(Modes argMode)
    {
        if (argMode == Modes.Creator) {
            return false;
        }

        int mode = (int)argMode;
        // Shifting right by the mode moves its bit to bit 0, and shifting left by 31 keeps only
        // that bit, as the sign bit. With UnlockedMode 5 (bits 0 and 2), mode 2 gives 1, then
        // int.MinValue, which is non-zero, so the mode is unlocked. Mode 1 gives 2, then 0, so it
        // is locked.
        int check = UnlockedMode >> mode;
        check <<= 31;
        return check == 0 ? true : false;
    }

    public void LoadSaveGame()
    {
        // Relies on MaxLevelPerMode and StageData, so LoadAllLevelData and the StageData setup
        // must come first.
        LoadStageSaveGameData();

        string version = UnityEngine.Application.version;
        _gotUpdated = false;
        // A first run with no stored version also counts as an update.
        if (!PlayerPrefs.HasKey("Version")) {
            _gotUpdated = true;
            PlayerPrefs.SetString("Version", version);
        }

        version = PlayerPrefs.GetString("Version");
        string currentVersion = UnityEngine.Application.version;

        // Version parts are compared one by one, so "1.10.0" is newer than "1.9.9".
        System.Version current = new System.Version(currentVersion);
        // System.Version needs a numeric dotted string; any other form makes the constructor
        // throw.
        System.Version previous = new System.Version(version);

        if (current > previous) {
            _gotUpdated = true;
            PlayerPrefs.SetString("Version", currentVersion);
        }

        string dailyProperties = string.Empty;
        // The day of the daily puzzle is the date at UTC+7.
        _today = System.DateTime.UtcNow.AddHours(7).Date;
        if (!PlayerPrefs.HasKey("DailyData")) {
            // On a first run, the daily record starts as today, not done.
            dailyProperties = _today.ToString("d", System.Globalization.CultureInfo.InvariantCulture) + '/' + bool.FalseString;
            PlayerPrefs.SetString("DailyData", dailyProperties);
        }

        dailyProperties = PlayerPrefs.GetString("DailyData");
        string[] data = dailyProperties.Split('/');
        // DailyData is "<date as the invariant ToString("d")>/<bool>": a month/day/year date with
        // '/' separators whatever the device's locale, giving four parts; data[3] is the done-today
        // flag.
        int day = int.Parse(data [1]);
        int month = int.Parse(data [0]);
        int year = int.Parse(data [2]);
        bool doneDaily = bool.Parse(data [3]);
        _previousDay = new System.DateTime(year, month, day);

        // give bonus if it pass a day
        if (_today.Date > _previousDay.Date) {
            dailyProperties = _today.ToString("d", System.Globalization.CultureInfo.InvariantCulture) + '/' + bool.FalseString;
            _previousDay = _today;
            PlayerPrefs.SetString("DailyData", dailyProperties);

            _haveDoneDaily = false;
            // Skipped on a first run, because these keys are created further down with defaults 3
            // and 2.
            if (PlayerPrefs.HasKey("UndoLimit") && PlayerPrefs.HasKey("HintLimit")) {
                int check = 0;
                GotDailyBonus = true;
                UndoLimit = PlayerPrefs.GetInt("UndoLimit");
                // Records how much was actually gained under the cap of 9. For undo 8: check is
                // 11, UndoGetCount is 3 - 2 = 1, and UndoLimit ends at 9. Hint 8 works the same
                // way: check 10 gives HintGetCount 1.
                check = _undoLimit + 3;
                UndoGetCount = 3;
                if (check > 9) {
                    UndoGetCount = 3 - (check - 9);
                }
                UndoLimit += 3;
                PlayerPrefs.SetInt("UndoLimit", UndoLimit);

                HintLimit = PlayerPrefs.GetInt("HintLimit");
                check = _hintLimit + 2;
                HintGetCount = 2;
                if (check > 9) {
                    HintGetCount = 2 - (check - 9);
                }
                HintLimit += 2;
                PlayerPrefs.SetInt("HintLimit", HintLimit);
            }
        } else {
            _haveDoneDaily = doneDaily;
        }

        DailyStarAmount = 0;

        if (!PlayerPrefs.HasKey("DailyCount")) {
            PlayerPrefs.SetInt("DailyCount", 0);
        }

        // Assigning through the property also saves the value and runs checkDailyCount.
        DailyCount = PlayerPrefs.GetInt("DailyCount");

        if (!PlayerPrefs.HasKey("UndoLimit")) {
            PlayerPrefs.SetInt("UndoLimit", 3);
        }

        UndoLimit = PlayerPrefs.GetInt("UndoLimit");

        if (!PlayerPrefs.HasKey("HintLimit")) {
            PlayerPrefs.SetInt("HintLimit", 2);
        }

        HintLimit = PlayerPrefs.GetInt("HintLimit");

        // get unlocked mode
        if (!PlayerPrefs.HasKey("UnlockedMode")) {
            // King's Ploy L mode and Pawn's Journey S mode will open at the very start
            PlayerPrefs.SetInt("UnlockedMode", 1);
        }

        // Bit n set means the mode with enum value n is unlocked; GetModeLockedStatus reads it.
        UnlockedMode = PlayerPrefs.GetInt("UnlockedMode");

        // check skin
        if (!PlayerPrefs.HasKey("UnlockedSkin")) {
            // Skin 0 starts unlocked, and every skin from Classic up to Max starts locked.
            string text = "1";
            for (SkinType i = SkinType.Classic; i < SkinType.Max; i++) {
                text += "0";
            }

            PlayerPrefs.SetString("UnlockedSkin", text);
        }

        UnlockedSkin = PlayerPrefs.GetString("UnlockedSkin");
        if ((int)SkinType.Max > UnlockedSkin.Length) {
            // Skins added to the enum later get '0' appended, so indexing the string by enum value
            // stays in range.
            for (SkinType i = (SkinType)UnlockedSkin.Length; i < SkinType.Max; i++) {
                UnlockedSkin += "0";
            }

            PlayerPrefs.SetString("UnlockedSkin", UnlockedSkin);
        }

        if (!PlayerPrefs.HasKey("CurrentSkin")) {
            PlayerPrefs.SetInt("CurrentSkin", 0);
        }

        Skin = (SkinType)PlayerPrefs.GetInt("CurrentSkin");

        // Resets to the default skin when the saved one is out of range or locked. The range test
        // comes first, so Substring never reads past the string.
        if (Skin >= SkinType.Max || UnlockedSkin.Substring((int)Skin, 1) == "0") {
            Skin = SkinType.Default;
            PlayerPrefs.SetInt("CurrentSkin", 0);
        }

        if (!PlayerPrefs.HasKey("ChanceCoolDown")) {
            PlayerPrefs.SetInt("ChanceCoolDown", 24);
        }

        ChanceCoolDown = PlayerPrefs.GetInt("ChanceCoolDown");

        if (!PlayerPrefs.HasKey("Star")) {
            PlayerPrefs.SetInt("Star", 0);
        }

        Star = PlayerPrefs.GetInt("Star");
    }

    public void LoadStageSaveGameData()
    {
        // The key is the mode name plus "SaveGame". It is kept in _currentStageSaveGameID so that
        // SaveGame writes back to the key of the mode that was loaded.
        int maxLevelAmount = MaxLevelPerMode [(int)this.StageData.StageMode];

        // check is the game have played, and get the offset for each game mode
        _currentStageSaveGameID = this.StageData.StageMode.ToString() + "SaveGame";
        if (!PlayerPrefs.HasKey(_currentStageSaveGameID)) {
            PlayerPrefs.SetString(_currentStageSaveGameID, "0");
        }

        FullCompleteStage = PlayerPrefs.GetString(_currentStageSaveGameID);

        // cut the string count it to max amount
        if (FullCompleteStage.Length > maxLevelAmount) {
            string theNewStage = FullCompleteStage.Remove(maxLevelAmount, FullCompleteStage.Length - maxLevelAmount);
            theNewStage += "0";
            PlayerPrefs.SetString(_currentStageSaveGameID, theNewStage);
            FullCompleteStage = theNewStage;
        }
    }

    /// <summary>
    /// Re-reports using the counters already held. _clearedStageCount is not recounted here; it
    /// comes from Awake and SaveGame.
    /// </summary>
    public void CheckAchievement()
    {
        // mode list
        checkModeList();

        // daily count
        checkDailyCount();

        // check stage achievement
        checkStageAchievement();

        // skin achievement;
        countSkin();
    }

    public void SaveGame(bool argGetStar = false)
    {
        if (CurrentStage > 0) {
            // change string state from untouch to done ( 0 = untouch, 1 = cleared, 2 = played )
            char typeOfAction;
            // Only a stage not yet cleared changes state. Replaying a cleared stage just lowers
            // the cooldown by 1, outside the tutorial.
            if (FullCompleteStage.Substring(CurrentStage - 1, 1) != "1") {
                if (!_isTutorial) {
                    if (FullCompleteStage.Substring(CurrentStage - 1, 1) == "0") {
                        // Random.Range(3, 6) with ints gives 3, 4 or 5. This larger drop applies
                        // only when the stage was untouched.
                        ChanceCoolDown -= Random.Range(3, 6);
                    } else {
                        ChanceCoolDown--;
                    }
                }

                // A star is granted only on the stage's first clear. A stage at '2' cleared with a
                // star becomes '1' and adds a star; clearing it again adds nothing.
                if (argGetStar) {
                    typeOfAction = '1';
                    Star++;
                    _clearedStageCount++;
                    checkStageAchievement();
                } else {
                    typeOfAction = '2';
                }

                // Replaces the single character for CurrentStage - 1.
                FullCompleteStage = FullCompleteStage.Remove(CurrentStage - 1, 1);
                FullCompleteStage = FullCompleteStage.Insert(CurrentStage - 1, typeOfAction.ToString());
            } else {
                if (!_isTutorial) {
                    ChanceCoolDown--;
                }
            }

            // Opens a slot for the next stage once the string ends at this one. For example,
            // clearing stage 3 on "120" gives "121", then "1210".
            if (FullCompleteStage.Length == CurrentStage) {
                FullCompleteStage += "0";
            }

            PlayerPrefs.SetString(_currentStageSaveGameID, FullCompleteStage);
        } else {
            // daily bonus get star
            if (_menuManager == null && CurrentStage == -1) {
                ChanceCoolDown -= Random.Range(3, 6);
                if (!_haveDoneDaily) {
                    _haveDoneDaily = true;
                    // Uses _previousDay, which LoadSaveGame set to today on a new day, so the done
                    // flag lands on the same date the record holds.
                    string data = _previousDay.ToString("d", System.Globalization.CultureInfo.InvariantCulture) + '/' + bool.TrueString;
                    PlayerPrefs.SetString("DailyData", data);
                    DailyCount++;
                    Star++;
                }
            }

            // get chance sprite
            if (CurrentStage == -3) {
                ChanceCoolDown -= Random.Range(3, 6);
            }
        }

        // These counters are saved on every path, which also stores star changes from useStar and
        // mask changes from addMode.
        PlayerPrefs.SetInt("ChanceCoolDown", ChanceCoolDown);
        PlayerPrefs.SetInt("Star", Star);
        PlayerPrefs.SetInt("UnlockedMode", UnlockedMode);
        PlayerPrefs.SetString("UnlockedSkin", UnlockedSkin);
    }

    // star managemint, use star
    public bool useStar(int argAmount)
    {
        // Deducts only when the balance stays at 0 or above, and leaves Star untouched otherwise.
        // The new balance is saved by the next SaveGame.
        int theAmount = Star;
        theAmount -= argAmount;

        if (theAmount >= 0) {
            Star -= argAmount;
            return true;
        } else {
            return false;
        }
    }

    // add mode and change the mode
    public void addMode(int argNewMode)
    {
        // UnlockedMode is a bit mask, so the amount added is a bit value; for example, adding 4
        // sets bit 2 when it is clear.
        UnlockedMode += argNewMode;
        checkModeList();
    }

    public void ChangeMode(Modes argMode)
    {
        this.StageData.StageMode = argMode;
    }
    #endregion

    #region Skin
    public bool changeSkin(SkinType argSkin)
    {
        // Refuses locked skins. If the skin is accepted, it is saved and the sprites and dialogue
        // are reloaded through LoadSprite.
        var ifUnlocked = UnlockedSkin.Substring((int)argSkin, 1);
        if (ifUnlocked == "0") {
            return false;
        }

        Skin = argSkin;

        // load sprite and last skin
        PlayerPrefs.SetInt("CurrentSkin", (int)Skin);
        LoadSprite();

        return true;
    }

    public bool getSkinStatus(SkinType argSkin)
    {
        if (argSkin == SkinType.Last) {
            return true;
        } else {
            var ifUnlocked = UnlockedSkin.Substring((int)argSkin, 1);
            // Returns true when the skin is still locked. SkinType.Last counts as true.
            return ifUnlocked == "0";
        }
    }

    public void unlockSkin(SkinType argSkin)
    {
        unlock(argSkin);

        // if in the menu, then this class should do it
        if (_menuManager != null && _menuManager.CurrentMenu == "Skin Preview Menu") {
            changeSkin(argSkin);
            _menuManager.UnlockSkin(argSkin);
        }

        // hide the trigger the chance button
        if (_gameManager != null) {
            _gameManager.GachaPopUpOutAnimation();
        }
    }

    public void unlock(SkinType argSkin)
    {
        int index = (int)argSkin;

        // Overwrites the character at the skin's enum index with "1", saves the string and
        // recounts skins for achievements.
        UnlockedSkin = UnlockedSkin.Remove(index, 1);
        UnlockedSkin = UnlockedSkin.Insert(index, "1");
        PlayerPrefs.SetString("UnlockedSkin", UnlockedSkin);
        countSkin();
    }
    #endregion

    public void LoadCreatorStageData()
    {
        CreatorStagesData.Clear();

        // The retrieval runs asynchronously. GotCreatorStageData takes the status reported by the
        // callback whenever it fires.
        NetManager.Instance.RetrieveStageData((bool status) =>
        {
            _gotCreatorStageData = status;
        }
        );
    }

    public SkinType triggerChance()
    {
        ChanceCoolDown += 24;
        PlayerPrefs.SetInt("ChanceCoolDown", 24);
        // Returns a randomly chosen locked skin and loads its sprites, or SkinType.Last when every
        // skin is unlocked.
        return loadChanceSprite();
    }

    public void setGameManager(GameManager argGM)
    {
        _gameManager = argGM;
    }

    public void setMenuManager(MenuManager argMM)
    {
        _menuManager = argMM;
    }

    public void countSkin()
    {
        SkinCount = 0;
        // Counts unlocked skins, including the default one, against the thresholds of 8 and 16.
        for (SkinType i = SkinType.Default; i < SkinType.Max; i++) {
            if (!getSkinStatus(i)) {
                SkinCount++;
            }
        }

        if (SkinCount >= 8) {
            GoogleAPIManager.Instance.UnlockAchievement(Achievements.NoviceFashionista, 0);
        }

        if (SkinCount >= 16) {
            GoogleAPIManager.Instance.UnlockAchievement(Achievements.IntermediateFashionista, 0);
        }
    }

    public void PlayAudio(string argName)
    {
        if (MusicOn) {
            AudioController.Play(argName);
        }
    }

    // make sure the ID is memorize to correct level
    public void IDChecker(Modes argMode)
    {
        // Switches mode temporarily and parses every stage, so the shared StageData is overwritten
        // along the way. Each duplicate ID is logged together with the first stage that used it.
        Modes tempMode = this.StageData.StageMode;
        this.StageData.StageMode = argMode;
        Dictionary<string, int> numberList = new Dictionary<string, int>();

        for (int i = 1; i <= MaxLevelPerMode [(int)this.StageData.StageMode]; i++) {
            ParseStageData(i);
            string id = this.StageData.CurrentStageID;

            // check the stage is it correct
            if (!numberList.ContainsKey(id)) {
                numberList.Add(id, i);
            } else {
                Debug.Log(string.Format("{0} Stage {1} same with Stage {2}.", ExtensionMethods.GetStageName(this.StageData.StageMode), i, numberList [id]));
            }
        }

        // back to the origin stage
        this.StageData.StageMode = tempMode;
        // Resets CurrentStage to 0 so that a following SaveGame takes the non-stage branch and
        // writes no progress for the checked mode.
        CurrentStage = 0;
    }

    public void LoadTutorialData()
    {
        _isInTutorial = false;
        _isTutorial = false;
        // A null result from Load means there is no tutorial to run.
        _tutorialData = TutorialData.Load();

        if (_tutorialData != null) {
            _isInTutorial = true;
            _isTutorial = true;
        }
    }

    public MovementSequence GetNextMovementSequence()
    {
        MovementSequence currentMovementSequence = null;
        // Takes sequences from the front of the list. Once the list is empty, the tutorial data is
        // dropped and IsInTutorial turns false.
        if (_tutorialData.MovementSequences.Count != 0) {
            currentMovementSequence = _tutorialData.MovementSequences [0];
            _tutorialData.MovementSequences.Remove(currentMovementSequence);
        }

        if (_tutorialData.MovementSequences.Count == 0) {
            _tutorialData = null;
            _isInTutorial = false;
        }

        return currentMovementSequence;
    }

    #region Title and Settings
    public bool IsStart;

    /// <summary>
    /// The game counts as paused only while Time.timeScale is exactly 0.
    /// </summary>
    public bool PauseGame
    { get { return Time.timeScale == 0; } }

    public float VolumeBGM
    { get { return AudioController.GetCategoryVolume("BGM"); } }

    public float VolumeSFX
    { get { return AudioController.GetCategoryVolume("SFX"); } }

    // undo and hint switches of the settings: 1 is off, more is on
    public int useUndo {
        get { return PlayerPrefs.GetInt("UseUndo", 3); }
        set { PlayerPrefs.SetInt("UseUndo", value); }
    }

    public int useHint {
        get { return PlayerPrefs.GetInt("UseHint", 3); }
        set { PlayerPrefs.SetInt("UseHint", value); }
    }

    // true once the store has a paid product
    public bool purchaseStatus
    { get { return IAPManager.Instance.HavePurchased(); } }

    // setting it keeps the language and loads its texts
    public Languages LanguageText {
        get {
            return Language;
        }

        set {
            PlayerPrefs.SetInt("Language", (int)value);
            loadLanguagePack();
        }
    }

    public bool HaveLanguage
    { get { return PlayerPrefs.HasKey("Language"); } }

    public bool HaveTextList
    { get { return TextList != null && TextList.Count != 0; } }

    /// <summary>
    /// _today stays at MinValue until LoadSaveGame sets it.
    /// </summary>
    public bool TargetDateDone
    { get { return _today != System.DateTime.MinValue; } }

    // the day of the daily puzzle, as DailyData keeps it
    public System.DateTime DailyDate
    { get { return _previousDay; } }

    /// <summary>
    /// True once the language text, skin sprites and daily date are all loaded.
    /// </summary>
    public bool HaveDoneLoadProcess
    { get { return HaveTextList && SpritesList != null && TargetDateDone; } }

    public void changeLanguage()
    {
        // Switches between EN and TH. The LanguageText setter saves the choice and reloads the
        // texts.
        LanguageText = Language == Languages.EN ? Languages.TH : Languages.EN;
    }

    // the music of a scene by its build index, e.g. the menu plays BGM1
    public void BGM(int argScene)
    {
        AudioController.PlayMusic("BGM" + argScene);
    }

    public void StopSFX()
    {
        AudioController.StopCategory("SFX");
    }

    public void SaveSoundData()
    {
        PlayerPrefs.SetInt("Music", MusicOn ? 1 : 0);
        PlayerPrefs.SetInt("BGM", BGMOn ? 1 : 0);
    }

    // tutorial steps done, one bit a step
    public bool getTutorialStatus(TutorialSteps argStep)
    {
        // Each step's enum value is its bit index in the stored int.
        return (PlayerPrefs.GetInt("TutorialStatus", 0) >> (int)argStep & 1) == 1;
    }

    public void addTutorialStatus(TutorialSteps argStep)
    {
        // Step 3, for example, ORs in 8 and leaves the other bits as they were.
        PlayerPrefs.SetInt("TutorialStatus", PlayerPrefs.GetInt("TutorialStatus", 0) | 1 << (int)argStep);
    }

    // the tutorial plays the first stage of the first mode
    public void StartTutorial()
    {
        // The order matters. The mode must be set before LoadStageSaveGameData picks its key, and
        // that must run before ParseStageData so SaveGame writes to the tutorial mode's progress.
        ChangeMode(Modes.KingsPloyS);
        LoadStageSaveGameData();
        ParseStageData(1);
    }
    #endregion

    void Awake()
    {
        // Keeps this object across scene loads so that the loaded data is done only once.
        DontDestroyOnLoad(gameObject);

        if (EventSystem.current == null) {
            // Create the event system
            GameObject go;
            go = new GameObject();
            go.name = "EventSystem";
            go.AddComponent<EventSystem>();

            go.AddComponent<StandaloneInputModule>();
        }

        Event_System = EventSystem.current;
        // The event system is created if needed, then left disabled.
        Event_System.enabled = false;

        DontDestroyOnLoad(Event_System.transform);

        // load all resources of skin, now we only load it from unity, not load it from away
        SpritesList = new List<Sprite[]>();

        for (SkinType i = SkinType.Default; i < SkinType.Max; i++) {
            // Each skin asset is loaded from "ATL_Chara" plus a two-digit index plus the enum
            // name; index 3, for example, gives "ATL_Chara03" followed by the name. The list index
            // therefore equals the SkinType value.
            var result = Resources.Load<SkinSprite>("ATL_Chara" + ((int)i).ToString("00") + i.ToString());
            SpritesList.Add(result.SpriteList);
        }

        // initialize data
        StageData = new StageData();
        CreatorStagesData = new List<CreatorStageData>();

        // load all preset level
        LoadAllLevelData();
        LoadSettingPref();

        // load the save game
        LoadSaveGame();
        LoadSprite();
        loadLanguagePack();

        checkModeList();
        countClearedStage();
        countSkin();
    }
}
