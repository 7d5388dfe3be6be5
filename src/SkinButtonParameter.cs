using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A skin grid button. IsLocked is stored only here, and the title and sprite pass straight through
/// to the UI.
/// </summary>
public class SkinButtonParameter : MonoBehaviour {
    public delegate void ButtonEvent(SkinType argType);
    [SerializeField]
    private Image _sprite;
    [SerializeField]
    private TextMeshProUGUI _title;
    [SerializeField]
    private Button _button;

    private bool _isLocked;
    public bool IsLocked {
        get { return _isLocked; }
        set { _isLocked = value; }
    }
    public Sprite Sprite {
        get { return _sprite.sprite; }
        set { _sprite.sprite = value; }
    }
    public string Title {
        get { return _title.text; }
        set { _title.text = value; }
    }

    public void AddListener(ButtonEvent argEvent, SkinType argSkin) {
        // The lambda captures argSkin, so every button reports its own skin.
        _button.onClick.AddListener(() => { argEvent(argSkin); });
    }
}
