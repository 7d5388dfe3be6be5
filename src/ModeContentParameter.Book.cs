/*
 * Drives the mode-selection book page from the stage mode held in DataManager's StageData. Awake
 * caches the left, right and locked page components. CheckButton then sets the previous and next
 * buttons from the current mode's position in Modes, and ChangeContent fills either the unlocked
 * pages or the locked page, depending on whether that mode is locked.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class ModeContentParameter : MonoBehaviour
{
    [SerializeField] private Button _next;
    [SerializeField] private Button _prev;
    /// <summary>
    /// ChangeContent indexes this array directly by the Modes value and GetModeSprite by a clamped
    /// index, so its order must follow the Modes enum.
    /// </summary>
    [SerializeField] private Sprite[] _modeSprites;
    [SerializeField] private Sprite _creatorModeSprite;
    private BookPageLeftParameter _leftPage;
    private BookPageRightParameter _rightPage;
    private LockedPageParameter _lockedPage;

    //아이템 잠금 해제 여부
    private bool _isLocked = false;
    public bool IsLocked
    { get { return _isLocked; } }

    //각 페이지 파라미터
    public BookPageLeftParameter LeftPage
    { get { return _leftPage; } }
    public BookPageRightParameter RightPage
    { get { return _rightPage; } }
    public LockedPageParameter LockedPage
    { get { return _lockedPage; } }

    // 각 페이지 파라미터를 준비해주는 메서드
    public void Awake()
    {
        // Each lookup returns the first matching component on this object or its children, so the
        // pages must exist there before ChangeContent runs.
        _leftPage = GetComponentInChildren<BookPageLeftParameter>();
        _rightPage = GetComponentInChildren<BookPageRightParameter>();
        _lockedPage = GetComponentInChildren<LockedPageParameter>();
    }

    //잠금 기준에 따른 버튼 상태 제어하는 메서드
    public void CheckButton()
    {
        Modes prevIndex = DataManager.Instance.StageData.StageMode;
        Modes nextIndex = DataManager.Instance.StageData.StageMode;
        _next.interactable = true;
        _prev.interactable = true;

        // Stepping one mode each way finds the edges. Next is turned off when the mode after the
        // current one would be Daily, and previous is turned off when stepping down goes below
        // zero.
        prevIndex--;
        nextIndex++;

        if (nextIndex == Modes.Daily)
        {
            _next.interactable = false;
        }

        if (prevIndex < 0)
        {
            _prev.interactable = false;
        }
        
        // A fade starts only from a fully opaque or fully clear image, so a fade already under way
        // is not restarted. A disabled button fades out over 0.3 seconds and a re-enabled one
        // fades back in.
        if (!_next.interactable && _next.image.color.a == 1)
        {
            _next.image.DOFade(0, 0.3f);
        }
        else if (_next.interactable && _next.image.color.a == 0)
        {
            _next.image.DOFade(1, 0.3f);
        }
        if (!_prev.interactable && _prev.image.color.a == 1)
        {
            _prev.image.DOFade(0, 0.3f);
        }
        else if (_prev.interactable && _prev.image.color.a == 0)
        {
            _prev.image.DOFade(1, 0.3f);
        }
    }

    //페이지 넘길 때 갱신하는 메서드
    public void ChangeContent()
    {
        // The locked status decides which page set gets filled, and the other set keeps its
        // earlier content.
        _isLocked = DataManager.Instance.GetModeLockedStatus(DataManager.Instance.StageData.StageMode);

        if (!_isLocked)
        {
            _leftPage.ModeName.text = DataManager.Instance.StageData.StageMode.GetStageName();

            if (DataManager.Instance.StageData.StageMode == Modes.Creator)
            {
                _rightPage.IconMode.sprite = _creatorModeSprite;
            }
            else
            {
                _rightPage.IconMode.sprite = _modeSprites[(int)DataManager.Instance.StageData.StageMode];
            }
            _rightPage.Description.text = DataManager.Instance.StageData.StageMode.GetStageDescription();
        }
        else
        {
            _lockedPage.StarText = string.Format(DataManager.Instance.TextList["TXT0210"], DataManager.Instance.StageData.StageMode.GetModePrice());
            _lockedPage.ModeName = DataManager.Instance.StageData.StageMode.GetStageName();
        }
    }
    public Sprite GetModeSprite(int argIndex)
    {
        if (argIndex < 0)
            argIndex = 0;
        if (argIndex >= _modeSprites.Length)
            argIndex = _modeSprites.Length - 1;

        return _modeSprites[argIndex];
    }
}
