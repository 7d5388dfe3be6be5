using System.Collections.Generic;
using UnityEngine;

// The hint: a search of the captures for a line that clears the stage, on the pieces' logical
// state only. The level editor asks the same search whether a level can be cleared.
public partial class GameManager : MonoBehaviour
{
    // The line the last search found, null when there is none. It holds while _hintProcessDone
    // does, that is until the board changes.
    private List<KeyValuePair<Character, Character>> _hintLine;

    // Marks the first capture of a line that clears the stage, or says that none is left. Showing
    // the same result again spends no hint.
    public void Hint()
    {
        if (_isCleared || _gameState != GameState.Idle || _isDaily) {
            return;
        }

        if (!_hintProcessDone) {
            if (DataManager.Instance.HintLimit <= 0) {
                DataManager.Instance.PlayAudio("Error");
                _warningText.color = Color.red;
                _warningText.text = DataManager.Instance.TextList["TXT0630"];
                return;
            }

            _hintLine = searchWinningLine();
            _hintProcessDone = true;

            // Only a shown capture spends a hint.
            if (_hintLine != null) {
                DataManager.Instance.HintLimit--;
                _hintCount++;
                AnalyticsManager.Instance.AddHintEvent();
            }
        }

        DataManager.Instance.PlayAudio("Button");
        deselectCharacter();

        if (_hintLine == null) {
            BalloonManager.Instance.popUpBalloon(_activeCamera, Character.GetKeyCharacter(), DataManager.Instance.TextList["TXT0650"]);
            return;
        }

        Character _mover = _hintLine[0].Key;
        markTile(_mover.TilePosition, new Color32(0, 0, 255, 150));
        markTile(_hintLine[0].Value.TilePosition, new Color32(255, 0, 0, 150));
        BalloonManager.Instance.popUpBalloon(_activeCamera, _mover, DataManager.Instance.TextList["TXT0640"]);
    }

    // The captures (mover, target), from the board as it stands, that leave only the key piece;
    // null when there are none. The board is left exactly as it was.
    private List<KeyValuePair<Character, Character>> searchWinningLine()
    {
        List<KeyValuePair<Character, Character>> _line = new List<KeyValuePair<Character, Character>>();
        if (searchCaptures(_line, new HashSet<string>())) {
            return _line;
        }
        return null;
    }

    // Depth first. Each capture is played by takeCharacter without a sequence, searched on, then
    // taken back piece by piece, so every piece keeps its place in the lists. LoadState is not
    // used here: it hands pieces out of the pool by type, which can swap a piece on the board for
    // a pooled one. argVisited keeps the boards searched already; none of them clears.
    private bool searchCaptures(List<KeyValuePair<Character, Character>> argLine, HashSet<string> argVisited)
    {
        if (CharaCount <= 1 && Character.GetKeyCharacter() != null) {
            return true;
        }

        if (!argVisited.Add(SaveState())) {
            return false;
        }

        foreach (Character _mover in CharaList.ToArray()) {
            foreach (Character _target in getTargets(_mover)) {
                int _index = CharaList.IndexOf(_target);
                int _usedIndex = _usedCharacterPoolList.IndexOf(_target);
                Vector2 _from = _mover.TilePosition;
                CharacterPawn _pawn = _mover as CharacterPawn;
                PawnTypes _job = _pawn != null ? _pawn.PawnType : PawnTypes.Normal;
                // A pawn's TrueEvent without a sequence changes its sprite at once.
                Sprite _sprite = _mover.Sprite.sprite;

                takeCharacter(_mover, _target, null);
                argLine.Add(new KeyValuePair<Character, Character>(_mover, _target));
                bool _found = searchCaptures(argLine, argVisited);

                _unusedCharacterPoolList.Remove(_target);
                _usedCharacterPoolList.Insert(_usedIndex, _target);
                CharaList.Insert(_index, _target);
                if (_target.CharacterType != CharacterTypes.Star) {
                    CharaCount++;
                }

                if (_pawn != null) {
                    _pawn.DoUndoForPawn(_from.x, _from.y, _pawn.ColorType, _pawn.IsCooldown, _job, true);
                } else {
                    _mover.doUndo(_from.x, _from.y, _mover.ColorType, _mover.IsCooldown, true);
                }
                _mover.Sprite.sprite = _sprite;

                if (_found) {
                    return true;
                }
                argLine.RemoveAt(argLine.Count - 1);
            }
        }

        return false;
    }
}
