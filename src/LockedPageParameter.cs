/*
 * Shows a locked mode's page with a lock icon, the mode name and the star cost. Its two animations
 * add tweens to a sequence the caller owns: InAnimation shrinks all three parts to zero and
 * OutAnimation grows them back to full size.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// The page of a locked mode: its name and the stars it costs.
/// </summary>
public class LockedPageParameter : MonoBehaviour
{
    [SerializeField] private RectTransform _lock;
    [SerializeField] private TextMeshProUGUI _modeName;
    [SerializeField] private TextMeshProUGUI _starText;
    /// <summary>
    /// This one field is reused, so each tween gets its own random length of 0.2 to 0.3 seconds.
    /// </summary>
    private float duration;

    public string ModeName
    {
        get => _modeName.text;
        set { _modeName.text = value; }
    }

    public string StarText
    {
        get => _starText.text;
        set { _starText.text = value; }
    }

    public void InAnimation(Sequence argSeq)
    {
        duration = Random.Range(0.2f, 0.3f);
        // Append starts after whatever the sequence already holds, and the two Joins run alongside
        // it, so the group lasts as long as its longest tween, at most 0.3 seconds.
        argSeq.Append(_lock.DOScale(new Vector3(0, 0, 1), duration).SetEase(Ease.InBack));
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_modeName.rectTransform.DOScale(new Vector3(0, 0, 1), duration).SetEase(Ease.InBack));
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_starText.rectTransform.DOScale(new Vector3(0, 0, 1), duration).SetEase(Ease.InBack));
    }

    public void OutAnimation(Sequence argSeq)
    {
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Append(_lock.DOScale(new Vector3(1, 1, 1), duration).SetEase(Ease.OutBack));
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_modeName.rectTransform.DOScale(new Vector3(1, 1, 1), duration).SetEase(Ease.OutBack));
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_starText.rectTransform.DOScale(new Vector3(1, 1, 1), duration).SetEase(Ease.OutBack));
    }

    public void ChangeScale(Vector3 argScale)
    {
        // Sets all three scales at once, with no tween.
        _lock.localScale = argScale;
        _modeName.rectTransform.localScale = argScale;
        _starText.rectTransform.localScale = argScale;
    }
}
