using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The mode book. Left, right and locked pages show the current StageData mode.
/// </summary>
public class ModeContentParameter : MonoBehaviour {
    [SerializeField]
    private Sprite[] _mode;
    public ModeParameter LeftPage;
    public ModeParameter RightPage;
    public LockedPageParameter LockedPage;

    public bool IsLocked {
        get {
            if (DataManager.Instance.GetModeLockedStatus(DataManager.Instance.StageData.StageMode)) {
                return true;
            } else {
                return false;
            }
        }
    }

    public Sprite GetModeSprite(int argMode) {
        // This indexes by the mode's integer value, so _mode needs a sprite for every mode used.
        return _mode[argMode];
    }

    public void ChangeContent() {
        LeftPage.CheckButton();
        RightPage.CheckButton();
        LockedPage.CheckButton();
        LeftPage.ChangeContent();
        RightPage.ChangeContent();
    }

    public void CheckButton() {
        LeftPage.CheckButton();
        RightPage.CheckButton();
        LockedPage.CheckButton();
    }
}
