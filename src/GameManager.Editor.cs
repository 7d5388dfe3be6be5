using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

// The level editor around SelectPiece, DragPiece and Submit (GameManager.cs): the palette, the
// test play and publishing; and a level by another player, rated once it is cleared.
public partial class GameManager : MonoBehaviour
{
    // Palette entries on one page; a page is 504 units wide (see Previous and Next).
    private const int _choicesPerPage = 5;

    private bool _isEditor;

    // CurrentStage -2: an empty board of the mode's size and the mode's palette. The editor runs as
    // stage 0, so pieces keep their palette names when LoadState names them (Character.doUndo).
    private void startEditor()
    {
        _isEditor = true;
        DataManager.Instance.CurrentStage = 0;
        DataManager.Instance.StageData.Clear();
        DataManager.Instance.StageData.StageSize = (int)CurrentMode % 2 == 0 ? 4 : 6;
        buildStage(DataManager.Instance.StageData);

        _stageText.text = CurrentMode.GetStageName();
        _editorHelperContainer.gameObject.SetActive(true);
        _editorBarContainer.gameObject.SetActive(true);
        _helperButtonContainer.gameObject.SetActive(false);
        _bottomUIContainer.gameObject.SetActive(false);
        _restartButton.interactable = false;

        List<string> _choices = getEditorChoices();
        for (int i = 0; i < _choices.Count; i++) {
            GameObject _choice = Instantiate(Resources.Load("Prefabs/UI/Editor/" + _choices[i]), _editorContentParent) as GameObject;
            _choice.name = _choices[i];
            (_choice.transform as RectTransform).anchoredPosition = new Vector2(i / _choicesPerPage * 504 + 52 + i % _choicesPerPage * 100, 0);

            PieceParameter _piece = _choice.GetComponent<PieceParameter>();
            _editorChoiceDictionary.Add(_choice.name, _piece);
            if (_piece.ChoiceType == PieceParameter.ChoiceTypes.Piece) {
                _pieceChoicesList.Add(_piece);
            }
        }

        _currentPage = 1;
        _totalPage = (_choices.Count + _choicesPerPage - 1) / _choicesPerPage;
        _pieceLimit = DataManager.Instance.StageData.StageSize * 2;
        checkPieceLimit();

        _eventSystem.enabled = true;
        gamePlay = SelectPiece;
        _gameState = GameState.Idle;
    }

    // Named as doUndo names a piece of stage 0 ("White King" in Ying, "King" elsewhere) and as
    // buildStage names a special tile; Submit looks the tiles up by these names.
    private List<string> getEditorChoices()
    {
        List<string> _choices = new List<string>();
        for (CharacterTypes _type = CharacterTypes.King; _type <= CharacterTypes.Rook; _type++) {
            if (CurrentMode == Modes.Ying) {
                _choices.Add(ColorTypes.White + " " + _type);
                _choices.Add(ColorTypes.Black + " " + _type);
            } else {
                _choices.Add(_type.ToString());
            }
        }

        switch (CurrentMode) {
            case Modes.PawnsJourneyS:
            case Modes.PawnsJourneyL:
                _choices.Add(CharacterTypes.Pawn.ToString());
                _choices.Add(CharacterTypes.Star.ToString());
                break;
            case Modes.WorldsGapS:
            case Modes.WorldsGapL:
                _choices.Add("Tile " + TileType.Empty);
                break;
            case Modes.PortalS:
            case Modes.PortalL:
                _choices.Add("Tile " + TileType.Portal);
                break;
        }
        return _choices;
    }

    // Submit's checks have passed. The hint's search tells whether the level can be cleared; the
    // pop-up offers a test play either way.
    private void showTestingNotification()
    {
        if (!_canBeSubmitted) {
            _canBeSubmitted = searchWinningLine() != null;
        }

        openPopUp(DataManager.Instance.TextList["TXT1350"], DataManager.Instance.TextList[_canBeSubmitted ? "TXT1360" : "TXT1370"], startTest, null);
    }

