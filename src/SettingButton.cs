/*
 * Drives the settings panel: on each enable it fills the localized labels, rewires the Exit,
 * language and theme buttons, copies the stored volumes into the sliders and sets the undo and
 * hint switches. The language and theme buttons ignore presses while a "Sound" tween runs.
 * tweenSetting slides the panel under the "Setting" id, which MenuManager's Next and Back kill
 * when they close an open panel. DataManager holds every setting, and the toggles save through it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class SettingButton : MonoBehaviour {
    
    [SerializeField]
    private Slider _sliderMusic;
    [SerializeField]
    private Slider _sliderSFX;
    [SerializeField]
    private Button _undo;
    [SerializeField]
    private Button _hint;
    [SerializeField]
    private float _buttonDescriptionWidth = 110f;
    [SerializeField]
    private float _spinningMultiplier = 90f;
    [SerializeField]
    private Button _languageSprite;
    [SerializeField]
    private Button _themeSprite;
    [SerializeField]
    private Button _achievementSprite;

    [Header ("Sprites")]
    [SerializeField]
    private Sprite[] _onOff;
    [SerializeField]
    private Sprite[] _stick;
    [SerializeField]
    private Sprite[] _language;
    [SerializeField]
    private Sprite[] _theme;
    [SerializeField]
    private Sprite[] _achievement;

    [Header ("Texts")]
    [SerializeField]
    private TextMeshProUGUI _title;
    [SerializeField]
    private TextMeshProUGUI _volumeMusic;
    [SerializeField]
    private TextMeshProUGUI _volumeSFX;
    [SerializeField]
    private TextMeshProUGUI _undoText;
    [SerializeField]
    private TextMeshProUGUI _hintText;
    [SerializeField]
    private TextMeshProUGUI _languageText;
    [SerializeField]
    private TextMeshProUGUI _themeText;
    [SerializeField]
    private TextMeshProUGUI _achievementText;
    [SerializeField]
    private Toggle _timerToggle;
    [SerializeField]
    private Button _exit;

    private bool _startTween = false;
    private bool _isTween;
    /// <summary>
    /// x position checkStatus slides the panel back to.
    /// </summary>
    private float _originalPos;
    private float _width;
    /// <summary>
    /// Panel slide time; Update keeps it between 0.16 and 1 second, so 0.05 becomes 0.16.
    /// </summary>
    private float _duration;
    private float _buttonWidth;
    private RectTransform _transform;
    private Slider _themeSlider;

    /// <summary>
    /// Runs on every activation, so the texts pick up the current language and the sliders the
    /// current volumes.
    /// </summary>
    private void OnEnable () {
        _title.text = DataManager.Instance.TextList["TXT1910"];
        _volumeMusic.text = DataManager.Instance.TextList["TXT1920"];
        _volumeSFX.text = DataManager.Instance.TextList["TXT1930"];
        _undoText.text = DataManager.Instance.TextList["TXT1940"];
        _hintText.text = DataManager.Instance.TextList["TXT1950"];
        _languageText.text = DataManager.Instance.TextList["TXT1960"];
        _themeText.text = DataManager.Instance.TextList["TXT1970"];
        _achievementText.text = DataManager.Instance.TextList["TXT1980"];
        // OnEnable runs on every activation, so the listeners it added before are removed first and
        // one click calls each handler once.
        _exit.onClick.RemoveAllListeners ();
        _exit.onClick.AddListener (() => { checkStatus (); });
        _languageSprite.onClick.RemoveAllListeners ();
        _languageSprite.onClick.AddListener (() => { languageButton (); });
        _themeSprite.onClick.RemoveAllListeners ();
        _themeSprite.onClick.AddListener (() => { themeButton (); });

        _sliderMusic.value = DataManager.Instance.VolumeBGM;
        _sliderSFX.value = DataManager.Instance.VolumeSFX;
        checkUndoHint ();
    }

    private void Start () {
        _buttonWidth = 310;
    }

    private void Update () {
        _duration = Mathf.Clamp (_duration, 0.16f, 1f);

        // While the game is paused, the sliders are set from the stored volumes every frame.
        if (DataManager.Instance.PauseGame) {
            _sliderMusic.value = DataManager.Instance.VolumeBGM;
            _sliderSFX.value = DataManager.Instance.VolumeSFX;
        }
    }

    /// <summary>
    /// Uses the same keys as OnEnable; languageButton calls it right after DataManager switches
    /// language.
    /// </summary>
    public void changeLanguage () {
        _title.text = DataManager.Instance.TextList["TXT1910"];
        _volumeMusic.text = DataManager.Instance.TextList["TXT1920"];
        _volumeSFX.text = DataManager.Instance.TextList["TXT1930"];
        _undoText.text = DataManager.Instance.TextList["TXT1940"];
        _hintText.text = DataManager.Instance.TextList["TXT1950"];
        _languageText.text = DataManager.Instance.TextList["TXT1960"];
        _themeText.text = DataManager.Instance.TextList["TXT1970"];
        _achievementText.text = DataManager.Instance.TextList["TXT1980"];
    }

    public void languageButton () {
        if (DOTween.IsTweening ("Sound")) {
            return;
        }

        DataManager.Instance.changeLanguage ();
        changeLanguage ();
    }

    public void themeButton () {
        if (DOTween.IsTweening ("Sound")) {
            return;
        }

        // Cycles through themes 0 to MaxTheme and wraps: with MaxTheme 4, theme 4 steps to 5 and
        // is reset to 0. The choice is applied and then saved with the sound data.
        ThemeManager.Instance.CurrentTheme++;
        if (ThemeManager.Instance.CurrentTheme > ThemeManager.Instance.MaxTheme) {
            ThemeManager.Instance.CurrentTheme = 0;
        }
        ThemeManager.Instance.Theme (true);

        // When DataManager.IsStart is true it finds the object named Menu Manager and calls its
        // Reset, which needs that object to exist in the scene.
        if (DataManager.Instance.IsStart) {
            GameObject.Find ("Menu Manager").GetComponent<MenuManager> ().Reset ();
        }
        DataManager.Instance.SaveSoundData ();
    }

    /// <summary>
    /// The "Setting" id lets checkStatus and MenuManager's Next and Back kill this slide.
    /// </summary>
    public void tweenSetting (float targetX, float duration, bool keepActive) {
        Sequence seq = DOTween.Sequence ();
        seq.SetId ("Setting");
        // OnComplete is set on the sequence, not the tween. Closing deactivates the panel only
        // when keepActive is false.
        seq.Append (_transform.DOAnchorPos (new Vector2 (targetX, _transform.anchoredPosition.y), duration)).OnComplete (() => 
        {
            if (!keepActive) _setting.gameObject.SetActive (false);
            _setting.blocksRaycasts = true;
        });
    }

    private void themeSlider () {
        if (_themeSlider.value <= 0.2f) {
            ThemeManager.Instance.CurrentTheme = 0;
        } else if (_themeSlider.value <= 0.4f) {
            ThemeManager.Instance.CurrentTheme = 1;
        } else if (_themeSlider.value <= 0.6f) {
            ThemeManager.Instance.CurrentTheme = 2;
        } else if (_themeSlider.value <= 0.8f) {
            ThemeManager.Instance.CurrentTheme = 3;
        } else if (_themeSlider.value <= 1f) {
            ThemeManager.Instance.CurrentTheme = 4;
        }
    }

    /// <summary>
    /// In Daily mode both switches are off. Otherwise a switch is on only when its value is above
    /// 1, as the toggles use 1 for off. An off button gets a pink-red label and a disabled tint at
    /// 0.4 alpha.
    /// </summary>
    private void checkUndoHint () {
        if (DataManager.Instance.StageData.StageMode != Modes.Daily) {
            if (DataManager.Instance.useUndo > 1) {
                _undo.interactable = true;
                _undo.image.sprite = _onOff[1];
            } else {
                _undo.interactable = false;
                _undo.image.sprite = _onOff[0];
            }
            if (DataManager.Instance.useHint > 1) {
                _hint.interactable = true;
                _hint.image.sprite = _onOff[1];
            } else {
                _hint.interactable = false;
                _hint.image.sprite = _onOff[0];
            }
        } else {
            _undo.interactable = false;
            _undo.image.sprite = _onOff[0];
            _hint.interactable = false;
            _hint.image.sprite = _onOff[0];
        }

        if (!_undo.interactable) {
            Color disabledRed = new Color32 (255, 141, 141, 255);
            _undoText.color = disabledRed;
            ColorBlock colors = _undo.colors;
            disabledRed.a = 0.4f;
            colors.disabledColor = disabledRed;
            _undo.colors = colors;
        }
        if (!_hint.interactable) {
            Color disabledRed = new Color32 (255, 141, 141, 255);
            _hintText.color = disabledRed;
            ColorBlock colors = _hint.colors;
            disabledRed.a = 0.4f;
            colors.disabledColor = disabledRed;
            _hint.colors = colors;
        }

    }

    /// <summary>
    /// Stops the panel tweens, calls TapSetting(true), then slides the panel to _originalPos and
    /// deactivates it when the slide ends.
    /// </summary>
    private void checkStatus () {
        DOTween.Kill ("Setting");
        DOTween.Kill ("Setting", true);
        TapSetting (true);
        tweenSetting (_originalPos, _duration, false);
    }

    /// <summary>
    /// Outside Daily mode it toggles between 1 (off) and an on value of 10 when purchaseStatus is
    /// set, 3 otherwise; for example 3 becomes 1 and 1 becomes 3 without a purchase. The game is
    /// saved either way.
    /// </summary>
    private void undoToggle () {
        DataManager.Instance.PlayAudio ("Button");

        if (DataManager.Instance.StageData.StageMode != Modes.Daily) {
            if (DataManager.Instance.useUndo != 1) {
                DataManager.Instance.useUndo = 1;
                _undo.image.sprite = _onOff[0];
            } else {
                if (DataManager.Instance.purchaseStatus)
                    DataManager.Instance.useUndo = 10;
                else
                    DataManager.Instance.useUndo = 3;
                _undo.image.sprite = _onOff[1];
            }
        }
        DataManager.Instance.SaveGame ();
    }

    /// <summary>
    /// Same as undoToggle, with an on value of 5 after a purchase and 3 otherwise.
    /// </summary>
    private void hintToggle () {
        DataManager.Instance.PlayAudio ("Button");

        if (DataManager.Instance.StageData.StageMode != Modes.Daily) {
            if (DataManager.Instance.useHint != 1) {
                DataManager.Instance.useHint = 1;
                _hint.image.sprite = _onOff[0];
            } else {
                if (DataManager.Instance.purchaseStatus)
                    DataManager.Instance.useHint = 5;
                else
                    DataManager.Instance.useHint = 3;
                _hint.image.sprite = _onOff[1];
            }
        }
        DataManager.Instance.SaveGame ();
    }
}
