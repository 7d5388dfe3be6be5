/*
 * Sets up one selectable piece or tile button and tracks how many uses it has left. Awake picks a
 * sprite for pieces or, for tiles, overrides the limit in certain modes, and then shows the count.
 * UsePiece and ReturnPiece move the count down and up. The button greys out and stops taking
 * clicks at zero and is restored when a use comes back.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class PieceParameter : MonoBehaviour
{
    public enum ChoiceTypes
    {
        None = 0,
        Tile = 1,
        Piece = 2
    }

    [SerializeField] private ChoiceTypes _choiceType;
    [SerializeField] private CharacterTypes _characterType;
    [SerializeField] private ColorTypes _colorType;
    [SerializeField] private TileType _tileType;
    [SerializeField] private bool _isInfinity;
    [SerializeField] private int _limit;
    private Button _button;
    private TextMeshProUGUI _limitText;

    public Image Sprite
    { get { return _button.image; } }
    public ChoiceTypes ChoiceType
    { get { return _choiceType; } }
    public CharacterTypes CharacterType
    { get { return _characterType; } }
    public ColorTypes ColorType
    { get { return _colorType; } }
    public TileType TileType
    { get { return _tileType; } }
    public int Limit
    { get { return _limit; } }

    private void Awake()
    {
        _button = GetComponent<Button>();
        switch (_choiceType)
        {
            case ChoiceTypes.Piece:
                {
                    // The sprite index is a base of 0 or 10 plus the CharacterType value. In the
                    // PawnsJourney modes a pawn uses base 0 and any other character uses base 10.
                    // In other modes, black or white pieces use base 0 and other colours use base
                    // 10. For example, a non-pawn whose CharacterType value is 3 in PawnsJourneyL
                    // takes sprite 13.
                    int textureIndex;
                    if(GameManager.Instance.CurrentMode == Modes.PawnsJourneyL || GameManager.Instance.CurrentMode == Modes.PawnsJourneyS)
                    {
                        if(_characterType == CharacterTypes.Pawn)                        
                            textureIndex = 0;
                        else
                            textureIndex = 10;
                    }
                    else
                    {
                        if (_colorType == ColorTypes.Black || _colorType == ColorTypes.White)
                            textureIndex = 0;
                        else
                            textureIndex = 10;
                    }
                    if (_characterType != CharacterTypes.Star)
                    {
                        _button.image.sprite = DataManager.Instance.SpriteList[textureIndex + (int)CharacterType];
                    }
                    else
                    {
                        _button.image.sprite = DataManager.Instance.StarSprite;
                    }
                    _button.image.SetNativeSize();
                    break;
                }
            case ChoiceTypes.Tile:
                {
                    switch (GameManager.Instance.CurrentMode)
                    {
                        case Modes.WorldsGapL:
                            // For tiles in these two modes the serialized limit is replaced, and
                            // in other modes the Inspector value stands.
                            _limit = 11;
                            break;
                        case Modes.PortalL:
                            _limit = 10;
                            break;
                    }
                break;
                }
        }

        _limitText = GetComponentInChildren<TextMeshProUGUI>();

        updateLimitText();
    }

    //사용 가능 개수 사용
    public void UsePiece()
    {
        // A negative limit, shown as "--", keeps going down here and never equals zero, so use
        // does not disable such a piece.
        _limit--;
        updateLimitText();
        if (_limit == 0)
        {
            DisablePiece();
        }
    }

    //사용기능 개수 반환
    public void ReturnPiece()
    {
        _limit++;
        updateLimitText();
        EnablePiece();
    }

    //사용불가능 상태로 설정
    public void DisablePiece()
    {
        // The grey tint marks the piece as used up, and turning off raycastTarget stops the image
        // from receiving pointer clicks.
        _button.image.color = new Color32(100, 100, 100, 255);
        _button.image.raycastTarget = false;
    }

    //사용가능 상태로 설정
    public void EnablePiece()
    {
        // A piece with no uses left stays greyed even if it is re-enabled from elsewhere.
        if (_limit == 0)
            return;

        _button.image.color = Color.white;
        _button.image.raycastTarget = true;
    }

    //텍스트 값 설정
    private void updateLimitText()
    {
        if (_limit >= 0)
        {
            _limitText.text = _limit.ToString();
        }
        else
        {
            _limitText.text = "--";
        }
    }
}
