using DG.Tweening;
using UnityEngine;

/// <summary>
/// 말풍선 매니저
/// </summary>
public class BalloonManager : MonoBehaviour
{
    /// <summary>
    /// 싱글톤 본체
    /// </summary>
    private static BalloonManager _instance;

    /// <summary>
    /// 인스턴스
    /// </summary>
    public static BalloonManager Instance
    {
        // This only finds an existing manager and never creates one, so it is null when none is in
        // the scene.
        get
        {
            // 인스턴스에 없으면
            if (_instance == null)
            {
                // 인스턴스를 찾아보고
                _instance = FindObjectOfType<BalloonManager>();
            }

            // 인스턴스를 반환
            return _instance;
        }
    }

    /// <summary>
    /// 말풍선
    /// </summary>
    [SerializeField]
    private BalloonBehaviour _balloon;

    /// <summary>
    /// 옮겨질 캔버스의 위치
    /// </summary>
    [SerializeField]
    private RectTransform _canvasPos;

    /// <summary>
    /// 이 스프라이트가 생성자가 원하는 곳으로 옮겨짐
    /// </summary>
    [SerializeField]
    private SpriteRenderer _balloonSprite;

    /// <summary>
    /// UI카메라
    /// </summary>
    [SerializeField]
    private Camera _UICamera;

    /// <summary>
    /// 계산용 오프셋
    /// </summary>
    [SerializeField]
    private Vector3 _offSet;

    /// <summary>
    /// 떠 있는 채로 대기하는 코루틴
    /// </summary>
    private Coroutine _waitCoroutine;

    /// <summary>
    /// 이전에 말풍선을 표현했던 캐릭터
    /// </summary>
    private Character _prevCharacter;
    /// <summary>
    /// 이전에 말풍선으로 말했던 내용
    /// </summary>
    private DialogueContents _prevContent;

    /// <summary>
    /// 캔버스 기본 위치
    /// </summary>
    private float _canvasX;

    /// <summary>
    /// 말풍선 팝해서 나왔나
    /// </summary>
    private bool _isShowingUp;

    /// <summary>
    /// 지금 말풍선이 보이고 있는 상태?
    /// </summary>
    private bool _isWaiting;

    /// <summary>
    /// 팝업해서 나왔는가
    /// </summary>
    public bool IsShowingUp
    {
        get
        {
            return _isShowingUp;
        }
    }

    /// <summary>
    /// 초기화
    /// </summary>
    public void Start()
    {
        _canvasX = _canvasPos.anchoredPosition.x;

        _isShowingUp = false;
        _prevCharacter = null;
    }

    /// <summary>
    /// 파괴
    /// </summary>
    public void OnDestroy()
    {
        // 코루틴이 있으면
        if (_waitCoroutine != null)
        {
            // 현재 코루틴 멈추고
            StopCoroutine(_waitCoroutine);
            _waitCoroutine = null;
        }

        // Kills every tween with these IDs so no callback touches this object's transforms after
        // it is destroyed.
        DOTween.Kill("Balloon");
        DOTween.Kill("B_Anim");
    }

    /// <summary>
    /// 팝업 닫기
    /// </summary>
    /// <param name="InstantClose"></param>
    /// <param name="IsWaiting"></param>
    public void closePopUpBalloon(bool InstantClose = false, bool IsWaiting = true)
    {
        // Completing the running pop sequence first runs its pending callbacks. Text, position and
        // state settle before the close begins.
        DOTween.Kill("Balloon", true);
        // Stops the looping pulse where it is.
        DOTween.Kill("B_Anim");

        if (_isWaiting)
        {
            _isWaiting = false;
        }

        // If nothing is shown, only the tweens are killed and the scale is left as it is.
        if (_isShowingUp)
        {
            Sequence s = DOTween.Sequence();
            // The same ID lets a later pop or close kill this sequence.
            s.SetId("Balloon");
            // State is reset at the start, so IsShowingUp is already false while the balloon
            // shrinks. Clearing _prevCharacter lets the same dialogue show again.
            s.AppendCallback(() =>
            {
                _isShowingUp = false;
                _waitCoroutine = null;
                _prevCharacter = null;
            });

            if (!InstantClose)
            {
                // Scale (0, 0, 1) hides the balloon while keeping z intact.
                s.Join(_balloonSprite.transform.DOScale(new Vector3(0f, 0f, 1f), 0.1f).SetEase(Ease.InBack));
            }
            else
            {
                s.AppendCallback(() => { _balloonSprite.transform.localScale = new Vector3(0f, 0f, 1f); });
            }
        }
    }

