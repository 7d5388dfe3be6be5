using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The play of a stage: the board built from DataManager.StageData, the captures, win and lose, undo
// and restart. The level editor's part lives in GameManager.cs.
public partial class GameManager : MonoBehaviour
{
    #region Singleton
    private static GameManager _instance;
    public static GameManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<GameManager>();
            }
            return _instance;
        }
    }
    #endregion

    // gamePlay is polled each frame while the state is Idle: MovePiece in a stage, SelectPiece and
    // DragPiece in the editor. yesEvent and noEvent are the pop-up's two answers.
    public delegate void Event();
    public Event yesEvent;
    public Event noEvent;
    private Event gamePlay;

    public Modes CurrentMode;
    public List<Character> CharaList;
    public Dictionary<Vector2, Tile> TileDict;
    // Pieces on the board without the stars.
    public int CharaCount;

    [SerializeField] private Camera _activeCamera;
    [SerializeField] private RectTransform _UIGroup;
    [SerializeField] private Transform _tilesContainer;
    [SerializeField] private Transform _tilesPoolContainer;
    [SerializeField] private Transform _charactersContainer;
    [SerializeField] private Transform _charactersPoolContainer;
    [SerializeField] private BoardScript _board;

    [Header("Stage")]
    [SerializeField] private TextMeshProUGUI _stageText;
    [SerializeField] private TextMeshProUGUI _undoText;
    [SerializeField] private TextMeshProUGUI _warningText;
    [SerializeField] private Button _restartButton;
    [SerializeField] private RectTransform _helperButtonContainer;
    [SerializeField] private RectTransform _bottomUIContainer;
    [SerializeField] private Image _winPanel;
    [SerializeField] private RectTransform _upper;
    [SerializeField] private RectTransform _bottom;
    [SerializeField] private RectTransform _winContainer;
    [SerializeField] private RectTransform _popUpNotification;
    [SerializeField] private RectTransform _gachaPopUp;

    [Header("Editor")]
    [SerializeField] private TextMeshProUGUI _limitText;
    [SerializeField] private RectTransform _editorContentParent;
    [SerializeField] private RectTransform _editorHelperContainer;
    [SerializeField] private RectTransform _editorBarContainer;

    private EventSystem _eventSystem;
    private GameState _gameState;
    private Touch _touch;
    private Vector2 _screenSize;
    private Vector2 _currentSelectedTilePosition;
    private Vector3 popUpPos;
    private bool _verifInput;
    private bool _isTouching;
    private bool _popUpShowUp;
    private bool _boardOpened;
    private bool _isCleared;
    private bool _isSaved;
    private bool _getStar;
    private bool _hintProcessDone;
    private bool _canBeSubmitted;
    private int _undoCount;
    private int _hintCount;
    private int _restartCount;
    private int _pieceLimit;
    private int _currentPage;
    private int _totalPage;
    private float _startTime;

    private Character _selectedCharacter;
    private Character _grabbedCharacter;
    private PieceParameter _selectedPiece;
    private Image _selectedSprite;
    private TextMeshProUGUI _winText;
    private TextMeshProUGUI _popUpTitle;
    private TextMeshProUGUI _popUpDesc;
    private Button _nextButton;
    private SpriteRenderer _tileHighlight;

    // Board states as SaveState writes them: [0] is the start, the last one is the board now.
    private List<string> _turnSnapShot;
    private List<Character> _targetList;
    private List<SpriteRenderer> _highlightList;
    private List<Character> _usedCharacterPoolList;
    private List<Character> _unusedCharacterPoolList;
    private List<Tile> _specialTilePool;
    private List<Tile> _unusedSpecialTileList;
    private List<PieceParameter> _pieceChoicesList;
    private Dictionary<Vector2, Tile> _normalTileDict;
    private Dictionary<string, PieceParameter> _editorChoiceDictionary;

    private void Awake()
    {
        _instance = this;
        DataManager.Instance.setGameManager(this);

        _eventSystem = DataManager.Instance.Event_System;
        _eventSystem.enabled = false;

        loadDaily();

        // PieceParameter reads the mode in its own Awake, so it is set before anything is built.
        // The editor (CurrentStage -2) makes a level of the mode chosen in the menu.
        CurrentMode = DataManager.Instance.CurrentStage == -2 ? DataManager.Instance.EditorStageMode : DataManager.Instance.StageData.StageMode;
        _screenSize = _UIGroup.sizeDelta;

        // This assumes child order: the title first, then the description.
        TextMeshProUGUI[] _popUpTexts = _popUpNotification.GetComponentsInChildren<TextMeshProUGUI>();
        _popUpTitle = _popUpTexts[0];
        _popUpDesc = _popUpTexts[1];
        // The win panel's first button is the next stage one; the menu button follows it.
        _winText = _winContainer.GetComponentInChildren<TextMeshProUGUI>();
        _nextButton = _winContainer.GetComponentInChildren<Button>();
        _gameState = GameState.Initializing;
        _getStar = true;

        CharaList = new List<Character>();
        TileDict = new Dictionary<Vector2, Tile>();
        _turnSnapShot = new List<string>();
        _targetList = new List<Character>();
        _highlightList = new List<SpriteRenderer>();
        _usedCharacterPoolList = new List<Character>();
        _unusedCharacterPoolList = new List<Character>();
        _specialTilePool = new List<Tile>();
        _unusedSpecialTileList = new List<Tile>();
        _pieceChoicesList = new List<PieceParameter>();
        _normalTileDict = new Dictionary<Vector2, Tile>();
        _editorChoiceDictionary = new Dictionary<string, PieceParameter>();

        // Pooled objects sit under inactive containers, so raycasts and updates skip them.
        _tilesPoolContainer.gameObject.SetActive(false);
        _charactersPoolContainer.gameObject.SetActive(false);
    }

    private void Start()
    {
        _editorHelperContainer.gameObject.SetActive(false);
        _editorBarContainer.gameObject.SetActive(false);
        _helperButtonContainer.gameObject.SetActive(true);
        _bottomUIContainer.gameObject.SetActive(true);
        _restartButton.interactable = true;

        _winPanel.gameObject.SetActive(false);
        _winContainer.gameObject.SetActive(false);
        _popUpNotification.gameObject.SetActive(false);
        _gachaPopUp.gameObject.SetActive(false);
        // The board shows itself when its button opens it (AnimationShow).
        _board.gameObject.SetActive(false);

        _board.changeSprite();
        _board.checkPiece();

        _stageText.text = string.Format("{0} {1}", CurrentMode.GetStageName(), DataManager.Instance.CurrentStage);

        // A level by another player shows its name; the editor builds its own board.
        if (DataManager.Instance.CurrentStage == -3) {
            _stageText.text = DataManager.Instance.StageData.StageName;
        } else if (DataManager.Instance.CurrentStage == -2) {
            startEditor();
            return;
        }

        startDaily();

        buildStage(DataManager.Instance.StageData);
        startStage();
    }

    private void Update()
    {
        if (_gameState == GameState.Idle && gamePlay != null) {
            gamePlay.Invoke();
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            Exit();
        }
    }

    private void OnDestroy()
    {
        DOTween.Kill("Move");
        DOTween.Kill("Lose");
        DOTween.Kill("Board");
        DOTween.Kill("PopUp");
    }

    #region Board
    // A normal tile on every cell (world x = cell x, world z = cell y), the special tiles over
    // them, then the pieces. Each cell keeps its normal tile in _normalTileDict.
    private void buildStage(StageData argStage)
    {
        for (int y = 0; y < argStage.StageSize; y++) {
            for (int x = 0; x < argStage.StageSize; x++) {
                Vector2 _position = new Vector2(x, y);
                Tile _tile = (Instantiate(Resources.Load("Prefabs/Tiles/Tile Normal"), _tilesContainer) as GameObject).GetComponent<Tile>();
                _tile.name = "Tile " + _position;
                placeTile(_tile, _position);
                _normalTileDict.Add(_position, _tile);
            }
        }

        // "XX" is an empty tile, "P1" … a portal; the two ends of a pair share the code.
        Dictionary<string, TilePortal> _portalDict = new Dictionary<string, TilePortal>();
        foreach (KeyValuePair<Vector2, string> _pair in argStage.DataTile) {
            TileType _type = _pair.Value == "XX" ? TileType.Empty : TileType.Portal;
            if (_type == TileType.Portal && !_pair.Value.StartsWith("P")) {
                continue;
            }

            Tile _tile = getSpecialTile(_type);
            _tile.name = "Tile " + _type;
            _normalTileDict[_pair.Key].transform.SetParent(_tilesPoolContainer);
            placeTile(_tile, _pair.Key);

            if (_type == TileType.Portal) {
                TilePortal _portal = _tile as TilePortal;
                TilePortal _other;
                if (_portalDict.TryGetValue(_pair.Value, out _other)) {
                    int _index = int.Parse(_pair.Value.Substring(1));
                    _portal.InitializePortal(_index, _other.TilePosition, _normalTileDict[_portal.TilePosition]);
                    _other.InitializePortal(_index, _portal.TilePosition, _normalTileDict[_other.TilePosition]);
                } else {
                    _portalDict.Add(_pair.Value, _portal);
                }
            }
        }

        foreach (Tile _tile in TileDict.Values) {
            _tile.GenerateTileNeighbours();
        }

        CharaCount = 0;
        for (int i = 0; i < argStage.DataCharacter.Count; i++) {
            Vector2 _position = argStage.DataCharacterPosition[i];
            // doUndo gives the piece its name, the same way an undo names it later.
            addPiece(argStage.DataCharacter[i], argStage.DataColor[i], _position).doUndo(_position.x, _position.y, argStage.DataColor[i], 0);

            if (argStage.DataCharacter[i] != CharacterTypes.Star) {
                CharaCount++;
            }
        }
    }

    // Tag and layer are the ones the raycasts look for.
    private void placeTile(Tile argTile, Vector2 argPosition)
    {
        argTile.gameObject.tag = "Tile";
        argTile.gameObject.layer = 12;
        argTile.transform.SetParent(_tilesContainer);
        argTile.transform.position = new Vector3(argPosition.x, 0, argPosition.y);
        argTile.TilePosition = argPosition;
        TileDict[argPosition] = argTile;
    }

    // Hands out a special tile of the type, from the unused ones first, and keeps it in
    // _specialTilePool.
    private Tile getSpecialTile(TileType argType)
    {
        Tile _tile = _unusedSpecialTileList.Find((argTile) => argTile.GetTileType() == argType);

        if (_tile != null) {
            _unusedSpecialTileList.Remove(_tile);
        } else {
            _tile = (Instantiate(Resources.Load("Prefabs/Tiles/Tile " + argType), _tilesContainer) as GameObject).GetComponent<Tile>();
        }

        _tile.transform.localScale = new Vector3(1, 0.5f, 1);
        _specialTilePool.Add(_tile);
        return _tile;
    }

    // Places a piece from the pool (or a new one from its prefab) and appends it to CharaList.
    // CharaCount is left to the caller.
    private Character addPiece(CharacterTypes argType, ColorTypes argColor, Vector2 argPosition)
    {
        Character _chara = takePiece(argType, false);
        _chara.InitializePiece(argColor);
        _chara.TilePosition = argPosition;
        _chara.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        return _chara;
    }

    // A search (the hint's) only moves the piece between the lists; its object stays as it is.
    private Character takePiece(CharacterTypes argType, bool argIsSearch)
    {
        Character _chara = _unusedCharacterPoolList.Find((argChara) => argChara.CharacterType == argType);

        if (_chara != null) {
            _unusedCharacterPoolList.Remove(_chara);
        } else {
            // Made under the active container so that Awake runs at once.
            _chara = (Instantiate(Resources.Load("Prefabs/Characters/" + argType), _charactersContainer) as GameObject).GetComponent<Character>();
        }

        if (!argIsSearch) {
            _chara.transform.SetParent(_charactersContainer);
            _chara.gameObject.SetActive(true);
        }

        _usedCharacterPoolList.Add(_chara);
        CharaList.Add(_chara);
        return _chara;
    }

    private void removePiece(Character argChara, bool argIsSearch)
    {
        CharaList.Remove(argChara);
        _usedCharacterPoolList.Remove(argChara);
        _unusedCharacterPoolList.Add(argChara);

        if (!argIsSearch) {
            argChara.transform.SetParent(_charactersPoolContainer);
        }
    }

    // Orders CharaList as StageData.DeserializeStage walks the board: rows from the top, each from
    // left to right.
    public void SortCharacterList()
    {
        CharaList.Sort((argA, argB) =>
        {
            if (argA.TilePosition.y != argB.TilePosition.y) {
                return argB.TilePosition.y.CompareTo(argA.TilePosition.y);
            }
            return argA.TilePosition.x.CompareTo(argB.TilePosition.x);
        });
    }
    #endregion

    #region State
    // One "type,x,y,colour,cooldown,pawn job/" entry per piece, in CharaList order.
    public string SaveState()
    {
        StringBuilder _builder = new StringBuilder();

        foreach (Character _chara in CharaList) {
            PawnTypes _pawnType = PawnTypes.Normal;
            if (_chara is CharacterPawn) {
                _pawnType = (_chara as CharacterPawn).PawnType;
            }

            _builder.AppendFormat("{0},{1},{2},{3},{4},{5}/", (int)_chara.CharacterType, (int)_chara.TilePosition.x, (int)_chara.TilePosition.y, (int)_chara.ColorType, _chara.IsCooldown, (int)_pawnType);
        }

        return _builder.ToString();
    }

    // Every used piece goes back to the pool, then the saved ones come out of it again. A search
    // restores only the logical state (see Character.doUndo).
    public void LoadState(string argState, bool argIsSearch)
    {
        while (_usedCharacterPoolList.Count != 0) {
            removePiece(_usedCharacterPoolList[0], argIsSearch);
        }

        CharaCount = 0;
        foreach (string _piece in argState.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) {
            string[] _data = _piece.Split(',');
            CharacterTypes _type = (CharacterTypes)int.Parse(_data[0]);
            float _x = int.Parse(_data[1]);
            float _y = int.Parse(_data[2]);
            ColorTypes _color = (ColorTypes)int.Parse(_data[3]);
            int _cooldown = int.Parse(_data[4]);

            Character _chara = takePiece(_type, argIsSearch);
            if (_chara is CharacterPawn) {
                (_chara as CharacterPawn).DoUndoForPawn(_x, _y, _color, _cooldown, (PawnTypes)int.Parse(_data[5]), argIsSearch);
            } else {
                _chara.doUndo(_x, _y, _color, _cooldown, argIsSearch);
            }

            if (!argIsSearch) {
                _chara.Sprite.color = _cooldown > 0 ? new Color32(128, 128, 128, 255) : new Color32(255, 255, 255, 255);
            }

            if (_type != CharacterTypes.Star) {
                CharaCount++;
            }
        }

        if (!argIsSearch) {
            _hintProcessDone = false;
        }
    }

    // The pieces that argChara may take from where it stands.
    private List<Character> getTargets(Character argChara)
    {
        List<Character> _targets = new List<Character>();
        List<Tile> _tiles = argChara.GetAvailableTiles(argChara);

        // A star has no tiles, and a piece on cooldown waits.
        if (_tiles == null || argChara.IsCooldown > 0) {
            return _targets;
        }

        foreach (Tile _tile in _tiles) {
            Character _target = Character.GetCharacterAt(_tile.TilePosition);
            if (_target != null && _target != argChara && argChara.CheckMovementEligibility(_target, argChara)) {
                _targets.Add(_target);
            }
        }

        return _targets;
    }

    // The number of legal captures on the board.
    public int countPossibleMoves()
    {
        int _count = 0;
        for (int i = 0; i < CharaList.Count; i++) {
            _count += getTargets(CharaList[i]).Count;
        }
        return _count;
    }
    #endregion

    #region Play
    // The first snapshot, then input once the opening balloon is up.
    private void startStage()
    {
        _turnSnapShot.Clear();
        _turnSnapShot.Add(SaveState());
        updateUndoText();
        _startTime = Time.time;

        Character.DisableAllAnimation();

        Sequence _startSequence = DOTween.Sequence();
        _startSequence.SetId("Move");
        _startSequence.AppendInterval(0.3f);
        _startSequence.AppendCallback(() =>
        {
            _eventSystem.enabled = true;
            Character.EnableAllAnimation();

            Character _key = Character.GetKeyCharacter();
            if (_key != null) {
                BalloonManager.Instance.popUpBalloon(_activeCamera, _key, DialogueContents.Start);
            }

            gamePlay = MovePiece;
            _gameState = GameState.Idle;
            startTutorial();
        });
    }

    // Polled while Idle. A touch on a piece selects it and marks what it may take; a touch on a
    // marked piece plays the capture; any other touch drops the selection.
    private void MovePiece()
    {
        if (Input.touchCount > 0) {
            _verifInput = true;
            _touch = Input.GetTouch(0);
        } else {
            _verifInput = false;
        }

        if (!_verifInput) {
            _isTouching = false;
            return;
        }

        // Only the first frame of a touch counts.
        if (_isTouching) {
            return;
        }
        _isTouching = true;

        _eventSystem.UpdateModules();
        // A touch on a UI object belongs to that object.
        if (_eventSystem.currentSelectedGameObject != null) {
            return;
        }

        _warningText.text = string.Empty;

        Character _chara = null;
        RaycastHit _hit = new RaycastHit();
        if (Physics.Raycast(_activeCamera.ScreenPointToRay(_touch.position), out _hit, 100, (1 << 12))) {
            Vector3 _pos = _hit.transform.position;
            _chara = Character.GetCharacterAt(new Vector2(_pos.x, _pos.z));
        }

        if (!tutorialAllows(_chara)) {
            return;
        }

        if (_chara != null && _targetList.Contains(_chara)) {
            capture(_selectedCharacter, _chara);
        } else if (_chara != null && _chara != _selectedCharacter) {
            selectCharacter(_chara);
        } else {
            deselectCharacter();
        }
    }

    private void selectCharacter(Character argChara)
    {
        deselectCharacter();
        DataManager.Instance.PlayAudio("Pop");

        _selectedCharacter = argChara;
        _targetList.AddRange(getTargets(argChara));

        markTile(argChara.TilePosition, new Color32(0, 0, 255, 150));
        foreach (Character _target in _targetList) {
            markTile(_target.TilePosition, new Color32(255, 0, 0, 150));
        }
    }

    private void deselectCharacter()
    {
        _selectedCharacter = null;
        _targetList.Clear();

        foreach (SpriteRenderer _highlight in _highlightList) {
            _highlight.gameObject.SetActive(false);
        }
    }

    // Highlights are made from the editor's highlight prefab once and reused.
    private void markTile(Vector2 argPosition, Color argColor)
    {
        SpriteRenderer _highlight = _highlightList.Find((argHighlight) => !argHighlight.gameObject.activeSelf);

        if (_highlight == null) {
            _highlight = (Instantiate(Resources.Load("Prefabs/Tiles/Tile Highlight")) as GameObject).GetComponent<SpriteRenderer>();
            _highlight.name = "Highlight";
            _highlightList.Add(_highlight);
        }

        _highlight.transform.SetParent(TileDict[argPosition].transform);
        _highlight.transform.localPosition = new Vector3(0, 0.501f, 0);
        _highlight.color = argColor;
        _highlight.gameObject.SetActive(true);
    }

    // The mover lands on the taken piece's tile. The board changes at once; the sequence only shows
    // it, with the pieces' idle animations off until it ends.
    private void capture(Character argMover, Character argTarget)
    {
        deselectCharacter();
        _gameState = GameState.Initializing;
        BalloonManager.Instance.closePopUpBalloon();
        Character.DisableAllAnimation();

        Vector2 _position = argTarget.TilePosition;

        Sequence _moveSequence = DOTween.Sequence();
        _moveSequence.SetId("Move");
        _moveSequence.Append(argMover.transform.DOMove(new Vector3(_position.x, 0.3f, _position.y - 0.4f), 0.2f).SetEase(Ease.InOutQuad));
        _moveSequence.Join(argTarget.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
        _moveSequence.AppendCallback(() =>
        {
            DataManager.Instance.PlayAudio("Pop");
            argTarget.transform.SetParent(_charactersPoolContainer);
        });

        takeCharacter(argMover, argTarget, _moveSequence);

        _turnSnapShot.Add(SaveState());
        _hintProcessDone = false;

        _moveSequence.OnComplete(() =>
        {
            Character.EnableAllAnimation();
            checkResult(argMover);
        });
    }

    // The rules of a capture: the taken piece leaves the board, the mover takes its tile, a pawn
    // takes its moves, and the tile's effect runs. With no sequence (a search) nothing is animated.
    private void takeCharacter(Character argMover, Character argTarget, Sequence argSequence)
    {
        Vector2 _position = argTarget.TilePosition;

        removePiece(argTarget, true);
        if (argTarget.CharacterType != CharacterTypes.Star) {
            CharaCount--;
        }

        argMover.changeOnlyTileValue(_position);
        argMover.TrueEvent(argTarget, argSequence);

        if (argSequence != null) {
            Tile.GetTileAt(_position).ExecuteTileEffect(argSequence, argMover);
        } else {
            Tile.GetTileAt(_position).ExecuteTileEffectOnHint(argMover);
        }
    }

    private void checkResult(Character argMover)
    {
        if (CharaCount <= 1 && Character.GetKeyCharacter() != null) {
            stageClear();
        } else if (countPossibleMoves() == 0) {
            stageFailed(argMover);
        } else {
            BalloonManager.Instance.popUpBalloon(_activeCamera, argMover, DialogueContents.DoingGood);
            _gameState = GameState.Idle;
        }
    }

    private void stageClear()
    {
        if (_isEditor) {
            clearTest();
            return;
        }

        _isCleared = true;

        BalloonManager.Instance.popUpBalloon(_activeCamera, Character.GetKeyCharacter(), DialogueContents.Won);
        DataManager.Instance.PlayAudio("Shine");

        saveStage(true);
        sendStageEvent(true);
        showChance();

        if (DataManager.Instance.CurrentStage == -3) {
            rateCreatorStage();
            return;
        }

        _winText.text = DataManager.Instance.TextList["TXT0570"];
        _nextButton.gameObject.SetActive(hasNextStage());

        _winPanel.color = new Color(1, 1, 1, 0);
        _winPanel.gameObject.SetActive(true);
        _winContainer.localScale = Vector3.zero;
        _winContainer.gameObject.SetActive(true);

        Sequence _winPanelAnimation = DOTween.Sequence();
        _winPanelAnimation.SetId("Show");
        _winPanelAnimation.AppendInterval(1f);
        _winPanelAnimation.Append(_upper.DOAnchorPosY(0f, 0.2f).SetEase(Ease.OutQuad));
        _winPanelAnimation.Join(_bottom.DOAnchorPosY(0f, 0.2f).SetEase(Ease.OutQuad));
        _winPanelAnimation.Append(_winPanel.DOFade(0.6f, 0.2f).SetEase(Ease.OutFlash));
        _winPanelAnimation.Append(_winContainer.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack));
    }

    // No capture left while pieces besides the key remain: the stage counts as played and the
    // pop-up offers undo (Yes) or restart (No).
    private void stageFailed(Character argMover)
    {
        saveStage(false);
        showChance();
        BalloonManager.Instance.popUpBalloon(_activeCamera, argMover, DialogueContents.DoingBad);

        Sequence _loseSequence = DOTween.Sequence();
        _loseSequence.SetId("Lose");
        _loseSequence.AppendInterval(1f);
        _loseSequence.AppendCallback(() =>
        {
            Character _key = Character.GetKeyCharacter();
            if (_key != null) {
                BalloonManager.Instance.popUpBalloon(_activeCamera, _key, DialogueContents.Lose);
            }

            openPopUp(DataManager.Instance.TextList["TXT0580"], DataManager.Instance.TextList["TXT0590"], Undo, Restart);
        });
    }

    // A clear always saves its star; a stage only played is saved once.
    private void saveStage(bool argGetStar)
    {
        if (_isSaved && !argGetStar) {
            return;
        }

        _isSaved = true;
        if (_isDaily) {
            saveDaily(argGetStar);
        } else {
            DataManager.Instance.SaveGame(argGetStar);
        }
    }

    private void sendStageEvent(bool argStar)
    {
        long _duration = (long)((Time.time - _startTime) * 1000);
        AnalyticsManager.Instance.AddStageEvent(_hintCount, _undoCount, _restartCount, _duration, argStar);
    }

    private bool hasNextStage()
    {
        int _stage = DataManager.Instance.CurrentStage;
        return _stage > 0 && _stage < DataManager.Instance.MaxLevelPerMode[(int)CurrentMode];
    }

    private void updateUndoText()
    {
        _undoText.text = DataManager.Instance.UndoLimit.ToString();
    }

    // Allowed while the board waits for input or a pop-up is up, never after a clear.
    private bool canRewind()
    {
        return !_isCleared && (_gameState == GameState.Idle || _popUpShowUp);
    }

    private void rewind(string argState)
    {
        hidePopUp();
        deselectCharacter();
        DOTween.Kill("Lose");
        BalloonManager.Instance.closePopUpBalloon(true);

        Character.DisableAllAnimation();
        LoadState(argState, false);
        Character.EnableAllAnimation();

        updateUndoText();
        gamePlay = MovePiece;
        _gameState = GameState.Idle;
    }

    private void changeScene(string argScene)
    {
        _eventSystem.enabled = false;
        _gameState = GameState.Initializing;
        gamePlay = null;

        DOTween.Kill("Move");
        DOTween.Kill("Lose");
        Character.DisableAllAnimation();
        BalloonManager.Instance.closePopUpBalloon(true);

        if (!_winPanel.gameObject.activeSelf) {
            _winPanel.color = new Color(1, 1, 1, 0);
            _winPanel.gameObject.SetActive(true);
        }

        Sequence _sceneSequence = DOTween.Sequence();
        _sceneSequence.SetId("Leave");
        _sceneSequence.Append(_winPanel.DOColor(Color.white, 0.2f).SetEase(Ease.OutFlash));
        _sceneSequence.AppendCallback(() =>
        {
            SceneManager.LoadScene(argScene);
        });
    }
    #endregion

    #region Pop-up
    private void showPopUp(PopUpTypes argType)
    {
        switch (argType) {
            case PopUpTypes.TestingNotification:
                showTestingNotification();
                break;
            case PopUpTypes.Exit:
                openPopUp(DataManager.Instance.TextList["TXT0600"], DataManager.Instance.TextList["TXT0610"], BackToMenu, null);
                break;
        }
    }

    private void openPopUp(string argTitle, string argDesc, Event argYes, Event argNo)
    {
        deselectCharacter();
        _gameState = GameState.Initializing;
        _popUpShowUp = true;

        _popUpTitle.text = argTitle;
        _popUpDesc.text = argDesc;
        yesEvent = argYes;
        noEvent = argNo;

        DOTween.Kill("PopUp");
        _popUpNotification.localScale = Vector3.zero;
        _popUpNotification.gameObject.SetActive(true);

        Sequence _popUpSequence = DOTween.Sequence();
        _popUpSequence.SetId("PopUp");
        _popUpSequence.Append(_popUpNotification.DOScale(Vector3.one, 0.1f).SetEase(Ease.InQuad)
            .OnStart(() =>
            {
                DataManager.Instance.PlayAudio("Pop");
            }));
    }

    private void hidePopUp()
    {
        if (!_popUpShowUp) {
            return;
        }

        _popUpShowUp = false;
        if (!_isCleared) {
            _gameState = GameState.Idle;
        }

        DOTween.Kill("PopUp");
        Sequence _popUpSequence = DOTween.Sequence();
        _popUpSequence.SetId("PopUp");
        _popUpSequence.Append(_popUpNotification.DOScale(Vector3.zero, 0.1f).SetEase(Ease.OutQuad));
        _popUpSequence.AppendCallback(() =>
        {
            _popUpNotification.gameObject.SetActive(false);
        });
    }
    #endregion

    #region Buttons
    public void Yes()
    {
        DataManager.Instance.PlayAudio("Button");
        if (yesEvent != null) {
            yesEvent.Invoke();
        } else {
            hidePopUp();
        }
    }

    public void No()
    {
        DataManager.Instance.PlayAudio("Button");
        if (noEvent != null) {
            noEvent.Invoke();
        } else {
            hidePopUp();
        }
    }

    // Back one capture. Each undo spends one of DataManager.UndoLimit.
    public void Undo()
    {
        if (!canRewind() || _turnSnapShot.Count <= 1 || _isDaily || !tutorialAllows(TutorialCommands.Undo)) {
            return;
        }

        if (DataManager.Instance.UndoLimit <= 0) {
            DataManager.Instance.PlayAudio("Error");
            _warningText.color = Color.red;
            _warningText.text = DataManager.Instance.TextList["TXT0620"];
            return;
        }

        DataManager.Instance.PlayAudio("Button");
        DataManager.Instance.UndoLimit--;
        _undoCount++;
        AnalyticsManager.Instance.AddUndoEvent();

        _turnSnapShot.RemoveAt(_turnSnapShot.Count - 1);
        rewind(_turnSnapShot[_turnSnapShot.Count - 1]);
    }

    // Back to the first snapshot.
    public void Restart()
    {
        if (!canRewind() || _turnSnapShot.Count == 0 || !tutorialAllows(TutorialCommands.Restart)) {
            return;
        }

        DataManager.Instance.PlayAudio("Button");
        _restartCount++;
        AnalyticsManager.Instance.AddRestartEvent();

        _turnSnapShot.RemoveRange(1, _turnSnapShot.Count - 1);
        rewind(_turnSnapShot[0]);
    }

    // Opens or closes the piece board; the board stops play while it is open.
    public void Board()
    {
        if (DOTween.IsTweening("Board") || (!_boardOpened && _gameState != GameState.Idle)) {
            return;
        }

        DataManager.Instance.PlayAudio("Button");
        Sequence _boardSequence = DOTween.Sequence();
        _boardSequence.SetId("Board");

        if (!_boardOpened) {
            deselectCharacter();
            BalloonManager.Instance.closePopUpBalloon();
            _gameState = GameState.Initializing;
            _boardOpened = true;
            _board.AnimationShow(_boardSequence, () => { });
        } else {
            _board.AnimationClose(_boardSequence);
            _boardSequence.AppendCallback(() =>
            {
                _boardOpened = false;
                _gameState = GameState.Idle;
            });
        }
    }

    // Asks before leaving the stage.
    public void Exit()
    {
        if (_gameState == GameState.Idle) {
            showPopUp(PopUpTypes.Exit);
        }
    }

    // Back to the menu, which opens on the stage list of CurrentStage. A stage left before its
    // clear is saved as played; the editor goes back to the creator menu.
    public void BackToMenu()
    {
        if (DOTween.IsTweening("Leave")) {
            return;
        }

        DataManager.Instance.PlayAudio("Button");
        if (_isEditor) {
            DataManager.Instance.CurrentStage = -2;
        } else if (!_isCleared) {
            saveStage(false);
            sendStageEvent(false);
        }
        leaveDaily();
        changeScene("MainMenu");
    }

    public void NextStage()
    {
        if (!_isCleared || !hasNextStage() || DOTween.IsTweening("Leave")) {
            return;
        }

        DataManager.Instance.PlayAudio("Button");
        DataManager.Instance.ParseNextStageData();
        changeScene("GamePlay");
    }

    // Leaves the tutorial; play goes on from the board as it stands.
    public void RevertToNormalMode()
    {
        _inTutorial = false;
        DataManager.Instance.addTutorialStatus(TutorialSteps.GameTutorial);
        BalloonManager.Instance.closePopUpBalloon();
        gamePlay = MovePiece;
        _gameState = GameState.Idle;
    }

    public void GachaPopUpOutAnimation()
    {
        Sequence _gachaSequence = DOTween.Sequence();
        _gachaSequence.Append(_gachaPopUp.DOScale(Vector3.zero, 0.1f).SetEase(Ease.OutQuad));
        _gachaSequence.AppendCallback(() =>
        {
            _gachaPopUp.gameObject.SetActive(false);
        });
    }
    #endregion
}
