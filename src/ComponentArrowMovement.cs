/*
 * Slides a UI element's anchored x to EndValue and back forever, taking 0.8 seconds each way.
 */
using DG.Tweening;
using UnityEngine;

public class ComponentArrowMovement : MonoBehaviour {
    private RectTransform rt;
    public float EndValue;
    void Start() {
        rt = GetComponent<RectTransform>();
        DOTween.Sequence().Append(rt.DOAnchorPosX(EndValue,0.8f).SetEase(Ease.InOutQuad)).SetLoops(-1,LoopType.Yoyo);
    }
}