    /// <summary>
    /// 말풍선 등장
    /// </summary>
    /// <param name="argCamera"></param>
    /// <param name="argChar"></param>
    /// <param name="argContent"></param>
    /// <param name="argWait"></param>
    /// <param name="argCallBack"></param>
    public void popUpBalloon(Camera argCamera, Character argChar, DialogueContents argContent, bool argWait = true, TweenCallback argCallBack = null)
    {
        Vector3 tilePos = Tile.GetTileAt(argChar.TilePosition).transform.position;

        // 이전 캐릭터가 다르거나 말한 내용이 달라지면
        if (_prevCharacter != argChar || _prevContent != argContent)
        {
            // 현재 보이는 말풍선 관련 트윈을 멈추고
            DOTween.Kill("Balloon", true);
            DOTween.Kill("B_Anim");

            // 가져온 정보로 말풍선 띄우기
            showBalloon(argCamera, tilePos, argChar.CharacterType, DataManager.Instance.DialogueData.getDialogues(argChar.CharacterType).getDialogue(argContent).getContent(), argWait, argCallBack);

            // 이전 캐릭터와 내용을 현재것으로 갱신
            _prevCharacter = argChar;
            // Repeated calls with the same character and content are ignored until the balloon
            // closes.
            _prevContent = argContent;
        }
    }

    /// <summary>
    /// 팝업 호출
    /// </summary>
    /// <param name="argChar">누구의 것</param>
    /// <param name="argDesc">텍스트</param>
    /// <param name="argWait">다 보여주고 사라질까? 아니면 표시한 채로 유지할까?</param>
    /// <param name="argCallBack">말 다 하고 뭐 할꺼야?</param>
    public void popUpBalloon(Camera argCamera, Character argChar, string argDesc, bool argWait = false, TweenCallback argCallBack = null)
    {
        // 현재 보이는 말풍선 관련 트윈을 멈추고
        DOTween.Kill("Balloon", true);
        // Free text always re-shows and leaves _prevCharacter and _prevContent unchanged. By
        // default it stays open, unlike the dialogue overload.
        DOTween.Kill("B_Anim");

        Vector3 tilePos = Tile.GetTileAt(argChar.TilePosition).transform.position;

        showBalloon(argCamera, tilePos, argChar.CharacterType, argDesc, argWait, argCallBack);
    }

