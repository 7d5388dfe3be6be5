using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkinPreviewParameter : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI _title;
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
    private Button _buyButton;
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
    /// This flips the preview book to a skin. The turn direction comes from the
    /// _changeLeft/_changeRight flags, which are cleared after use. Unlocks skip the book move and
    /// the button pop.
    /// </summary>
    public void previewSequence(Sequence argSeq, SkinType argSkinType, bool argIsLocked, bool argisUnlock = false) {
        if (_changeRight) {
            changePiece(argSkinType, argIsLocked);
            _book1.gameObject.SetActive(true);
            Vector3 temp = _book1.transform.localScale;
            argSeq.SetId("Loading");
            argSeq.Append(_book1.transform.DOScaleX(0, 0.05f).SetEase(Ease.OutQuad).OnStart(() => {
                DataManager.Instance.PlayAudio("Turn Skin Left");
            }).OnComplete(() => {
                _book2.gameObject.SetActive(false);
                _book1.transform.localScale = temp;
            }));
            if (!argisUnlock) {
                // This is a separate tween, not part of argSeq, so it starts at once and is not
                // killed with the sequence.
                _bookRect.DOAnchorPosX(25.4f, 0.25f).SetEase(Ease.Linear);
                argSeq.Join(_bookRect.DORotate(new Vector3(0, 0, -4.35f), 0.25f).SetEase(Ease.Linear));
            }
            _changeRight = false;
        } else if (_changeLeft) {
            changePiece(argSkinType, argIsLocked);
            _book2.gameObject.SetActive(true);
            Vector3 temp = _book2.transform.localScale;
            argSeq.SetId("Loading");
            argSeq.Append(_book2.transform.DOScaleX(0, 0.05f).SetEase(Ease.OutQuad).OnStart(() => {
                DataManager.Instance.PlayAudio("Turn Skin Left");
            }).OnComplete(() => {
                _book1.gameObject.SetActive(false);
                _book2.transform.localScale = temp;
            }));
            if (!argisUnlock) {
                _bookRect.DOAnchorPosX(20f, 0.25f).SetEase(Ease.Linear);
                argSeq.Join(_bookRect.DORotate(new Vector3(0, 0, 5.19f), 0.25f).SetEase(Ease.Linear));
            }

            _changeLeft = false;
        }
        if (!argisUnlock) {
            argSeq.Join(_chooseButton.transform.DOScale(new Vector3(0, 0, 1), 0.1f).SetEase(Ease.Flash));
            argSeq.Append(_chooseButton.transform.DOScale(new Vector3(1, 1, 1), 0.1f).SetEase(Ease.Flash));
        }
        if (!argisUnlock) {
            // When book 2 is at full scale, the book goes back to the right-hand pose.
            if (_book2.transform.localScale.x == 1) {
                _bookRect.DOAnchorPosX(25.4f, 0.25f).SetEase(Ease.Linear);
                argSeq.Join(_bookRect.DORotate(new Vector3(0, 0, -4.35f), 0.25f).SetEase(Ease.Linear));
            }
        }
        // The second SetEase overrides the first, so OutQuad is used.
        argSeq.Append(_book1.transform.DOScaleX(1, 0.05f).SetEase(Ease.InQuad).SetEase(Ease.OutQuad).OnStart(() => {
            DataManager.Instance.PlayAudio("Turn Skin Right");
        }));
        argSeq.Join(_book2.transform.DOScaleX(1, 0.05f).SetEase(Ease.InQuad).SetEase(Ease.OutQuad).OnStart(() => {
            DataManager.Instance.PlayAudio("Turn Skin Right");
        }));
        argSeq.OnComplete(() => {
            _book1.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Opens the preview book into the right-hand pose and pops the choose button at the same time.
    /// </summary>
    public void openBookSequence(Sequence argSeq) {
        argSeq.Append(_book1.transform.DOLocalMove(new Vector3(25.4f, 47f, 1.2f), 0.1f).SetEase(Ease.InQuart)
            .OnStart(() => {
                _book1.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -4.35f));
                _book1.SetTrigger("BoughtSkin");
                DataManager.Instance.PlayAudio("OpenBook");
            }));
        argSeq.Join(_book1.transform.DOScale(new Vector3(1, 1, 1), 0.025f).SetEase(Ease.InQuart));
        argSeq.Join(_chooseButton.transform.DOScale(new Vector3(1, 1, 1), 0.1f).SetEase(Ease.Flash));
    }

    public void changeButton() {
        _chooseButton.interactable = false;
        _chooseButtonADS.interactable = false;
    }

    public void changePiece(SkinType argType, bool argIsLocked) {
        int types = (int) argType;
        Sprite tempSprite = DataManager.Instance.SpritesList[types][1];
        Sprite secondSprite = DataManager.Instance.SpritesList[types][0];

        _bookCover1.gameObject.GetComponent<Image>().sprite = tempSprite;
        _bookCover2.gameObject.GetComponent<Image>().sprite = secondSprite;

        _title.text = argType.GetSkinName();
        _image.sprite = DataManager.Instance.SpritesList[types][0];

        _description.gameObject.SetActive(true);
        // Skin 0 gets its own description. All others share TXT2670.
        if (types == 0) {
            _description.text = DataManager.Instance.TextList["TXT2660"];
        } else {
            _description.text = DataManager.Instance.TextList["TXT2670"];
        }

        if (argIsLocked) {
            _title.text = "???";
            _image.sprite = DataManager.Instance.SpritesList[types][0];
            _buyButton.gameObject.SetActive(true);
            _chooseButton.gameObject.SetActive(false);
            _chooseButtonADS.gameObject.SetActive(false);
        } else {
            _buyButton.gameObject.SetActive(false);
            // The equipped skin and Last have no choose button.
            if (types == (int) DataManager.Instance.Skin || argType == SkinType.Last) {
                _chooseButton.gameObject.SetActive(false);
                _chooseButtonADS.gameObject.SetActive(false);
            } else {
                _chooseButton.gameObject.SetActive(true);
                _chooseButtonADS.gameObject.SetActive(true);
            }
        }
        _chooseButton.interactable = true;
        _chooseButtonADS.interactable = true;
    }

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
