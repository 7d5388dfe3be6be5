/*
 * Runs the touch-driven level editor: it picks up pieces and special tiles, drags them over the
 * grid, drops them, validates the level before a test run, and restores the editor after a test.
 * SelectPiece and DragPiece take turns in the gamePlay delegate. SelectPiece starts a drag and
 * installs DragPiece when its tween ends, and DragPiece puts SelectPiece back once the finger
 * lifts. While a tween runs, gamePlay is null and the event system is disabled, so no input is
 * handled. The two handlers share _isTouching, _selectedPiece, _selectedSprite, _grabbedCharacter
 * and _currentSelectedTilePosition. Submit gates the test run, and CancelTest hides the board
 * reset behind a panel flash that calls resetTestStage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Tilemaps;
using Firebase.Analytics;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Starts at most one drag per touch. If the event system has a selected palette button tagged
    /// "Editor", that choice is lifted. If nothing is selected and the board has characters or
    /// special tiles, the character or special tile under the finger is lifted instead. Both paths
    /// show _selectedSprite at the finger, block input during a short tween, and then hand control
    /// to DragPiece.
    /// </summary>
    private void SelectPiece()
    {
        // Only the first touch is read. _verifInput records whether any finger is down during this
        // call.
        if (Input.touchCount > 0)
        {
            _verifInput = true;
            _touch = Input.GetTouch(0);
        }
        else
        {
            _verifInput = false;
        }

        if (_verifInput)
        {
            // _isTouching latches on the first call with a finger down, so a held finger returns
            // here on later calls and cannot start a second selection. The latch is cleared only
            // once no touch is present. The warning text is wiped at the start of each new touch.
            if (!_isTouching)
            {
                _isTouching = true;

                _warningText.text = string.Empty;
                _warningText.color = Color.red;
            }
            else
            {
                return;
            }

            Ray _ray = _activeCamera.ScreenPointToRay(_touch.position);
            // Converts screen pixels into the UI reference space held in _screenSize. For example,
            // a touch at x 540 on a 1080-pixel-wide screen with _screenSize.x of 720 gives 360.
            Vector2 _uiPos = new Vector2(_touch.position.x / Screen.width * _screenSize.x, _touch.position.y / Screen.height * _screenSize.y);

            // Rebuilds the event system's list of input modules before currentSelectedGameObject
            // is read.
            _eventSystem.UpdateModules();

            GameObject _selectedObject = _eventSystem.currentSelectedGameObject;
            if (_selectedObject != null)
            {
                // Selected UI objects with any other tag end the call while the touch stays
                // latched, so no board pick happens until the finger is lifted.
                if (_selectedObject.tag == "Editor")
                {
                    // Palette buttons are looked up by GameObject name, so each button's name must
                    // be a key of _editorChoiceDictionary. UsePiece is called before ChoiceType is
                    // checked.
                    _selectedPiece = _editorChoiceDictionary[_selectedObject.name];
                    _selectedPiece.UsePiece();

                    if (_selectedPiece.ChoiceType != PieceParameter.ChoiceTypes.None)
                    {
                        // Taking a Star piece from the palette clears _getStar. DragPiece sets it
                        // back to true if the star is dropped off the board.
                        if(_selectedPiece.ChoiceType == PieceParameter.ChoiceTypes.Piece && _selectedPiece.CharacterType == CharacterTypes.Star)
                        {
                            _getStar = false;
                        }

                        Sprite _sprite = _selectedObject.GetComponent<Image>().sprite;
                        popUpPos = _selectedObject.transform.position;

                        // The floating sprite is created once and reused for every drag. Its
                        // anchors sit at the parent's bottom-left corner, so anchoredPosition
                        // lines up with the _uiPos coordinates computed above.
                        if(_selectedSprite == null)
                        {
                            GameObject _select = new GameObject("Current Selected Sprite");
                            _select.transform.SetParent(_UIGroup.transform);

                            _select.tag = "Piece";

                            _select.name = "Current Selected Sprite";
                            _selectedSprite = _select.AddComponent<Image>();

                            _selectedSprite.rectTransform.pivot = new Vector2(0.5f, 0.5f);

                            _selectedSprite.rectTransform.anchorMax = Vector2.zero;
                            _selectedSprite.rectTransform.anchorMin = Vector2.zero;

                            _selectedSprite.rectTransform.localScale = new Vector3(0.7f, 0.7f, 1);
                            _selectedSprite.color = Color.white;
                        }

                        _selectedSprite.sprite = _sprite;
                        // Size and scale are reset on every pick because the previous drop shrank
                        // the sprite to zero.
                        _selectedSprite.rectTransform.sizeDelta = (_selectedObject.transform as RectTransform).sizeDelta;
                        _selectedSprite.transform.position = popUpPos;
                        _selectedSprite.rectTransform.localScale = new Vector3(0.7f, 0.7f, 1);
                        _selectedSprite.gameObject.SetActive(true);

                        // (-1,-1) is the "no valid drop tile" sentinel. If the finger lifts while
                        // this value is set, DragPiece returns the piece to the palette.
                        _currentSelectedTilePosition = new Vector2(-1, -1);

                        // Input stays blocked while the sprite grows to 0.85 and then slides to
                        // the finger, each step taking 0.05 seconds. DragPiece becomes active only
                        // in OnComplete.
                        _eventSystem.enabled = false;
                        gamePlay = null;
                        Sequence _showPiece = DOTween.Sequence();

                        _showPiece.Append(_selectedSprite.rectTransform.DOScale(new Vector3(0.85f, 0.85f, 1), 0.05f).SetEase(Ease.OutQuad));
                        _showPiece.Append(_selectedSprite.rectTransform.DOAnchorPos(_uiPos, 0.05f).SetEase(Ease.OutQuad));
                        _showPiece.OnComplete(() =>
                        {
                            // Any edit to the board invalidates earlier hint and submit results.
                            resetSubmitStatus();
                            gamePlay = DragPiece;
                        });
                    }
                }
                else
                {
                    return;
                }
            }
            else if (CharaList.Count != 0 || _specialTilePool.Count != 0)
            {
                RaycastHit _hit = new RaycastHit();
                // Layer 12 is the layer DragPiece gives placed tiles. The hit tile's x and z
                // become the grid key used by TileDict and Character.GetCharacterAt.
                if (Physics.Raycast(_ray, out _hit, 100, (1 << 12)))
                {
                    Vector3 _pos = _hit.transform.position;
                    Vector2 TilePosition = new Vector2(_pos.x, _pos.z); 

                    Character _chara = Character.GetCharacterAt(TilePosition);
                    
                    // If no character is registered at that tile, a second ray on layer 9 looks
                    // for a collider tagged "Piece" and takes its Character directly.
                    if(!_chara){
                        if (Physics.Raycast(_ray, out _hit, 100, (1 << 9)))
                        {
                            if (_hit.transform.CompareTag("Piece"))
                            {
                                _chara = _hit.transform.GetComponent<Character>();
                            }
                        }
                    }

                    bool _someThingToMove = false;

                    Sequence _showPiece = DOTween.Sequence();

                    // A lifted character leaves CharaList right away. A drop on the board appends
                    // it again, while a drop off the board sends it to the unused pool. Its
                    // GameObject name must be a palette key.
                    if (_chara)
                    {
                        _someThingToMove = true;
                        _grabbedCharacter = _chara;
                        _selectedPiece = _editorChoiceDictionary[_chara.name];

                        CharaList.Remove(_grabbedCharacter);

                        // CharaCount excludes stars. DragPiece applies the matching increment when
                        // the piece is dropped on the board.
                        if(_grabbedCharacter.CharacterType != CharacterTypes.Star){
                            CharaCount--;
                        }

                        _showPiece.Append(_grabbedCharacter.transform.DOScale(Vector3.zero, 0.03f).SetEase(Ease.InQuad));
                    }
                    else if(TileDict.ContainsKey(TilePosition))
                    {
                        Tile _tile = TileDict[TilePosition];

                        if(_tile.GetTileType() != TileType.NotSet){
                            _someThingToMove = true;
                            _selectedPiece = _editorChoiceDictionary[_tile.name];

                            Tile _normalTile = _normalTileDict[TilePosition];
                            Vector3 _normalTileSize = new Vector3(1, 0.5f, 1);
                            _normalTile.transform.SetParent(_tilesContainer);
                            _normalTile.transform.localScale = Vector3.zero;
                            
                            _showPiece.Append(_tile.transform.DOScale(Vector3.zero, 0.015f));
                            _showPiece.Append(_normalTile.transform.DOScale(_normalTileSize, 0.015f));
                            _showPiece.AppendCallback(() => {
                                // Full size is restored before the tile is pooled, so a later
                                // reuse does not appear at zero scale.
                                _tile.transform.localScale = _normalTileSize;
                                _tile.transform.SetParent(_tilesPoolContainer);
                                _specialTilePool.Remove(_tile);
                                _unusedSpecialTileList.Add(_tile);

                                // TileDict must point at the normal tile before neighbours are
                                // regenerated, otherwise the neighbour links would still lead to
                                // the removed special tile.
                                TileDict[TilePosition] = _normalTile;

                                _normalTile.GenerateTileNeighbours();

                                switch (_tile.GetTileType())
                                {
                                    // Removing a portal sets the index of both of its ends to 0.
                                    // DragPiece renumbers all portals when the drag ends.
                                    case TileType.Portal:
                                        TilePortal _portal = _tile as TilePortal;

                                        if (_portal.HavePair())
                                        {
                                            TilePortal _pair = TileDict[_portal.GetPair()] as TilePortal;
                                            _pair.SetIndex(0);
                                            _portal.SetIndex(0);
                                        }
                                        break;
                                }

                                // Walks every direction from N to W, relying on those enum values
                                // being contiguous, and relinks each existing neighbour to the
                                // restored tile.
                                for (TileNeighbours _dir = TileNeighbours.N; _dir <= TileNeighbours.W; _dir++)
                                {
                                    Tile _neighbour = _normalTile.GetTileNeighbour(_dir);
                                    if (_neighbour != null)
                                    {
                                        _neighbour.GenerateTileNeighbours();
                                    }
                                }
                            });
                        }
                    }

                    // The sprite comes from the palette entry matching the lifted object. It
                    // starts at zero scale and grows only after the removal tween in the same
                    // sequence. The drop target starts as the origin tile, so releasing without
                    // hovering another tile puts the piece back where it was.
                    if(_someThingToMove){
                        _selectedSprite.sprite = _selectedPiece.Sprite.sprite;
                        _selectedSprite.rectTransform.sizeDelta = (_selectedPiece.transform as RectTransform).sizeDelta;
                        _selectedSprite.rectTransform.anchoredPosition = _uiPos;
                        _selectedSprite.transform.localScale = Vector3.zero;
                        _selectedSprite.gameObject.SetActive(true);

                        _currentSelectedTilePosition = TilePosition;

                        _eventSystem.enabled = false;
                        gamePlay = null;

                        _showPiece.Append(_selectedSprite.rectTransform.DOScale(new Vector3(0.85f, 0.85f, 1), 0.03f).SetEase(Ease.OutQuad));
                        _showPiece.OnComplete(() =>
                        {
                            resetSubmitStatus();
                            gamePlay = DragPiece;
                        });
                    }
                }
            }
        }
        else
        {
            // Lifting the finger clears the latch so the next touch can select again.
            if (_isTouching)
            {
                _isTouching = false;
            }
        }
    }

    /// <summary>
    /// While a finger is down, each call raycasts the grid, updates the highlight and drop target,
    /// and moves the sprite to the finger. When the finger lifts, the piece is either returned (if
    /// the target is the (-1,-1) sentinel) or placed on the target tile. Control then goes back to
    /// SelectPiece.
    /// </summary>
    private void DragPiece()
    {
        if (Input.touchCount > 0)
        {
            _verifInput = true;
            _touch = Input.GetTouch(0);
        }
        else
        {
            _verifInput = false;
        }

        if (_verifInput)
        {
            RaycastHit _hit = new RaycastHit();

            Ray _ray = _activeCamera.ScreenPointToRay(_touch.position);
            Vector2 _uiPos = new Vector2(_touch.position.x / Screen.width * _screenSize.x, _touch.position.y / Screen.height * _screenSize.y);

            int _layerMask = 1 << 12;

            Character _charaFound = null;
            
            // The sprite follows the finger only while the ray hits layer 12. Otherwise it and the
            // drop target keep their last values.
            if (Physics.Raycast(_ray, out _hit, 100, _layerMask))
            {
                // Hovering the background hides the highlight and marks the drop as off-board.
                if (_hit.transform.CompareTag("Background"))
                {
                    if (_tileHighlight != null)
                    {
                        _tileHighlight.gameObject.SetActive(false);
                    }
                    _currentSelectedTilePosition = new Vector2(-1, -1);
                }

                if (_hit.transform.CompareTag("Tile"))
                {
                    Vector3 _cellPosition = _hit.transform.position;
                    Vector2 TilePosition = new Vector2(_cellPosition.x, _cellPosition.z);

                    _currentSelectedTilePosition = TilePosition;
                    _charaFound = Character.GetCharacterAt(TilePosition);

                    // The highlight prefab is loaded from Resources once, then reparented to
                    // whichever tile is hovered. Its local y offset of 0.501 places it just above
                    // 0.5.
                    if (_tileHighlight == null)
                    {
                        GameObject _highlightObject = (GameObject)Instantiate(Resources.Load("Prefabs/Tiles/Tile Highlight"));
                        _tileHighlight = _highlightObject.GetComponent<SpriteRenderer>();
                    }

                    _tileHighlight.gameObject.SetActive(true);
                    _tileHighlight.transform.SetParent(_hit.transform);
                    _tileHighlight.transform.localPosition = new Vector3(0,0.501f,0);

                    // Blue means the cell is empty and passable. Red resets the target to the
                    // sentinel, so releasing there returns the piece. Every hit tagged "Tile" must
                    // have its position in TileDict, or the lookup throws.
                    if (_charaFound == null && TileDict[TilePosition].GetTilePassability())
                    {
                        _tileHighlight.color = new Color32(0, 0, 255, 150);
                    }
                    else
                    {
                        _tileHighlight.color = new Color32(255, 0, 0, 150);
                        _currentSelectedTilePosition = new Vector2(-1, -1);
                    }
                }
                
                _selectedSprite.rectTransform.anchoredPosition = _uiPos;
            }
        }
        else
        {
            // Release is handled only once, because _isTouching is cleared here and gamePlay is
            // nulled until the code below restores it.
            if (_isTouching)
            {
                _isTouching = false;
                gamePlay = null;

                if (_tileHighlight != null)
                {
                    _tileHighlight.gameObject.SetActive(false);
                }

                // Off-board drop: the piece goes back where it came from.
                if (_currentSelectedTilePosition == new Vector2(-1, -1))
                {
                    switch (_selectedPiece.ChoiceType)
                    {
                        case PieceParameter.ChoiceTypes.Piece:
                            // A character lifted from the board was already removed from
                            // CharaList. It is now moved from the used pool to the unused pool,
                            // and the limit label and palette state are refreshed.
                            if(_grabbedCharacter != null){
                                _usedCharacterPoolList.Remove(_grabbedCharacter);
                                _unusedCharacterPoolList.Add(_grabbedCharacter);

                                _grabbedCharacter.transform.SetParent(_charactersPoolContainer);
                                _grabbedCharacter = null;

                                checkPieceLimit();
                            }
                            // The star becomes available again, undoing the flag cleared in
                            // SelectPiece.
                            if(_selectedPiece.CharacterType == CharacterTypes.Star){
                                _getStar = true;
                            }
                            break;
                        case PieceParameter.ChoiceTypes.Tile:
                            switch (_selectedPiece.TileType)
                            {
                                // Re-pairs the portals still in _specialTilePool in list order and
                                // numbers pairs from 1. Example: with pool [A paired with C, B, C,
                                // D], A and C get index 1, then unpaired B and D are linked to
                                // each other with index 2. A lone unpaired portal finds no partner
                                // and stays as it is.
                                case TileType.Portal:
                                    List<TilePortal> _portalList = new List<TilePortal>();

                                    for (int i = 0; i < _specialTilePool.Count; i++)
                                    {
                                        if (_specialTilePool[i].GetTileType() == TileType.Portal)
                                        {
                                            _portalList.Add(_specialTilePool[i] as TilePortal);
                                        }
                                    }

                                    int _count = 1;
                                    while (_portalList.Count != 0)
                                    {
                                        TilePortal _portal = _portalList[0];
                                        _portalList.RemoveAt(0);

                                        if (_portal.HavePair())
                                        {
                                            for (int i = 0; i < _portalList.Count; i++)
                                            {
                                                if (_portalList[i].TilePosition == _portal.GetPair())
                                                {
                                                    _portal.SetIndex(_count);
                                                    _portalList[i].SetIndex(_count);
                                                    _portalList.RemoveAt(i);
                                                    _count++;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            for (int i = 0; i < _portalList.Count; i++)
                                            {
                                                if (!_portalList[i].HavePair())
                                                {
                                                    _portal.InitializePortal(_count, _portalList[i].TilePosition, _normalTileDict[_portal.TilePosition]);
                                                    _portalList[i].InitializePortal(_count, _portal.TilePosition, _normalTileDict[_portalList[i].TilePosition]);
                                                    _portalList.RemoveAt(i);
                                                    _count++;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }
                            break;
                    }
                    // ReturnPiece is the counterpart of UsePiece. Input is restored at once here,
                    // without a tween.
                    _selectedPiece.ReturnPiece();
                    gamePlay = SelectPiece;
                    _eventSystem.enabled = true;
                    _selectedSprite.gameObject.SetActive(false);
                }
                else
                {
                    // Valid drop: the floating sprite shrinks, then the placed object is animated
                    // in the same sequence.
                    Sequence _updatePiece = DOTween.Sequence();

                    _updatePiece.Append(_selectedSprite.rectTransform.DOScale(new Vector3(0, 0, 1), 0.05f).SetEase(Ease.InQuad));

                    switch (_selectedPiece.ChoiceType)
                    {
                        case PieceParameter.ChoiceTypes.Piece:
                            // A moved character takes the target position and goes back to the end
                            // of CharaList. A new palette piece is created by addPiece, and the
                            // next lines treat the last CharaList entry as that new character.
                            if(_grabbedCharacter != null){
                                _grabbedCharacter.TilePosition = _currentSelectedTilePosition;
                                CharaList.Add(_grabbedCharacter);
                                _grabbedCharacter = null;
                            }
                            else{
                                addPiece(_selectedPiece.CharacterType, _selectedPiece.ColorType, _currentSelectedTilePosition);
                                checkPieceLimit();

                                CharaList[CharaList.Count - 1].name = _selectedPiece.name;
                                CharaList[CharaList.Count - 1].transform.localScale = Vector3.zero;
                            }

                            // Balances the decrement made when a non-star character was lifted.
                            if(_selectedPiece.CharacterType != CharacterTypes.Star){
                                CharaCount++;
                            }
                            
                            // Both branches leave the placed character last in CharaList, so this
                            // grows it to 0.7. New pieces were set to zero above, and lifted ones
                            // were shrunk to zero in SelectPiece.
                            _updatePiece.Append(CharaList[CharaList.Count - 1].transform.DOScale(new Vector3(0.7f, 0.7f, 1), 0.05f).SetEase(Ease.OutBack));

                            break;
                        case PieceParameter.ChoiceTypes.Tile:
                            // The normal tile at the target goes to the pool container but stays
                            // in _normalTileDict, so lifting the special tile later can restore
                            // it. The palette name, the "Tile" tag and layer 12 let SelectPiece
                            // and the raycasts find the tile again.
                            Tile _tile = getSpecialTile(_selectedPiece.TileType);

                            TileDict[_currentSelectedTilePosition].transform.SetParent(_tilesPoolContainer);
                            TileDict[_currentSelectedTilePosition] = _tile;

                            _tile.name = _selectedPiece.name;
                            _tile.gameObject.tag = "Tile";
                            _tile.gameObject.layer = 12;

                            _tile.transform.position = new Vector3(_currentSelectedTilePosition.x, 0, _currentSelectedTilePosition.y);
                            _tile.transform.SetParent(_tilesContainer);
                            
                            _tile.TilePosition = _currentSelectedTilePosition;

                            // The new tile and its four neighbours regenerate their links so
                            // movement on the grid sees the new tile.
                            _tile.GenerateTileNeighbours();
                            
                            for(TileNeighbours _dir = TileNeighbours.N; _dir <= TileNeighbours.W; _dir++){
                                Tile _neighbour = _tile.GetTileNeighbour(_dir);
                                if(_neighbour != null){
                                    _neighbour.GenerateTileNeighbours();
                                }
                            }

                            switch (_selectedPiece.TileType)
                            {
                                case TileType.Portal:
                                    // A new portal pairs with an unpaired pooled portal other than
                                    // itself (the last one found in pool order), and both get
                                    // index 1. With no partner it is set up with the (-1,-1) pair
                                    // and index 0. All portals are then renumbered as in the
                                    // off-board branch.
                                    TilePortal _tilePortal = _tile as TilePortal;
                                    TilePortal _pairTilePortal = null;

                                    List<TilePortal> _portalList = new List<TilePortal>();

                                    for (int i = 0; i < _specialTilePool.Count; i++)
                                    {
                                        if (_specialTilePool[i].GetTileType() == TileType.Portal)
                                        {
                                            TilePortal _portal = _specialTilePool[i] as TilePortal;                                            
                                            _portalList.Add(_portal);
                                            
                                            if(!_portal.HavePair() && _portal != _tilePortal)
                                            {
                                                _pairTilePortal = _portal;
                                            }
                                        }
                                    }

                                    if (_pairTilePortal != null)
                                    {
                                        _tilePortal.InitializePortal(1, _pairTilePortal.TilePosition, _normalTileDict[_tilePortal.TilePosition]);
                                        _pairTilePortal.InitializePortal(1, _tilePortal.TilePosition, _normalTileDict[_pairTilePortal.TilePosition]);
                                    }
                                    else
                                    {
                                        _tilePortal.InitializePortal(0, new Vector2(-1, -1), _normalTileDict[_tilePortal.TilePosition]);
                                    }

                                    // Renumbering starts again at 1, so the index given just above
                                    // can change once earlier pairs in the pool take lower
                                    // numbers.
                                    int _count = 1;
                                    while (_portalList.Count != 0)
                                    {
                                        TilePortal _portal = _portalList[0];
                                        _portalList.RemoveAt(0);

                                        if (_portal.HavePair())
                                        {
                                            for (int i = 0; i < _portalList.Count; i++)
                                            {
                                                if (_portalList[i].TilePosition == _portal.GetPair())
                                                {
                                                    _portal.SetIndex(_count);
                                                    _portalList[i].SetIndex(_count);
                                                    _portalList.RemoveAt(i);
                                                    _count++;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            for(int i = 0; i < _portalList.Count; i++)
                                            {
                                                if (!_portalList[i].HavePair())
                                                {
                                                    _portal.InitializePortal(_count, _portalList[i].TilePosition, _normalTileDict[_portal.TilePosition]);
                                                    _portalList[i].InitializePortal(_count, _portal.TilePosition, _normalTileDict[_portalList[i].TilePosition]);
                                                    _portalList.RemoveAt(i);
                                                    _count++;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }
                            break;
                    }

                    // Input goes back to SelectPiece only after the placement animation ends.
                    _updatePiece.OnComplete(() =>
                    {
                        gamePlay = SelectPiece;
                        _eventSystem.enabled = true;
                        _selectedSprite.gameObject.SetActive(false);
                    });
                }
            }
        }
    }

    /// <summary>
    /// A King is required in every mode. The two Pawns Journey modes also require a key character.
    /// </summary>
    private bool hasKingAndKeyCharacter()
    {
        if (Character.GetKing() != null)
        {
            if (CurrentMode != Modes.PawnsJourneyS && CurrentMode != Modes.PawnsJourneyL)
            {
                return true;
            }

            if(Character.GetKeyCharacter() != null){
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fills the localized limit label with the used-pool count and the limit. All palette choices
    /// are disabled once CharaList reaches _pieceLimit; for example, with a limit of 8, eight
    /// characters disable them and removing one re-enables them.
    /// </summary>
    private void checkPieceLimit()
    {
        _limitText.text = string.Format(DataManager.Instance.TextList["TXT1340"], _usedCharacterPoolList.Count, _pieceLimit);
        if (CharaList.Count >= _pieceLimit)
        {
            for(int i = 0; i < _pieceChoicesList.Count; i++)
            {
                _pieceChoicesList[i].DisablePiece();
            }
        }
        else
        {
            for(int i = 0; i < _pieceChoicesList.Count; i++)
            {
                _pieceChoicesList[i].EnablePiece();
            }
        }
    }

    /// <summary>
    /// Called whenever a drag begins, so an edited board must be checked again before it can be
    /// submitted.
    /// </summary>
    private void resetSubmitStatus(){
        _hintProcessDone = false;
        _canBeSubmitted = false;
    }

    /// <summary>
    /// Checks run in order, and the first failure writes its localized warning to _warningText and
    /// stops. Only a level that passes every check opens the TestingNotification pop-up.
    /// </summary>
    public void Submit()
    {
        if (!hasKingAndKeyCharacter())
        {
            if (CurrentMode != Modes.PawnsJourneyL && CurrentMode != Modes.PawnsJourneyS)
            {
                _warningText.text = DataManager.Instance.TextList["TXT1410"];
            }
            else
            {
                _warningText.text = DataManager.Instance.TextList["TXT1420"];
            }
        }
        else
        {
            // World's Gap levels start with 5 (small) or 11 (large) "Tile Empty" choices. If that
            // many remain, none has been placed.
            if(CurrentMode == Modes.WorldsGapS || CurrentMode == Modes.WorldsGapL)
            {
                int _startLimit = 5;

                if(CurrentMode == Modes.WorldsGapL){
                    _startLimit = 11;
                }

                if(_editorChoiceDictionary["Tile Empty"].Limit == _startLimit)
                {
                    _warningText.text = DataManager.Instance.TextList["TXT1430"];
                    return;
                }
            }

            // Portal levels start with 4 or 10 portals. An unchanged count means none was placed.
            // Because the start is even, an odd remainder means an odd number was placed; for
            // example, placing 3 of 4 leaves 1, which is rejected.
            if(CurrentMode == Modes.PortalS || CurrentMode == Modes.PortalL)
            {
                int _startLimit = 4;

                if(CurrentMode == Modes.PortalL){
                    _startLimit = 10;
                }

                int _leftOver = _editorChoiceDictionary["Tile Portal"].Limit;
                if (_leftOver == _startLimit)
                {
                    _warningText.text = DataManager.Instance.TextList["TXT1440"];
                    return;
                }

                if (_leftOver % 2 != 0)
                {
                    _warningText.text = DataManager.Instance.TextList["TXT1450"];
                    return;
                }


                // Rebuilds _specialTilePool so each portal sits right after its partner, which is
                // looked up through TileDict by the pair position. Each pair is recorded once in
                // _portalPairList because the partner is taken out of the pool before it is
                // visited. Non-portal tiles keep their relative order.
                List<Tile[]> _portalPairList = new List<Tile[]>();
                List<Tile> _reorderedTiles = new List<Tile>();
                while (_specialTilePool.Count != 0)
                {
                    if (_specialTilePool[0].GetTileType() == TileType.Portal)
                    {
                        Tile[] _portalPair = new TilePortal[2];
                        _portalPair[0] = _specialTilePool[0];
                        _portalPair[1] = TileDict[(_portalPair[0] as TilePortal).GetPair()];

                        _portalPairList.Add(_portalPair);
                        _reorderedTiles.Add(_portalPair[1]);
                        _specialTilePool.Remove(_portalPair[1]);
                    }

                    _reorderedTiles.Add(_specialTilePool[0]);
                    _specialTilePool.RemoveAt(0);
                }

                _specialTilePool.AddRange(_reorderedTiles);
                _reorderedTiles.Clear();

                // Every portal pair must have exactly one end occupied by a character and one
                // empty. A pair with both ends empty or both occupied fails the submit.
                while (_portalPairList.Count != 0)
                {
                    Tile[] _pair = _portalPairList[0];

                    bool _hasEmptyEnd = false;
                    bool _hasOccupiedEnd = false;

                    for (int j = 0; j < _pair.Length; j++)
                    {
                        Character _characterFound = Character.GetCharacterAt(_pair[j].TilePosition);

                        if (_characterFound != null)
                        {
                            _hasOccupiedEnd = true;
                        }
                        else
                        {
                            _hasEmptyEnd = true;
                        }
                    }

                    if (!_hasOccupiedEnd || !_hasEmptyEnd)
                    {
                        _portalPairList.Clear();
                        _warningText.text = DataManager.Instance.TextList["TXT1460"];
                        return;
                    }
                    else
                    {
                        _portalPairList.RemoveAt(0);
                    }
                }
            }
            showPopUp(PopUpTypes.TestingNotification);
        }
    }

    /// <summary>
    /// Leaves a test run and returns to editing. The top and bottom bars close, the panel flashes
    /// white, and resetTestStage runs at the flash peak so the board swap is hidden. Then the panel
    /// fades, the bars open, and editor input returns. Input stays off and the state is
    /// Initializing for the whole sequence.
    /// </summary>
    public void CancelTest()
    {
        _popUpShowUp = false;

        _eventSystem.enabled = false;

        gamePlay = null;
        noEvent = null;

        _gameState = GameState.Initializing;

        // If the panel is not already showing, it starts as transparent white, so DOColor fades it
        // in instead of jumping to white.
        if (_winPanel.color.a == 0 || !_winPanel.gameObject.activeInHierarchy)
        {
            _winPanel.color = new Color(1, 1, 1, 0);
        }

        _winPanel.gameObject.SetActive(true);

        Sequence _winPanelAnimation = DOTween.Sequence();

        _winPanelAnimation.SetId("Show");
        _winPanelAnimation.Append(_upper.DOAnchorPosY(0f, 0.2f).SetEase(Ease.OutQuad));
        _winPanelAnimation.Join(_bottom.DOAnchorPosY(0f, 0.2f).SetEase(Ease.OutQuad));

        _winPanelAnimation.Append(_winPanel.DOColor(Color.white, 0.2f).SetEase(Ease.OutFlash)
            .OnStart( () => 
            {
                DataManager.Instance.PlayAudio("Shine");
            }
        ));

        _winPanelAnimation.AppendCallback(resetTestStage);

        _winPanelAnimation.Append(_winPanel.DOFade(0, 0.2f).SetEase(Ease.OutFlash));

        // Moves the bars back out to -242 and 242.
        _winPanelAnimation.Append(_upper.DOAnchorPosY(-242f, 0.2f));
        _winPanelAnimation.Join(_bottom.DOAnchorPosY(242f, 0.2f));
        _winPanelAnimation.AppendCallback(() =>
        {
            _eventSystem.enabled = true;

            gamePlay = SelectPiece;

            _gameState = GameState.Idle;

            _winPanel.color = Color.clear;
            _winPanel.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Wraps from page 1 to the last page. Pages are 504 units apart, so page 3 sets x to -1008.
    /// </summary>
    public void Previous()
    {
        if(_currentPage == 1){
            _currentPage = _totalPage;
        }else{
            _currentPage--;
        }

        _editorContentParent.anchoredPosition = new Vector2(-(_currentPage - 1) * 504, 0);
    }


    /// <summary>
    /// Wraps from the last page back to 1, using the same 504-unit offset as Previous.
    /// </summary>
    public void Next()
    {
        if(_currentPage == _totalPage){
            _currentPage = 1;
        }else{
            _currentPage++;
        }

        _editorContentParent.anchoredPosition = new Vector2(-(_currentPage - 1) * 504, 0);
    }

    /// <summary>
    /// Restores the editor UI and closes any balloon. If snapshots exist, it reloads the first one,
    /// taken as the level stood before the test moves. Used characters are hidden before LoadState,
    /// then every character in CharaList is shown again, with those still on cooldown tinted grey.
    /// With no snapshots, only the UI reset and the animation stop happen.
    /// </summary>
    private void resetTestStage()
    {
        _editorHelperContainer.gameObject.SetActive(true);
        _helperButtonContainer.gameObject.SetActive(false);
        _editorBarContainer.gameObject.SetActive(true);
        _bottomUIContainer.gameObject.SetActive(false);
        _restartButton.interactable = false;

        BalloonManager.Instance.closePopUpBalloon(true,true);

        if (_turnSnapShot.Count != 0)
        {
            string _savedGameState = _turnSnapShot[0];

            // Later snapshots belong to the test run and are discarded, so the next test starts
            // with a fresh history.
            _turnSnapShot.Clear();

            for (int i = 0; i < _usedCharacterPoolList.Count; i++)
            {
                _usedCharacterPoolList[i].gameObject.SetActive(false);
            }

            LoadState(_savedGameState, false);


            foreach(Character _chara in CharaList)
            {
                _chara.gameObject.SetActive(true);
                if (_chara.IsCooldown > 0)
                {
                    _chara.Sprite.color = new Color32(128, 128, 128, 255);
                }
                else
                {
                    _chara.Sprite.color = new Color32(255, 255, 255, 255);
                }
            }

            // Recomputes possible moves for the restored board before control returns to the
            // editor.
            countPossibleMoves();
        }

        Character.DisableAllAnimation();
    }
}
