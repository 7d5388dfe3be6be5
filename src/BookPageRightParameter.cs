/*
 * Animates the mode icon and the description of this page by scale. InAnimation shrinks both to
 * zero and OutAnimation grows them back to full size, each joining two tweens of their own random
 * 0.2 to 0.3 s length onto the caller's sequence, so they run alongside its other joined tweens.
 * ChangeScale sets both scales at once, with no tween.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The right page of an open mode: the mode's icon and its description.
/// </summary>
public class BookPageRightParameter : MonoBehaviour
{
    [SerializeField] private Image _iconMode;
    [SerializeField] private TextMeshProUGUI _description;
    /// <summary>
    /// Holds only the length last drawn; each tween draws its own.
    /// </summary>
    private float duration;

    public Image IconMode => _iconMode;

    public TextMeshProUGUI Description => _description;

    public void InAnimation(Sequence argSeq)
    {
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_iconMode.rectTransform.DOScale(new Vector3(0, 0, 1), duration).SetEase(Ease.InBack));
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_description.rectTransform.DOScale(new Vector3(0, 0, 1), duration).SetEase(Ease.InBack));
    }

    public void OutAnimation(Sequence argSeq)
    {
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_iconMode.rectTransform.DOScale(new Vector3(1, 1, 1), duration).SetEase(Ease.OutBack));
        duration = Random.Range(0.2f, 0.3f);
        argSeq.Join(_description.rectTransform.DOScale(new Vector3(1, 1, 1), duration).SetEase(Ease.OutBack));
    }

    public void ChangeScale(Vector3 argScale)
    {
        _iconMode.rectTransform.localScale = argScale;
        _description.rectTransform.localScale = argScale;
    }
}