    // The editor's board is the first snapshot of the play; CancelTest brings it back.
    private void startTest()
    {
        hidePopUp();
        gamePlay = null;

        _editorHelperContainer.gameObject.SetActive(false);
        _editorBarContainer.gameObject.SetActive(false);
        _helperButtonContainer.gameObject.SetActive(true);
        _bottomUIContainer.gameObject.SetActive(true);
        _restartButton.interactable = true;

        startStage();
    }

    // A cleared test play shows that the level can be cleared; editing comes back after it.
    private void clearTest()
    {
        _canBeSubmitted = true;

        BalloonManager.Instance.popUpBalloon(_activeCamera, Character.GetKeyCharacter(), DialogueContents.Won);
        DataManager.Instance.PlayAudio("Shine");
        _warningText.color = new Color32(0, 150, 0, 255);
        _warningText.text = DataManager.Instance.TextList["TXT1380"];

        Sequence _testSequence = DOTween.Sequence();
        _testSequence.SetId("Move");
        _testSequence.AppendInterval(1f);
        _testSequence.AppendCallback(CancelTest);
    }

    // The editor bar's publish, with the name the player typed. Only a level known to be
    // clearable goes to the server.
    public void Publish(string argName)
    {
        if (!_isEditor || _gameState != GameState.Idle || gamePlay != SelectPiece) {
            return;
        }

        if (!_canBeSubmitted) {
            DataManager.Instance.PlayAudio("Error");
            _warningText.color = Color.red;
            _warningText.text = DataManager.Instance.TextList["TXT1390"];
            return;
        }

        DataManager.Instance.PlayAudio("Button");
        _eventSystem.enabled = false;
        _gameState = GameState.Initializing;

        // The id is read before DeserializeStage, which empties the lists it walks.
        StageData _stage = DataManager.Instance.StageData;
        _stage.EditorStageToStageData();
        string _id = _stage.CurrentStageID;
        string _data = _stage.DeserializeStage(ProfanityFilter.Instance.FilterWord(argName));

        NetManager.Instance.SubmitStage(_id, _data, DataManager.Instance.EditorStageMode, (argIsDone) => { }, showSubmitStatus);
    }

    private void showSubmitStatus(SubmitStatus argStatus)
    {
        _eventSystem.enabled = true;
        string _title = DataManager.Instance.TextList["TXT1400"];

        if (argStatus == SubmitStatus.Success) {
            openPopUp(_title, DataManager.Instance.TextList["TXT1470"], null, null);
        } else if (!GoogleAPIManager.Instance.HaveAuthenticated) {
            openPopUp(_title, DataManager.Instance.TextList["TXT1490"], null, null);
        } else {
            // NetManager answers Failed both for a refusal and for no connection; the version
            // check tells them apart.
            NetManager.Instance.GetWebVersion((argIsDone) =>
            {
                if (!argIsDone) {
                    return;
                }

                if (NetManager.Instance.HaveCheckedWebVersion) {
                    openPopUp(_title, DataManager.Instance.TextList["TXT1480"], null, null);
                } else {
                    openPopUp(DataManager.Instance.TextList["TXT1540"], DataManager.Instance.TextList["TXT1550"], null, null);
                }
            });
        }
    }

    // A level by another player (CurrentStage -3), once cleared: like (Yes) or dislike (No), then
    // back to the creator list.
    private void rateCreatorStage()
    {
        Sequence _rateSequence = DOTween.Sequence();
        _rateSequence.SetId("Move");
        _rateSequence.AppendInterval(1f);
        _rateSequence.AppendCallback(() =>
        {
            openPopUp(DataManager.Instance.TextList["TXT1520"], DataManager.Instance.TextList["TXT1530"], () => rateStage(true), () => rateStage(false));
        });
    }

    private void rateStage(bool argLike)
    {
        if (!_popUpShowUp) {
            return;
        }

        hidePopUp();
        NetManager.Instance.RateStage(argLike, (argIsDone) => { }, (argStatus) =>
        {
            changeScene("MainMenu");
        });
    }
}
