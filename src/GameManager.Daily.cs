using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

// The daily puzzle, the chance skin offered when a stage ends, and the tutorial of the first stage.
public partial class GameManager : MonoBehaviour
{
    private TutorialCursorScript _tutorialCursor;
    private Modes _modeBeforeDaily;
    private SkinType _chanceSkin;
    private bool _isDaily;
    private bool _inTutorial;

    #region Daily
    // The menu opens the daily with CurrentStage -1, and it stays so while it plays. Today's
    // puzzle is one of the Daily mode's stages, chosen by DataManager's daily date.
    private void loadDaily()
    {
        if (DataManager.Instance.CurrentStage != -1) {
            return;
        }

        _isDaily = true;
        _modeBeforeDaily = DataManager.Instance.StageData.StageMode;

        TextAsset[] _stages = Resources.LoadAll<TextAsset>("StageData/" + (char)('a' + (int)Modes.Daily));
        int _day = (DataManager.Instance.DailyDate - System.DateTime.MinValue).Days;
        DataManager.Instance.StageData.SerializeStageData(_stages[_day % _stages.Length].text);
    }

    // Undo and hint are off in the daily puzzle.
    private void startDaily()
    {
        if (!_isDaily) {
            return;
        }

        _stageText.text = CurrentMode.GetStageName();
        _helperButtonContainer.gameObject.SetActive(false);
    }

    // SaveGame's daily branch gives its star whatever the result, so only a clear is saved. The
    // menu congratulates on the stars it gave: none after the first clear of the day.
    private void saveDaily(bool argGetStar)
    {
        if (!argGetStar) {
            return;
        }

        int _star = DataManager.Instance.Star;
        DataManager.Instance.SaveGame(true);
        DataManager.Instance.DailyStarAmount = DataManager.Instance.Star - _star;
    }

    // The menu opens on the mode select with the mode it showed before.
    private void leaveDaily()
    {
        if (_isDaily) {
            DataManager.Instance.ChangeMode(_modeBeforeDaily);
        }
    }
    #endregion

    #region Chance
    // A stage that ends with the cooldown run out offers a locked skin at its discounted price.
    private void showChance()
    {
        if (DataManager.Instance.ChanceCoolDown > 0) {
            return;
        }

        _chanceSkin = DataManager.Instance.triggerChance();
        if (_chanceSkin == SkinType.Last) {
            return;
        }

        // triggerChance leaves the skin's sprites in SpriteList: the pop-up shows its King, and
        // the board gets the player's skin back.
        _gachaPopUp.GetComponentInChildren<Image>().sprite = DataManager.Instance.SpriteList[(int)CharacterTypes.King];
        DataManager.Instance.LoadSprite();

        // This assumes child order: the title, the skin, then the price.
        TextMeshProUGUI[] _texts = _gachaPopUp.GetComponentsInChildren<TextMeshProUGUI>();
        _texts[0].text = DataManager.Instance.TextList["TXT0670"];
        _texts[1].text = string.Format(DataManager.Instance.TextList["TXT0320"], _chanceSkin.GetSkinName());
        _texts[2].text = string.Format(DataManager.Instance.TextList["TXT0280"], IAPManager.Instance.GetPrice(IAPManager.Instance.GetID(_chanceSkin, true)));

        _gachaPopUp.localScale = Vector3.zero;
        _gachaPopUp.gameObject.SetActive(true);

        Sequence _gachaSequence = DOTween.Sequence();
        _gachaSequence.Append(_gachaPopUp.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack)
            .OnStart(() =>
            {
                DataManager.Instance.PlayAudio("Pop");
            }));
    }

    // The chance pop-up's buy button. A paid purchase unlocks the skin through
    // DataManager.unlockSkin, which closes the pop-up.
    public void BuyChance()
    {
        DataManager.Instance.PlayAudio("Button");
        IAPManager.Instance.BuySkinChance(_chanceSkin);
    }
    #endregion

    #region Tutorial
    // The first stage of the first mode plays the tutorial until it has been completed once.
    private void startTutorial()
    {
        if (CurrentMode != Modes.KingsPloyS || DataManager.Instance.CurrentStage != 1) {
            return;
        }

        DataManager.Instance.LoadTutorialData();
        if (!DataManager.Instance.IsInTutorial) {
            return;
        }

        _inTutorial = true;
        _tutorialCursor = FindObjectOfType<TutorialCursorScript>();
        _tutorialCursor.changeArrowDirection();
    }

    // A touch on the board in the tutorial: the mover of a Move step may be selected, and the
    // step's own capture or tap plays and moves the cursor on. An Info step moves on by itself,
    // or at a touch once it may be skipped.
    private bool tutorialAllows(Character argChara)
    {
        if (!_inTutorial) {
            return true;
        }

        MovementSequence _move = _tutorialCursor.CurrentMove;
        if (_move == null || !_tutorialCursor.DoneChanging) {
            return false;
        }

        bool _onFrom = argChara != null && argChara.TilePosition == _move.from;
        bool _onTo = argChara != null && argChara.TilePosition == _move.to;
        switch (_move.type) {
            case TutorialCommands.Move:
                if (_onFrom) {
                    return true;
                }
                if (_onTo && _targetList.Contains(argChara) && _selectedCharacter.TilePosition == _move.from) {
                    _tutorialCursor.changeArrowDirection();
                    return true;
                }
                break;
            case TutorialCommands.Tap:
                if (_onTo) {
                    _tutorialCursor.changeArrowDirection();
                    return true;
                }
                break;
            case TutorialCommands.Info:
                if (_tutorialCursor.canBeSkipped) {
                    _tutorialCursor.changeArrowDirection();
                }
                return false;
        }

        refuseTutorial();
        return false;
    }

    // Undo and Restart wait for their own step in the tutorial.
    private bool tutorialAllows(TutorialCommands argCommand)
    {
        if (!_inTutorial) {
            return true;
        }

        MovementSequence _move = _tutorialCursor.CurrentMove;
        if (_move != null && _tutorialCursor.DoneChanging && _move.type == argCommand) {
            _tutorialCursor.changeArrowDirection();
            return true;
        }

        refuseTutorial();
        return false;
    }

    private void refuseTutorial()
    {
        DataManager.Instance.PlayAudio("Error");
        _tutorialCursor.changeText(DataManager.Instance.TextList["TXT0660"], true);
    }
    #endregion
}