    /// <summary>
    /// 실제로 말풍선은 보여주는 부분
    /// </summary>
    /// <param name="argCamera">카메라</param>
    /// <param name="argTilePos">위치</param>
    /// <param name="argCharType">캐릭터 구분</param>
    /// <param name="argDesc">텍스트</param>
    /// <param name="argWait">다 보여주고 사라질까? 아니면 표시한 채로 유지할까?</param>
    /// <param name="argCallBack">말 다 하고 뭐 할꺼야?</param>
    private void showBalloon(Camera argCamera, Vector3 argTilePos, CharacterTypes argCharType, string argDesc, bool argWait, TweenCallback argCallBack)
    {
        // 코루틴이 있으면
        if (_waitCoroutine != null)
        {
            // 현재 코루틴 멈추고
            StopCoroutine(_waitCoroutine);
        }

        Sequence s = DOTween.Sequence();
        // The ID lets the next pop or close kill this sequence.
        s.SetId("Balloon");

        // 말풍선이 열려있는 상태면
        if (_isShowingUp)
        {
            // 일시적으로 닫아놓기
            s.Append(_balloonSprite.transform.DOScale(new Vector3(0f, 0f, 1f), 0.1f).SetEase(Ease.InBack));
        }

        // Text and position change in a callback, after any open balloon has shrunk, so a visible
        // balloon never jumps.
        s.AppendCallback(() =>
        {
            // 텍스트 넣으면서 보여지게 만들기
            _balloon.Content = argDesc;

            DataManager.Instance.PlayAudio("Pop");

            Vector3 screenPos;

            // 캐릭터가 스테이지 왼쪽 절반에 있으면
            if (argTilePos.x < DataManager.Instance.StageData.StageSize / 2)
            {
                // A character on the left half gets the balloon on its right, using _offSet as is.
                _balloon.SetSide = Side.Right;
                screenPos = argCamera.WorldToScreenPoint(argTilePos + _offSet);
            }
            else
            {
                _balloon.SetSide = Side.Left;
                Vector3 tempOffset = _offSet;
                // Mirrors the offset, so (0.5, 1, 0) becomes (-0.5, 1, 0).
                tempOffset.x *= -1;
                screenPos = argCamera.WorldToScreenPoint(argTilePos + tempOffset);
            }

            // Board camera world to screen, then screen to world on the UI camera, then into UI
            // camera local space. The screen z from the board camera is reused as the UI camera
            // distance.
            Vector3 uiCoordinates = _UICamera.transform.InverseTransformPoint(_UICamera.ScreenToWorldPoint(screenPos));
            // A fixed depth replaces that z, so the sprite always sits at the same distance in
            // front of the UI camera.
            uiCoordinates.z = 1.6f;
            _balloonSprite.transform.localPosition = uiCoordinates;
        });

        s.AppendCallback(() =>
        {
            // This is set as the scale-in starts, because the Join below runs alongside this
            // callback.
            _isShowingUp = true;
        });

        // 0.25 is the shown size. The caller's callback runs once the pop-in ends, not after the
        // wait.
        s.Join(_balloonSprite.transform.DOScale(new Vector3(0.25f, 0.25f, 1f), .1f).SetEase(Ease.OutBack)
            .OnComplete(() =>
            {
                BalloonAnimation();

                if (argCallBack != null)
                {
                    argCallBack();
                }
            })
            );

        // 말풍선이 사라지는 경우
        if (argWait)
        {
            s.AppendCallback(() =>
            {
                _isWaiting = true;
            });

            // Auto-closes 2 seconds after the pop-in ends.
            closeBalloon(s, 2f);
        }

        s.OnComplete(() =>
        {
            _isShowingUp = true;
        });
    }

    /// <summary>
    /// 말풍선 닫기 처리
    /// </summary>
    /// <param name="argSeq">시퀀스</param>
    /// <param name="argWait">닫기 전 대기 시간</param>
    private void closeBalloon(Sequence argSeq, float argWait)
    {
        // 멈추는 시간 추가
        argSeq.AppendInterval(argWait);

        // 조건 충족하면 말풍선 닫기
        argSeq.AppendCallback(() =>
        {
            // Animated close, with the same reset as a manual close.
            closePopUpBalloon(false, true);
        });
    }

    #region 말풍선 동작 애니메이션 부분

    /// <summary>
    /// 말풍선 동작 애니메이션
    /// </summary>
    private void BalloonAnimation()
    {
        // The pulse swings between 0.25 and this scale every 0.8 seconds.
        Vector3 targetScale = new Vector3(0.24f, 0.24f, 1);
        Sequence s = DOTween.Sequence();
        s.SetId("B_Anim");

        s.Append(_balloonSprite.transform.DOScale(targetScale, 0.8f).SetEase(Ease.InOutQuad));
        // It loops forever and stops only when "B_Anim" is killed.
        s.SetLoops(-1, LoopType.Yoyo);
    }

    #endregion
}
