/*
 * Shows and hides a board panel through DOTween sequences supplied by the caller, fills its
 * description labels from the shared text table, and swaps the piece images. Awake hides the panel
 * by scaling it to zero, so AnimationShow can grow it from nothing.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoardScript : MonoBehaviour
{
    [SerializeField] private Image[] _pieceSprites;
    [SerializeField] private TextMeshProUGUI[] _pieceDescriptions;
    private RectTransform _boardRect;

    private void Awake()
    {
        _boardRect = transform as RectTransform;
        _boardRect.localScale = Vector3.zero;
        var offset = 117; //0'117번 부터 생성
        for (int i = 0; i < _pieceDescriptions.Length; i++)
        {
            // The index is zero-padded to three digits and followed by a 0, so i = 0 gives
            // "TXT1170" and i = 1 gives "TXT1180".
            var code = string.Format("TXT{0:000}0", i + offset);
            _pieceDescriptions[i].text = DataManager.Instance.TextList[code];
        }
    }

    public void changeSprite()
    {
        var list = DataManager.Instance.SpriteList;
        for (int i = 0; i < _pieceSprites.Length; i++)
        {
            _pieceSprites[i].sprite = list[i];
            _pieceSprites[i].SetNativeSize();
        }
    }

    public void checkPiece()
    {
        if (DataManager.Instance.StageData.StageMode != Modes.PawnsJourneyL &&
            DataManager.Instance.StageData.StageMode != Modes.PawnsJourneyS)
        {
            // Hides the sixth piece's grandparent object, which is the whole entry and not just
            // the image, in every mode except the two pawn-journey modes.
            _pieceSprites[5].transform.parent.parent.gameObject.SetActive(false);
        }
    }

    public void AnimationShow(Sequence argSeq, TweenCallback argCallBack)
    {
        // The panel is activated when the scale-up starts. The callback then runs between the
        // scale-up and the punch.
        argSeq.Append(_boardRect.DOScale(Vector3.one, 0.1f).SetEase(Ease.InQuint)
            .OnStart(() =>
            {
                _boardRect.gameObject.SetActive(true);
            }));
        argSeq.AppendCallback(argCallBack);
        argSeq.Append(_boardRect.DOPunchScale(new Vector3(0.1f, 0.1f, 1), 0.3f, 10, 100));
    }


    public void AnimationClose(Sequence argSeq)
    {
        // The panel is deactivated only after it has shrunk to zero, so the shrink stays visible.
        argSeq.Append(_boardRect.DOScale(Vector3.zero, 0.1f).SetEase(Ease.OutQuad)
            .OnComplete(() =>
            {
                _boardRect.gameObject.SetActive(false);
            }));
    }
}
