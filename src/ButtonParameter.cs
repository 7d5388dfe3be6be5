using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stage button of the stage list: its number, its star and whether it can be played yet.
/// </summary>
public class ButtonParameter : MonoBehaviour
{
    [SerializeField]
    private Button _button;
    [SerializeField]
    private TextMeshProUGUI _text;
    [SerializeField]
    private Image _imageStar;
    [SerializeField]
    private Image _lock;

    private bool _isLocked;

    public Button Button { get { return _button; } }
    public TextMeshProUGUI Text { get { return _text; } }
    public Image ImageStar { get { return _imageStar; } }

    // A locked stage shows the lock instead of its number and takes no tap.
    public bool IsLocked {
        get { return _isLocked; }
        set {
            _button.interactable = !value;
            _lock.gameObject.SetActive(value);
            _text.gameObject.SetActive(!value);
            _isLocked = value;
        }
    }
}
