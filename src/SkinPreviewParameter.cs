/*
 * Holds the skin preview widgets. Each enable hides both book animators, and changePage records
 * the turn direction.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class SkinPreviewParameter : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI _description;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private RectTransform _bookCover1;
    [SerializeField]
    private RectTransform _bookCover2;
    [SerializeField]
    private Animator _book1;
    [SerializeField]
    private Animator _book2;
    [SerializeField]
    private Button _chooseButton;
    [SerializeField]
    private Button _chooseButtonADS;
    [SerializeField]
    private RectTransform _bookRect;

    [SerializeField]
    private bool _changeLeft;
    [SerializeField]
    private bool _changeRight;

    private void OnEnable() {
        _book1.gameObject.SetActive(false);
        _book2.gameObject.SetActive(false);
    }

    /// <summary>
    /// true sets _changeLeft and false sets _changeRight; the other flag is cleared, so exactly one
    /// is set.
    /// </summary>
    public void changePage(bool argLeft) {
        if (argLeft) {
            _changeRight = false;
            _changeLeft = true;
        } else {
            _changeRight = true;
            _changeLeft = false;
        }
    }
}
