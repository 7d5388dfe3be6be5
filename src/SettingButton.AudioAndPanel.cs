/*
 * Drives the settings button: a collapsible panel of buttons animated with DOTween, and two
 * toggles that mirror DataManager's BGM and music flags. Awake caches components, sets the pivot
 * and loads the toggle states. TapSetting animates the panel open or closed, or snaps it closed at
 * once when called with argIsLoading. The "Setting" sequence id keeps tap animations from
 * overlapping, and raycasts are blocked while one runs.
 */
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

public partial class SettingButton : MonoBehaviour
{

	[SerializeField]
	private RectTransform _panel;
	[SerializeField]
	private RectTransform[] _buttons;
	[SerializeField]
	private RectTransform _settingButton;
	[SerializeField]
	private Toggle _music;
	[SerializeField]
	private Toggle _bGM;

	public bool isOpened;
	private CanvasGroup _setting;

	public void Awake()
	{
		_setting = GetComponent<CanvasGroup>();
		int sizeX = Camera.main.pixelWidth;
		if (sizeX == 364) sizeX = 405;
		_duration = 0.25f;
		_startTween = false;
		// Takes the third Slider found under this object, so at least three must exist or this
		// throws.
		_themeSlider = _setting.transform.GetComponentsInChildren<Slider> () [2];
		_isTween = false;
		GetComponent<RectTransform> ().pivot = new Vector2 (_buttonDescriptionWidth / sizeX + 0.0185f, 0);
		_transform = GetComponent<RectTransform> ();
		_originalPos = _transform.anchoredPosition.x;
		isOpened = false;
		_bGM.isOn = DataManager.Instance.BGMOn;
		_music.isOn = DataManager.Instance.MusicOn;
	}

	public void TapSetting(bool argIsLoading)
	{
		if (!argIsLoading)
		{
			// A tap while the previous sequence still runs is ignored.
			if (!DOTween.IsTweening("Setting"))
			{
				Sequence SettingSeq = DOTween.Sequence();
				SettingSeq.SetId("Setting");
				SettingSeq.AppendCallback(() => _setting.blocksRaycasts = false);
				if (!isOpened)
				{
					DataManager.Instance.PlayAudio("PopUp");
					SettingSeq.Append(transform.DORotate(new Vector3(0, 0, 0), 0.1f));
					// Height grows 100 per button; with 3 buttons the panel becomes 100 by 430 and
					// button i moves to 50 + 100*(3-i), so the first sits highest at 350 and the
					// last at 150.
					SettingSeq.Append(_panel.DOSizeDelta(new Vector2(100, 130 + _buttons.Length * 100), 0.2f).SetEase(Ease.OutBack));
					for (int i = 0; i < _buttons.Length; i++)
					{
						SettingSeq.Join(_buttons[i].DOAnchorPosY(50 + 100 * (_buttons.Length - i), 0.2f).SetEase(Ease.OutBack));
					}
					isOpened = true;

				}
				else
				{
					isOpened = false;
					DataManager.Instance.PlayAudio("PopDown");
					SettingSeq.Append(_panel.DOSizeDelta(new Vector2(100, 50), 0.2f).SetEase(Ease.InBack));
					for (int i = 0; i < _buttons.Length; i++)
					{
						SettingSeq.Join(_buttons[i].DOAnchorPosY(0, 0.2f).SetEase(Ease.InBack));
					}
					SettingSeq.Append(transform.DORotate(new Vector3(0,
						 0, -9.6f), 0.1f));
				}
				SettingSeq.AppendCallback(() => _setting.blocksRaycasts = true);
			}
		}
		else
		{
			// Kills the running sequence and applies the closed end state directly, including
			// re-enabling raycasts that the killed sequence's final callback would otherwise have
			// restored.
			if (isOpened)
			{
				isOpened = false;
				DOTween.Kill("Setting");
				_panel.sizeDelta = new Vector2(100, 50);
				for (int i = 0; i < _buttons.Length; i++)
				{
					_buttons[i].anchoredPosition = new Vector2(_buttons[i].anchoredPosition.x, 0);
				}
				transform.eulerAngles = new Vector3(0, 0, -9.6f);
				_setting.blocksRaycasts = true;

			}
		}
	}
	public void SetBGM()
	{
		// Acts only when the toggle differs from the stored flag, so a call with no real change
		// plays no sound and writes nothing.
		if (DataManager.Instance.BGMOn != _bGM.isOn) {
			DataManager.Instance.PlayAudio("Button");
			DataManager.Instance.BGMOn = _bGM.isOn;
		}
	}
	public void SetMusic()
	{
		if (DataManager.Instance.MusicOn != _music.isOn) {
			DataManager.Instance.PlayAudio("Button");
			DataManager.Instance.MusicOn = _music.isOn;
		}
	}
}
