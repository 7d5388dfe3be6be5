using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One level of the creator list: its name, mode, author and rating; a tap plays it.
/// </summary>
public class CreatorStageButton : MonoBehaviour
{
    [SerializeField]
    private Button _button;
    [SerializeField]
    private TextMeshProUGUI _title;
    [SerializeField]
    private TextMeshProUGUI _description;

    public void InitializeButton(CreatorStageData argData, UnityAction argEvent)
    {
        _title.text = argData.StageName;
        _description.text = string.Format("{0} - {1} ({2}/{3})", argData.GetModes().GetStageName(), argData.StageAuthor, argData.Likes, argData.Dislikes);
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(argEvent);
    }
}
