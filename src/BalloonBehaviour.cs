/*
 * Drives a speech balloon whose sprite, text-area size and text position follow the length of the
 * message, mirrored for a left or right speaker. Start caches the sprite, text and canvas
 * references and applies the Big layout, so the setters work only after Start has run. Content
 * picks a BalloonType from the text length and then writes the text. Each layout stores its canvas
 * coordinates so SetSide can mirror them later. _sideSign holds 0 until SetSide is called, so any
 * layout applied before that puts the text at x = 0.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class BalloonBehaviour : MonoBehaviour
{
    [SerializeField] private Sprite[] _balloonSprites;
    private int _max, _sideSign;
    private float _xCanvasPos, _yCanvasPos;
    private TextMeshProUGUI _text;
    private RectTransform _canvasRect, _textRect;
    private SpriteRenderer _sprite;

    /// <summary>
    /// Gives the text rect and its parent canvas rect the same size, so the text fills the canvas
    /// area exactly.
    /// </summary>
    private Vector2 SetSize
    {
        set { _textRect.sizeDelta = _canvasRect.sizeDelta = value; }
    }

    public string Content
    {
        set
        {
            // Thresholds are inclusive: a 35-character message is Small, a 40-character one is
            // Medium, and anything over 55 characters is Big.
            if (value.Length <= 35)
                BalloonType = BalloonTypes.Small;
            else if (value.Length <= 55)
                BalloonType = BalloonTypes.Medium;
            else if (value.Length <= 85)
                BalloonType = BalloonTypes.Big;
            else
                BalloonType = BalloonTypes.Big;
            _text.text = value;
        }
    }

    public Side SetSide
    {
        set
        {
            // Left keeps the sprite unflipped with sign +1; any other side flips it and negates x.
            // For example, a Small layout's x of 0.536 becomes -0.536.
            if (value == Side.Left)
            {
                _sprite.flipX = false;
                _sideSign = 1;
            }
            else
            {
                _sprite.flipX = true;
                _sideSign = -1;
            }
            _canvasRect.anchoredPosition = new Vector2(_xCanvasPos * _sideSign, _yCanvasPos);
        }
    }

    public BalloonTypes BalloonType
    {
        set
        {
            // Each layout uses the current _sideSign, so the text keeps its side when the type
            // changes. The sprite indices used (3, 2 and 0) need at least four entries in
            // _balloonSprites.
            switch (value)
            {
                case BalloonTypes.Small:
                    _xCanvasPos = 0.536f;
                    _yCanvasPos = 0.444f;
                    _canvasRect.anchoredPosition = new Vector2(_xCanvasPos * _sideSign, _yCanvasPos);
                    SetSize = new Vector2(1.08f, 0.49f);
                    _sprite.sprite = _balloonSprites[3];
                    break;
                case BalloonTypes.Medium:
                    _xCanvasPos = 0.67f;
                    _yCanvasPos = 0.56f;
                    _canvasRect.anchoredPosition = new Vector2(_xCanvasPos * _sideSign, _yCanvasPos);
                    SetSize = new Vector2(1.04f, 0.68f);
                    _sprite.sprite = _balloonSprites[2];
                    break;
                case BalloonTypes.Big:
                    _xCanvasPos = 0.57f;
                    _yCanvasPos = 0.735f;
                    _canvasRect.anchoredPosition = new Vector2(_xCanvasPos * _sideSign, _yCanvasPos);
                    SetSize = new Vector2(1.29f, 0.9f);
                    _sprite.sprite = _balloonSprites[0];
                    break;
                case BalloonTypes.Surprise:
                    break;
            }
        }
    }

    private void Start()
    {
        _sprite = GetComponent<SpriteRenderer>();
        _text = GetComponentInChildren<TextMeshProUGUI>();
        _textRect = _text.rectTransform;
        // The canvas is taken to be the text's direct parent; if that parent isn't a
        // RectTransform, the cast yields null.
        _canvasRect = _textRect.parent as RectTransform;
        BalloonType = BalloonTypes.Big;
    }

    private void Update()
    {
    }
}
