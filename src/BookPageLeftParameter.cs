/*
 * Runs the left page of a book UI. It exposes the mode name, the star and stage labels and the
 * play prompt, keeps the description and its shadow in step, and blinks the play prompt.
 * InAnimation and OutAnimation append scale tweens to a caller's sequence, and ChangeScale sets
 * the same four elements at once. Awake must fetch the CanvasGroup before Start starts the endless
 * fade on it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class BookPageLeftParameter : MonoBehaviour
{
    [SerializeField] private RectTransform _playDesc;
    [SerializeField] private RectTransform _stageBar;
    [SerializeField] private RectTransform _starBar;
    [SerializeField] private TextMeshProUGUI _modeName;
    [SerializeField] private TextMeshProUGUI _starParameter;
    [SerializeField] private TextMeshProUGUI _stageParameter;
    [SerializeField] private TextMeshProUGUI _bookDesc;
    [SerializeField] private TextMeshProUGUI _descShadow;
    [SerializeField] private float blinkDuration;
    private float duration;

    private CanvasGroup _playDescGroup;

    public RectTransform PlayButton => _playDesc;

    public TextMeshProUGUI ModeName => _modeName;

    public TextMeshProUGUI StarParameter => _starParameter;

    public TextMeshProUGUI StageParameter => _stageParameter;

    public string Desc
    {
        get => _bookDesc.text;
        // Both labels get the same string, so the shadow always matches the visible description.
        set { _bookDesc.text = _descShadow.text = value; }
    }

    public void Awake()
    {
        _playDescGroup = _playDesc.GetComponent<CanvasGroup>();
    }

    public void Start()
    {
        Desc = DataManager.Instance.TextList["TXT0360"];
        // The -1 loop count repeats forever, and Yoyo swings the alpha between 0 and the group's
        // starting alpha.
        _playDescGroup.DOFade(0.0f, blinkDuration).SetEase(Ease.InOutFlash)
            .SetLoops(-1, LoopType.Yoyo);
    }

    public void InAnimation(Sequence argSeq)
    {
        // Each element draws its own duration between 0.2 and 0.3 seconds. The first tween is
        // appended and the rest are joined, so all four start together and the sequence waits for
        // the longest. Scaling to (0, 0, 1) collapses x and y only.
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Append(_stageBar.DOScale(new Vector3(0, 0, 1), duration).SetEase(Ease.InBack));
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_starBar.DOScale(new Vector3(0, 0, 1), duration).SetEase(Ease.InBack));
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_modeName.rectTransform.DOScale(new Vector3(0, 0, 1), duration).SetEase(Ease.InBack));
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_playDesc.DOScale(new Vector3(0, 0, 1), duration).SetEase(Ease.InBack));
    }

    public void OutAnimation(Sequence argSeq)
    {
        duration = Random.Range(0.2f, 0.3f);
        // This mirrors InAnimation: the same four elements grow back to full scale with OutBack,
        // each with its own random duration.
        argSeq.Append(_stageBar.DOScale(new Vector3(1, 1, 1), duration).SetEase(Ease.OutBack));
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_starBar.DOScale(new Vector3(1, 1, 1), duration).SetEase(Ease.OutBack));
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_modeName.rectTransform.DOScale(new Vector3(1, 1, 1), duration).SetEase(Ease.OutBack));
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_playDesc.DOScale(new Vector3(1, 1, 1), duration).SetEase(Ease.OutBack));
    }

    /// <summary>
    /// This applies the scale instantly without tweening, for example to put elements in place
    /// before one of the animations runs.
    /// </summary>
    public void ChangeScale(Vector3 argScale)
    {
        _stageBar.localScale = argScale;
        _starBar.localScale = argScale;
        _modeName.rectTransform.localScale = argScale;
        _playDesc.transform.localScale = argScale;
    }
}
