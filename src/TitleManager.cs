/*
 * Runs the title and loading scene. Next checks the web version, waits for the language and text
 * list, loads sprites and the save, and advances the bar through 25, 50, 75 and 100 percent while
 * it waits for DataManager's other loads. If the version check fails, the connection menu and an
 * offline pop-up appear; TryAgain asks again and waitingForData brings the first menu back. Touch
 * then loads the next scene by build index through _sceneNumber, and _prevMenu records hidden
 * menus so the reconnect code can find them by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleManager : MonoBehaviour {
	[Header ("Main Menu")]
	[SerializeField]
	private CanvasGroup _firstMenu;
	[SerializeField]
	private CanvasGroup _connectionMenu;

	[Header ("Main Components")]
	[SerializeField]
	private Transform _progressBar;
	[SerializeField]
	private RectTransform _barFill;

	[Header ("Texts")]
	[SerializeField]
	private TextMeshProUGUI _applicationTitle;
	[SerializeField]
	private TextMeshProUGUI _versionText;
	[SerializeField]
	private TextMeshProUGUI _barText;
	[SerializeField]
	private GameObject _touchToReload;
	[SerializeField]
	private GameObject _byWelroza;
	[SerializeField]
	private GameObject _copyright;
	[SerializeField]
	private CanvasGroup _popUpNotification;
	[SerializeField]
	private TextMeshProUGUI _popUpTitle;
	[SerializeField]
	private TextMeshProUGUI _popUpDesc;

	[Header ("Parameters")]
	[SerializeField]
	private float _loadingSize;
	[SerializeField]
	private float _density;

	/// <summary>
	/// The offline pop-up appears only while this is true; waitingForData clears it.
	/// </summary>
	private bool _firstConnectionLose = true;
	/// <summary>
	/// This is the build index of the scene. Touch sets it to the menu's index 1 before LoadScene
	/// from 0 or 2.
	/// </summary>
	private int _sceneNumber = 0;
	private TextMeshProUGUI _percentageText;
	private List<CanvasGroup> _prevMenu;
	private CanvasGroup _currentMenu;
	private RectTransform _popUpNotificationRect;

	/// <summary>
	/// The bar starts with a 25% label and a width of _loadingSize / _density.
	/// </summary>
	private void Awake () {
		_percentageText = _barFill.GetComponentInChildren<TextMeshProUGUI> ();
		_percentageText.text = "25%";
		_barFill.sizeDelta = new Vector2 (_loadingSize / _density, _barFill.sizeDelta.y);
		_prevMenu = new List<CanvasGroup> ();
		DataManager.Instance.IsStart = true;
		_popUpNotificationRect = _popUpNotification.transform.parent.GetComponent<RectTransform> ();
		_currentMenu = _firstMenu;
	}

	/// <summary>
	/// Plays the music for scene number 0 and starts Next at once.
	/// </summary>
	private void Start () {
		DataManager.Instance.BGM (_sceneNumber);
		DataManager.Instance.StopSFX ();
		DataManager.Instance.LoadSettingPref ();
		StartCoroutine (Next ());

	}

	private void Update () {
		// While _sceneNumber is still 0, any key or touch hides _byWelroza and _copyright, whitens
		// the title and version text, shows the bar and starts Next; an exception ends that
		// frame's handling.
		if (_sceneNumber == 0 && (Input.anyKeyDown || Input.touchCount != 0)) {
			_byWelroza.SetActive (false);
			_copyright.SetActive (false);
			try {
				_applicationTitle.color = Color.white;
				_versionText.color = Color.white;
				_progressBar.gameObject.SetActive (true);
				StartCoroutine (Next ());
			} catch (Exception) {
				return;
			}
		}
	}

	private IEnumerator Next () {
		// With the version already known, UpdateChecker starts waitingForData; the GetWebVersion
		// callback stores whether the request finished.
		UpdateChecker ();
		NetManager.Instance.GetWebVersion ((status) => { NetManager.Instance.GetWebVersionDone = status; });

		// If the check has failed, the first time it shows the connection menu and the offline
		// pop-up and leaves this loop; an exception from the pop-up ends the coroutine.
		while (!NetManager.Instance.CheckVersionDone) {
			if (!NetManager.Instance.HaveCheckedWebVersion) {
				if (_firstConnectionLose) {
					_currentMenu = _connectionMenu;
					_currentMenu.gameObject.SetActive (true);
					try {
						showPopUp (PopUpTypes.OfflineNotification);
					} catch (Exception) {
						yield break;
					}
					break;
				}
			}
			yield return null;
		}
		DataManager.Instance.LanguageText = DataManager.Instance.Language;

		// Waits each frame until both the text list and the language are ready.
		while (!(DataManager.Instance.HaveTextList && DataManager.Instance.HaveLanguage)) {
			yield return null;
		}

		loading (25);
		// The target width grows in fixed steps on each stage. For example, a width of 100 with
		// _density 2 gives 200 + 25 = 225, a target width of 112.5.
		_loadingSize = _barFill.sizeDelta.x * _density + 25;
		DataManager.Instance.LoadSprite ();
		DataManager.Instance.LoadSaveGame ();

		loading (50);
		_loadingSize = _barFill.sizeDelta.x * _density + 50;

		loading (75);
		_loadingSize = _barFill.sizeDelta.x * _density + 75;

		// The bar holds at 75 % until the target date and creator stage data are ready, then 0.2 s
		// later reaches 100 % and shows the touch prompt.
		while (!DataManager.Instance.TargetDateDone) {
			yield return null;
		}

		while (!DataManager.Instance.GotCreatorStageData) {
			yield return null;
		}
		yield return new WaitForSeconds (0.2f);

		loading (100);

		// Waits for DataManager's full load before the coroutine ends.
		while (!DataManager.Instance.HaveDoneLoadProcess) {
			yield return null;
		}

		yield return new WaitForSeconds (0.02f);
	}

	/// <summary>
	/// Online, it starts waitingForData. Offline, it reactivates the _prevMenu entries named like
	/// the connection menu's items and stops all coroutines when any are found.
	/// </summary>
	private void UpdateChecker () {
		List<CanvasGroup> markedList = new List<CanvasGroup> ();
		List<CanvasGroup> connectionMenu = _connectionMenu.GetComponent<ConnectionMenuParameter> ().ObjectList;
		List<CanvasGroup> defaultMenu = _firstMenu.GetComponent<TitleMenuParameter> ().ObjectList;

		if (NetManager.Instance.HaveCheckedWebVersion) {
			StartCoroutine (waitingForData ());
		} else {
			foreach (CanvasGroup objectInMenu in connectionMenu) {
				// Only the entries in _prevMenu that match the name are marked.
				markedList.AddRange (_prevMenu.FindAll (x => x.name == objectInMenu.name));
			}
			if (markedList.Count != 0) {
				for (int i = 0; i < markedList.Count; i++) {
					markedList[i].gameObject.SetActive (true);
				}
				StopAllCoroutines ();
			}
		}
		markedList.Clear ();
	}

	/// <summary>
	/// Waits for GetWebVersionDone, then reshows the first menu's items and any _prevMenu entries
	/// with the same names, hides the connection menu and records it in _prevMenu.
	/// </summary>
	private IEnumerator waitingForData () {
		while (!NetManager.Instance.GetWebVersionDone) {
			yield return null;
		}

		List<CanvasGroup> markedList = new List<CanvasGroup> ();
		List<CanvasGroup> connectionMenu = _connectionMenu.GetComponent<ConnectionMenuParameter> ().ObjectList;
		List<CanvasGroup> defaultMenu = _firstMenu.GetComponent<TitleMenuParameter> ().ObjectList;
		CanvasGroup prevObject = null;

		if (_currentMenu != null) {
			// markedList is still empty here, so the filter keeps it empty and the branch below
			// runs whenever _currentMenu is set.
			markedList = markedList.FindAll (x => x.name.Contains (_currentMenu.name));
			if (markedList.Count == 0) {
				// This copies the serialized ObjectList, so the Adds below and the Clear further down
				// leave the component's own list as it is.
				markedList = new List<CanvasGroup> (defaultMenu);
				foreach (CanvasGroup objectInMenu in defaultMenu) {
					markedList.AddRange (_prevMenu.FindAll (x => x.name == objectInMenu.name));
				}
				prevObject = _connectionMenu;
				_connectionMenu.gameObject.SetActive (false);
			}
			if (markedList.Count != 0) {
				for (int i = 0; i < markedList.Count; i++) {
					markedList[i].gameObject.SetActive (true);
				}
				if (prevObject != null) {
					_prevMenu.Add (prevObject);
				}
			}
			markedList.Clear ();
			// Later offline checks in Next no longer open the pop-up.
			_firstConnectionLose = false;
		}
	}

	/// <summary>
	/// Shows the percentage; at 100 it also shows the touch prompt.
	/// </summary>
	private void loading (int argPercentage) {
		_barText.text = argPercentage + "%";
		if (argPercentage == 100) {
			_touchToReload.SetActive (true);
		}
		// The fill tweens to the stage's width. Mathf.Lerp(0.01, 0, 0.2) is a constant 0.008-second
		// duration.
		_barFill.DOSizeDelta (new Vector2 (_loadingSize / _density, _barFill.sizeDelta.y), Mathf.Lerp (0.01f, 0, 0.2f));
	}

	/// <summary>
	/// Acts once loading is done, or at any time when _sceneNumber is 0 or 2. From 0 or 2 it sets 1
	/// and loads build index 1. From 1 both branches load index 2: directly if MenuTutorial is
	/// done, otherwise after recording it and starting the tutorial. Any other number restarts
	/// Next.
	/// </summary>
	public void Touch () {
		if (DataManager.Instance.HaveDoneLoadProcess || _sceneNumber == 0 || _sceneNumber == 2) {
			StopAllCoroutines ();
			DataManager.Instance.IsStart = false;
			if (_sceneNumber == 0 || _sceneNumber == 2) {
				// Time.timeScale is reset to 1 before the scene loads.
				Time.timeScale = 1;
				StopAllCoroutines ();
				_sceneNumber = 1;
				SceneManager.LoadScene (_sceneNumber);
			} else if (_sceneNumber == 1) {
				bool tutorialDone = DataManager.Instance.getTutorialStatus (TutorialSteps.MenuTutorial);
				if (tutorialDone) {
					_sceneNumber = 2;
				} else {
					DataManager.Instance.addTutorialStatus (TutorialSteps.MenuTutorial);
					_sceneNumber++;
					DataManager.Instance.StartTutorial ();
				}
				SceneManager.LoadScene (_sceneNumber);
			} else {
				DataManager.Instance.IsStart = true;
				StartCoroutine (Next ());
			}
		}
	}

	/// <summary>
	/// Moves the current menu to _prevMenu, shows the first menu, asks for the web version again
	/// and waits for the answer.
	/// </summary>
	public void TryAgain () {
		_prevMenu.Add (_currentMenu);
		_currentMenu.gameObject.SetActive (false);
		_currentMenu = _firstMenu;
		_currentMenu.gameObject.SetActive (true);
		NetManager.Instance.GetWebVersion ((status) => { NetManager.Instance.GetWebVersionDone = status; });
		StartCoroutine (waitingForData ());
	}

	public void Exit () {
		DOTween.Kill ("Show", false);
		Application.Quit ();
	}

	/// <summary>
	/// UpdateAppNotification has its own texts; the offline type and any other use the offline
	/// texts. The pop-up's parent then scales in under the "Show" id and punches.
	/// </summary>
	public void showPopUp (PopUpTypes argType = PopUpTypes.Exit) {
		switch (argType) {
			case PopUpTypes.UpdateAppNotification:
				_popUpTitle.text = DataManager.Instance.TextList["TXT1320"];
				_popUpDesc.text = DataManager.Instance.TextList["TXT1330"];
				break;
			case PopUpTypes.OfflineNotification:
				_popUpTitle.text = DataManager.Instance.TextList["TXT1540"];
				_popUpDesc.text = DataManager.Instance.TextList["TXT1550"];
				break;
			default:
				_popUpTitle.text = DataManager.Instance.TextList["TXT1540"];
				_popUpDesc.text = DataManager.Instance.TextList["TXT1550"];
				break;
		}
		_popUpNotification.blocksRaycasts = true;
		_popUpNotificationRect.gameObject.SetActive (true);
		Sequence seq = DOTween.Sequence ();
		seq.SetId ("Show");
		seq.Append (_popUpNotificationRect.DOScale (Vector3.one, 0.1f).SetEase (Ease.Flash)
			.OnStart (() => {
				DataManager.Instance.PlayAudio ("Pop");
			}).OnComplete (() => {

			}));
		seq.Append (_popUpNotificationRect.DOPunchScale (new Vector3 (0.1f, 0.1f, 1f), 0.4f, 10, 100));
	}

	/// <summary>
	/// Opens the store address given in the call, then quits.
	/// </summary>
	public void UpdateApp () {
		DOTween.Kill ("Show", false);
		Application.OpenURL ("market://details?id=com.example.app");
		Application.Quit ();
	}
}
