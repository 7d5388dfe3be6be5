/*
 * Runs the menu scene, moving between CanvasGroup menus behind a curtain (_loadingPanel) and
 * pushing each left menu onto _prevMenu so Back can retrace the path. Awake builds the stage grid,
 * skin grid, page bullets and creator choices from Resources prefabs while all menus are active;
 * Start hides them and reopens the menu picked by DataManager.Instance.CurrentStage. Update runs
 * the current menu's touchEvent, chosen from its GameObject name. _isLoading and
 * _eventSystem.enabled block input during sequences, menuEvent carries a one-time step for the
 * next menu swap, and showPopUp sets what the Yes and No buttons do.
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

public class MenuManager : MonoBehaviour {
	/// <summary>
	/// Modes listed here get the pulsing _newDescription label when DataManager.Instance.GotUpdated
	/// is true; Start, BuyMode and GoToPage all check this list.
	/// </summary>
	[Header ("New Item Parameter")]
	[SerializeField]
	private List<Modes> _modesWithNewContentList;
	[SerializeField]
	private CanvasGroup _newDescription;

	[Header ("Menu List")]
	[SerializeField]
	private CanvasGroup _mainMenu;
	[SerializeField]
	private CanvasGroup _modeSelectMenu;
	[SerializeField]
	private CanvasGroup _stageSelectMenu;
	[SerializeField]
	private CanvasGroup _changeSkinMenu;
	[SerializeField]
	private CanvasGroup _skinPreviewMenu;
	[SerializeField]
	private CanvasGroup _setting;
	[SerializeField]
	private CanvasGroup _creatorStageMenu;
	[SerializeField]
	private CanvasGroup _creatorStageSelectMenu;
	[SerializeField]
	private CanvasGroup _popUpNotification;
	/// <summary>
	/// Root of every menu: its sizeDelta gives _screenSize in Awake, and its blocksRaycasts is
	/// turned off while a board or pop-up is open.
	/// </summary>
	[SerializeField]
	private CanvasGroup _allMenu;

	[Space]
	[Header ("Buttons & Game Parameter")]
	[SerializeField]
	private RectTransform _backButton;
	[SerializeField]
	private RectTransform _parameter;
	[SerializeField]
	private RectTransform _themeButton;
	/// <summary>
	/// Fill of the skin collection bar; setProgressBar sets its width as a share of 565.5.
	/// </summary>
	[SerializeField]
	private RectTransform _barFill;
	[SerializeField]
	private RectTransform _progressBar;
	[SerializeField]
	private Button _dailyButton;
	[SerializeField]
	private Button _creatorStageButton;
	[SerializeField]
	private Button _signinButton;

	[Space]
	[Header ("Menu Content Parts")]
	[SerializeField]
	private Button _blocker;
	[SerializeField]
	private RectTransform _stageButtons;
	[SerializeField]
	private RectTransform _skinButtons;
	[SerializeField]
	private RectTransform _pageSelectionBarStage;
	[SerializeField]
	private RectTransform _pageSelectionBarSkin;
	[SerializeField]
	private RectTransform _pageSelectionBarMode;
	[SerializeField]
	private RectTransform _creditsBoard;
	[SerializeField]
	private RectTransform _chooseModeBoard;
	[SerializeField]
	private RectTransform _chooseModeBoardContent;
	/// <summary>
	/// The curtain: moving it to _curtainYDown covers the menus during a swap, and to _curtainYUp
	/// reveals them.
	/// </summary>
	[SerializeField]
	private Transform _loadingPanel;
	[SerializeField]
	private SpriteRenderer _book;
	[SerializeField]
	private SpriteRenderer _blackScreen;
	[SerializeField]
	private LoadingBulletScript _loadingBullet;

	[Space]
	[Header ("Gacha Content Parts")]
	[SerializeField]
	private Button _noButton;

	[Space]
	[Header ("Sprites")]
	[SerializeField]
	private Sprite[] _star;
	[SerializeField]
	private Sprite[] dailyButtonSprites;

	[Space]
	[Header ("Texts")]
	[SerializeField]
	private TextMeshProUGUI _creditsTextContent;
	[SerializeField]
	private TextMeshProUGUI _creditsButtonText;
	[SerializeField]
	private TextMeshProUGUI _signinButtonText;
	[SerializeField]
	private TextMeshProUGUI _creatorPlayText;
	[SerializeField]
	private TextMeshProUGUI _creatorEditorText;
	[SerializeField]
	private TextMeshProUGUI _dailyButtonTitle;
	[SerializeField]
	private TextMeshProUGUI _dailyButtonDescription;
	[SerializeField]
	private TextMeshProUGUI _progressDescription;
	[SerializeField]
	private TextMeshProUGUI _progressPercentage;
	[SerializeField]
	private TextMeshProUGUI _popUpTitle;
	[SerializeField]
	private TextMeshProUGUI _popUpDesc;
	[SerializeField]
	private TextMeshProUGUI _chooseModeTitle;

	[Space]
	[Header ("Parameters")]
	[SerializeField]
	private float _creditIdleSpeed = 50;
	/// <summary>
	/// Share of the credits fling velocity kept after one second; mainMenuTouch applies it as rate
	/// to the power of the frame time.
	/// </summary>
	[SerializeField]
	private float _decelerationRate = 0.135f;
	[SerializeField]
	private float _curtainYDown;
	[SerializeField]
	private float _curtainYUp;

	[Space]
	[SerializeField]
	private SkinType _skinType;
	/// <summary>
	/// Awake sets this to TheMostLevel so generateButton builds that many buttons; enableButton
	/// then replaces it with the current mode's count, which must not exceed the buttons built.
	/// </summary>
	[SerializeField]
	private int _maxLevel;

	public delegate void Event ();
	/// <summary>
	/// One-time step that Next and Back run right after swapping menus, while the curtain is down;
	/// curtainUP clears it.
	/// </summary>
	public Event menuEvent;
	/// <summary>
	/// Per-frame handler of the current menu, chosen by changeTouchEvent and called from Update
	/// only while not loading.
	/// </summary>
	public Event touchEvent;
	/// <summary>
	/// Action of the pop-up's Yes button; every case of showPopUp sets it.
	/// </summary>
	public Event yesEvent;
	/// <summary>
	/// When non-null, No runs this instead of closing the pop-up; among the pop-up types only the
	/// update notice sets it.
	/// </summary>
	public Event noEvent;

	/// <summary>
	/// Duration in seconds of each curtain move, shared by every transition.
	/// </summary>
	public float CurtainDuration;

	/// <summary>
	/// Starts true so no input is handled until Start's opening sequence ends.
	/// </summary>
	private bool _isLoading = true;
	private SettingButton _settingButton;
	/// <summary>
	/// Number of 16-stage pages, rounded up: 16 levels give (int)(1 + 0.9375) = 1 page, 17 give
	/// (int)(1.0625 + 0.9375) = 2, and 0 give 0.
	/// </summary>
	private int _maxPage {
		get {
			return (int) (_maxLevel / 16f + 0.9375f);
		}
	}
	private MainMenuParameter _mainMenuParts;
	private ModeContentParameter _modeSelectionParts;
	private SkinPreviewParameter _skinPreviewParts;
	private TextMeshProUGUI _starText;
	private TextMeshProUGUI _undoText;
	private TextMeshProUGUI _hintText;
	private Animator _bookAnim;
	private RectTransform _stageSelectTransform;
	private RectTransform _skinSelectTransform;
	private RectTransform _popUpNotificationTransform;
	private CanvasGroup _currentMenu;
	private RectTransform _currentSkinCheck;
	/// <summary>
	/// Last page index movePage may scroll to on the stage grid, set from _maxPage in enableButton.
	/// </summary>
	private int _stageSelectLastPage;
	private int _stageCurrentPage;
	private int _maxStageLevel;
	private int _skinSelectLastPage;
	private int _skinSelectCurrentPage;
	private int _choosenEditorMode;
	/// <summary>
	/// Page shown when the current touch began; movePage lets a swipe turn a page only if no page
	/// change has happened yet during that touch.
	/// </summary>
	private int _pageAtTouchStart;
	/// <summary>
	/// Size of the menu root; one page is _screenSize.x wide and page n sits at x = n times that
	/// width.
	/// </summary>
	private Vector2 _screenSize;
	/// <summary>
	/// Credits fling velocity in UI units per second; only y is used for scrolling.
	/// </summary>
	private Vector2 _velocity;
	/// <summary>
	/// True while the credits or the creator mode board is open; Update then leaves Escape to the
	/// menu's own handler.
	/// </summary>
	private bool _viewingBoard;
	/// <summary>
	/// Set once the pop-up has scaled in; lets Escape answer No while _isLoading is true.
	/// </summary>
	private bool _popUpShowUp;
	/// <summary>
	/// Set after the creator stage buttons are built, so they are built only once.
	/// </summary>
	private bool _creatorButtonCreated;
	private string _stage;
	/// <summary>
	/// Creator mode choices by mode, so BuyMode can show the one it unlocks.
	/// </summary>
	private Dictionary<Modes, GameObject> _creatorStageChoices;
	/// <summary>
	/// Menu history: the last entry is where Back goes, and the back button is shown only when it
	/// is not empty.
	/// </summary>
	private List<CanvasGroup> _prevMenu;
	private List<Image> _stagePageImage;
	private List<Image> _skinPageImage;
	private List<Image> _modePageImage;
	private List<ButtonParameter> _button;
	private List<SkinButtonParameter> _skinButton;
	private EventSystem _eventSystem;
	/// <summary>
	/// The same name changeTouchEvent switches on.
	/// </summary>
	public string CurrentMenu => _currentMenu.name;
	/// <summary>
	/// Runs while every menu is still active, so the lookups and generators below work on active
	/// objects; Start deactivates the menus 0.2 seconds later.
	/// </summary>
	public void Awake () {
		_velocity = Vector2.zero;
		_mainMenuParts = _mainMenu.GetComponent<MainMenuParameter> ();
		_settingButton = _setting.GetComponent<SettingButton> ();
		_modeSelectionParts = _modeSelectMenu.GetComponentInChildren<ModeContentParameter> ();
		_skinPreviewParts = _skinPreviewMenu.GetComponent<SkinPreviewParameter> ();
		_bookAnim = _book.gameObject.GetComponent<Animator> ();
		_stageSelectTransform = _stageButtons;
		_skinSelectTransform = _skinButtons;
		// The pop-up is scaled and toggled through its parent, not the CanvasGroup itself.
		_popUpNotificationTransform = _popUpNotification.transform.parent as RectTransform;
		_currentMenu = _mainMenu;
		// Passing -1 sends moveToGamePlay into its daily branch.
		_dailyButton.onClick.AddListener (() => {
			moveToGamePlay (-1, _dailyButton.transform as RectTransform);
		});
		_creatorStageButton.onClick.AddListener (() => {
			EditorStageChoose ();
		});
		_stageCurrentPage = 0;

		_screenSize = _allMenu.transform.rect ().sizeDelta;

		// These start at scale zero so their show sequences grow them from nothing.
		_popUpNotificationTransform.localScale = Vector3.zero;
		_creditsBoard.transform.localScale = Vector3.zero;
		_chooseModeBoard.transform.localScale = Vector3.zero;

		_prevMenu = new List<CanvasGroup> ();

		// Clears the daily flag and chosen creator stage left from the last GamePlay run.
		DataManager.Instance.IsDaily = false;
		DataManager.Instance.ChoosenStageData = null;
		DataManager.Instance.setMenuManager (this);

		// The first three TextMeshProUGUI under _parameter, in hierarchy order, are taken as the
		// star, undo and hint counts; reordering those children changes which number lands where.
		TextMeshProUGUI[] _parameterTexts = _parameter.GetComponentsInChildren<TextMeshProUGUI> ();
		_starText = _parameterTexts[0];
		_starText.text = DataManager.Instance.Star.ToString ();
		_undoText = _parameterTexts[1];
		_undoText.text = DataManager.Instance.UndoLimit.ToString ();
		_hintText = _parameterTexts[2];
		_hintText.text = DataManager.Instance.HintLimit.ToString ();

		_creatorPlayText.text = DataManager.Instance.TextList["TXT1500"];
		_creatorEditorText.text = DataManager.Instance.TextList["TXT1510"];
		_creditsButtonText.text = DataManager.Instance.TextList["TXT1560"];
		_signinButtonText.text = DataManager.Instance.TextList["TXT1570"];

		// Must be set before generateButton, which reads it through _maxPage.
		_maxLevel = DataManager.Instance.TheMostLevel;
		_eventSystem = DataManager.Instance.Event_System;

		// Menus are made active so their contents can be built and set up; Start turns them off
		// again.
		_mainMenu.gameObject.SetActive (true);
		_modeSelectMenu.gameObject.SetActive (true);
		_stageSelectMenu.gameObject.SetActive (true);
		_changeSkinMenu.gameObject.SetActive (true);
		_skinPreviewMenu.gameObject.SetActive (true);
		_creatorStageMenu.gameObject.SetActive (true);
		_creatorStageSelectMenu.gameObject.SetActive (true);
		_backButton.gameObject.SetActive (false);
		_parameter.gameObject.SetActive (false);

		if (GoogleAPIManager.Instance.HaveAuthenticated) {
			_signinButton.gameObject.SetActive (false);
		}

		// A single check mark is made here and moved between skin buttons by
		// changeCurrentSkinCheck.
		GameObject _check = Instantiate (Resources.Load ("Prefabs/UI/Check"), _changeSkinMenu.transform) as GameObject;
		_currentSkinCheck = _check.transform as RectTransform;

		UnityEngine.Object _pageSelect = Resources.Load ("Prefabs/UI/Page Select");
		// generateButton ends in enableButton, which reads _modeSelectionParts, and
		// generateSkinPageButton ends in ChangePage, so both need the lookups above to be done
		// first.
		generateButton (_pageSelect);
		generateModePageButton (_pageSelect);
		generateSkinPageButton (_pageSelect);
		generateCreatorSelectionItem ();

		_modeSelectionParts.ChangeContent ();
		_modeSelectionParts.CheckButton ();
		setDailyButton ();
		setProgressBar ();
	}

	/// <summary>
	/// Opening sequence with id "Loading": wait 0.2 s, hide all menus, wait 0.1 s, open the menu
	/// chosen by CurrentStage, wait 0.2 s, raise the curtain, then enable input and show any
	/// pending notice. The id also keeps ChangePage from ending the loading state early.
	/// </summary>
	public void Start () {
		Sequence seq = DOTween.Sequence ();
		seq.SetId ("Loading");
		seq.AppendInterval (0.2f);
		seq.AppendCallback (() => {
			_progressBar.gameObject.SetActive (false);

			_stageSelectMenu.gameObject.SetActive (false);
			_modeSelectMenu.gameObject.SetActive (false);
			_mainMenu.gameObject.SetActive (false);
			_skinPreviewMenu.gameObject.SetActive (false);
			_changeSkinMenu.gameObject.SetActive (false);
			_creatorStageMenu.gameObject.SetActive (false);
			_creatorStageSelectMenu.gameObject.SetActive (false);
			_popUpNotificationTransform.gameObject.SetActive (false);
			_creditsBoard.gameObject.SetActive (false);
			_chooseModeBoard.gameObject.SetActive (false);
			_blocker.gameObject.SetActive (false);
		});
		seq.AppendInterval (0.1f);
		seq.AppendCallback (() => {
			// CurrentStage holds what was set before GamePlay was loaded: -1 from the daily path
			// of moveToGamePlay, -2 from Editor, -3 from PlayCreatorStage, a positive number for a
			// stage, and 0 opens the main menu. The history entries added in each case let Back
			// retrace the usual path.
			switch (DataManager.Instance.CurrentStage) {
				case -1:
					_modeSelectMenu.gameObject.SetActive (true);
					// Same book position that Play's menuEvent uses for mode select; a locked mode
					// also gets the grey tint and only the locked page.
					_book.transform.localPosition = new Vector3 (0.75f, 0.9f, 1.2f);
					_prevMenu.Add (_mainMenu);
					_currentMenu = _modeSelectMenu;
					_modeSelectionParts.ChangeContent ();
					if (_modeSelectionParts.IsLocked) {
						_book.color = new Color32 (70, 70, 70, 255);
						_modeSelectionParts.LockedPage.ChangeScale (Vector3.one);
						_modeSelectionParts.RightPage.ChangeScale (Vector3.zero);
						_modeSelectionParts.LeftPage.ChangeScale (Vector3.zero);
					}
					break;
				case 0:
					_mainMenu.gameObject.SetActive (true);
					break;
				case -2:
					_themeButton.gameObject.SetActive (false);
					_setting.gameObject.SetActive (false);
					_book.gameObject.SetActive (false);

					_modeSelectionParts.ChangeContent ();

					_prevMenu.Add (_mainMenu);
					_prevMenu.Add (_modeSelectMenu);
					_creatorStageMenu.gameObject.SetActive (true);
					_currentMenu = _creatorStageMenu;
					break;
				case -3:
					_creatorStageSelectMenu.gameObject.SetActive (true);
					_themeButton.gameObject.SetActive (false);
					_setting.gameObject.SetActive (false);
					_book.gameObject.SetActive (false);
					_prevMenu.Add (_mainMenu);
					_prevMenu.Add (_modeSelectMenu);
					_prevMenu.Add (_creatorStageMenu);

					_modeSelectionParts.ChangeContent ();
					// Creator stage buttons are built only once, and only after the data and the
					// web version check are in; the coroutine waits for the data before building.
					if (!_creatorButtonCreated && DataManager.Instance.GotCreatorStageData && NetManager.Instance.HaveCheckedWebVersion) {
						if (DataManager.Instance.CreatorStagesData.Count == 0) {
							DataManager.Instance.LoadCreatorStageData ();
						}
						StartCoroutine (waitingCreatorStageData ());
					}
					if (_loadingBullet.IsTweening ()) {
						_loadingBullet.gameObject.SetActive (true);
					}
					_currentMenu = _creatorStageSelectMenu;
					break;
				default:
					_themeButton.gameObject.SetActive (false);
					_setting.gameObject.SetActive (false);
					_book.gameObject.SetActive (false);
					_prevMenu.Add (_mainMenu);
					_prevMenu.Add (_modeSelectMenu);
					_stageSelectMenu.gameObject.SetActive (true);
					_currentMenu = _stageSelectMenu;
					// Opens the page holding the last played stage: (17 - 1) / 16 = 1 for stage
					// 17, while stage 16 stays on page 0.
					ChangePage ((DataManager.Instance.CurrentStage - 1) / 16, ref _stageCurrentPage, _stageSelectTransform, _stagePageImage);
					break;
			}
		});
		seq.AppendInterval (0.2f);
		seq.Append (
			_loadingPanel.DOLocalMoveY (_curtainYUp, CurtainDuration).SetEase (Ease.InOutBack)
			.OnStart (() => {
				DataManager.Instance.PlayAudio ("CurtainUp");
			}));
		seq.AppendCallback (() => {
			// Resets CurrentStage to 0 so the next Start opens the main menu unless a gameplay
			// path sets it again; any other value means a sub-menu is open, so the back button and
			// counters return.
			if (DataManager.Instance.CurrentStage != 0) {
				DataManager.Instance.CurrentStage = 0;
				_backButton.gameObject.SetActive (true);
				_parameter.gameObject.SetActive (true);
			}
			_eventSystem.enabled = true;
			_isLoading = false;
			_viewingBoard = false;
			// Without a finished version check, the update notice opens and the callback returns
			// before changeTouchEvent.
			if (!NetManager.Instance.CheckVersionDone) {
				showPopUp (PopUpTypes.UpdateAppNotification);
				return;
			} else {
				// A daily star reward is shown first; otherwise the daily bonus notice, after
				// which the undo and hint counts and the bonus flag are cleared. showPopUp reads
				// these values before they are cleared.
				if (DataManager.Instance.DailyStarAmount != 0) {
					showPopUp (PopUpTypes.CongratulationNotification);
					DataManager.Instance.DailyStarAmount = 0;
				} else if (DataManager.Instance.GotDailyBonus) {
					showPopUp (PopUpTypes.CongratulationNotification);
					DataManager.Instance.UndoGetCount = 0;
					DataManager.Instance.HintGetCount = 0;
					DataManager.Instance.GotDailyBonus = false;
				}
			}
			changeTouchEvent ();
		});
		// Runs when Start is called, outside the sequence: the label pulses toward alpha 0.5 and
		// back forever while the current mode has new content.
		if (DataManager.Instance.GotUpdated) {
			if (_modesWithNewContentList.Contains (DataManager.Instance.StageData.StageMode)) {
				_newDescription.DOFade (0.5f, 0.3f).SetEase (Ease.InOutFlash).SetLoops (-1, LoopType.Yoyo);
			} else {
				_newDescription.alpha = 0;
			}
		} else {
			_newDescription.gameObject.SetActive (false);
		}
	}

	public void OnDestroy () {
		StopAllCoroutines ();
	}

	/// <summary>
	/// Starts the loading dots and hides them; Start and CreatorStageLevel show them only if they
	/// are still animating. It polls each frame until GotCreatorStageData, stops the dots, waits
	/// while any tween targets their Transform, then builds buttons if there is at least one stage.
	/// </summary>
	private IEnumerator waitingCreatorStageData () {
		_loadingBullet.StartAnimation ();
		_loadingBullet.gameObject.SetActive (false);
		while (!DataManager.Instance.GotCreatorStageData) {
			yield return null;
		}
		_loadingBullet.StopAnimation ();
		while (DOTween.IsTweening (_loadingBullet.transform)) {
			yield return null;
		}
		if (DataManager.Instance.CreatorStagesData.Count != 0) {
			generateCreatorStageButton ();
		}
	}

	/// <summary>
	/// Shows collected skins out of SkinType.Max. With 5 skins and Max 20, the bar grows to 0.25 ×
	/// 565.5 = 141.375 over one second while the texts animate from the previous count, 4 of 20, to
	/// 5 of 20.
	/// </summary>
	private void setProgressBar () {
		float skinMaxNumber = (float) SkinType.Max;
		float current = DataManager.Instance.SkinCount;
		float to = current / skinMaxNumber;
		float from = (current - 1) / skinMaxNumber;
		float size = to * 565.5f;
		string collectionFormat = DataManager.Instance.TextList["TXT0330"];

		_barFill.DOSizeDelta (new Vector2 (size, _barFill.sizeDelta.y), 1).SetEase (Ease.OutCubic);
		DOTween.To (() => from, x => {
			// The {0:P} format follows the current culture; in the invariant culture 0.25 appears
			// as 25.00 %.
			_progressPercentage.text = String.Format ("{0:P}", x);
			// x times the maximum is fractional during the tween, so the collection text is given
			// in-between counts.
			_progressDescription.text = String.Format (collectionFormat, x * skinMaxNumber, skinMaxNumber);
			from = x;
		}, to, 1).SetEase (Ease.OutQuint);


	}

	/// <summary>
	/// Builds one page bullet and a 4 by 4 grid of stage buttons per page, numbering stages from 1,
	/// and stops at _maxLevel by calling enableButton. With _maxLevel 0, _maxPage is 0, nothing is
	/// built and enableButton is not called from here.
	/// </summary>
	private void generateButton (UnityEngine.Object argPageSelect) {
		int currLevel = 0;
		// Centres the grid on its page: with a width of 1080 the offset is 304.5, so stage 6 (row
		// 1, column 1 of page 0) sits at (464.5, -457).
		float offset = (_screenSize.x / 2) - 235.5f;
		UnityEngine.Object _stageSelectButton = Resources.Load ("Prefabs/UI/Stage Select");
		_stagePageImage = new List<Image> ();
		_button = new List<ButtonParameter> ();
		for (int i = 0; i < _maxPage; i++) {
			// Copied so each listener keeps its own page, as i keeps changing.
			int pageIndex = i;
			GameObject page = Instantiate (argPageSelect, _pageSelectionBarStage.transform) as GameObject;
			page.name = "Page " + (i + 1);
			// The second Image in the bullet prefab is the one resizeBubble recolours; its parent
			// is what gets scaled.
			_stagePageImage.Add (page.GetComponentsInChildren<Image> () [1]);
			page.GetComponent<Button> ().onClick.AddListener (() => {
				ChangePage (pageIndex, ref _stageCurrentPage, _stageSelectTransform, _stagePageImage);
			});
			for (int y = 0; y <= 3; y++) {
				for (int x = 0; x <= 3; x++) {
					currLevel++;
					GameObject stageButton = Instantiate (_stageSelectButton, _stageButtons.transform) as GameObject;
					_button.Add (stageButton.GetComponent<ButtonParameter> ());
					// Number and star stay hidden until enableButton decides what this button
					// shows.
					_button[_button.Count - 1].Text.text = currLevel.ToString ();
					_button[_button.Count - 1].Text.gameObject.SetActive (false);
					_button[_button.Count - 1].ImageStar.gameObject.SetActive (false);
					RectTransform buttonRect = stageButton.transform as RectTransform;
					buttonRect.anchoredPosition = new Vector2 (_screenSize.x * i + offset + x * 160, -295 - y * 162);
					stageButton.name = "Stage " + currLevel.ToString ();
					// Per-iteration copy for the click listener, as currLevel keeps counting.
					int stageNumber = currLevel;
					// _button grows by one per stage, so currLevel - 1 is the button just added.
					_button[currLevel - 1].Button.onClick.AddListener (() => {
						moveToGamePlay (stageNumber, buttonRect);
					});
					if (currLevel == _maxLevel) {
						enableButton ();
						return;
					}
				}
			}
		}
	}
	private void generateModePageButton (UnityEngine.Object argPageSelect) {
		_modePageImage = new List<Image> ();
		// There is one bullet per mode up to Creator, so the bullet index equals the mode's
		// integer value.
		for (Modes i = Modes.KingsPloyS; i <= Modes.Creator; i++) {
			Modes temp = i;
			GameObject page = Instantiate (argPageSelect, _pageSelectionBarMode.transform) as GameObject;
			page.name = i.ToString () + " Mode";
			_modePageImage.Add (page.GetComponentsInChildren<Image> () [1]);
			page.GetComponent<Button> ().onClick.AddListener (() => {
				PagingBullet (temp);
			});
		}
		// With equal pages resizeBubble appends no steps, so its OnComplete sets the look: every
		// bullet dimmed and the current mode's highlighted.
		resizeBubble ((int) DataManager.Instance.StageData.StageMode, (int) DataManager.Instance.StageData.StageMode, _modePageImage, 0.1f);
	}

	/// <summary>
	/// One choice per mode before Daily; a click calls Editor with that mode. Locked modes start
	/// hidden, and BuyMode shows the one it unlocks.
	/// </summary>
	private void generateCreatorSelectionItem () {
		_creatorStageChoices = new Dictionary<Modes, GameObject> ();
		UnityEngine.Object choicePrefab = Resources.Load ("Prefabs/UI/Creator Mode Selection");
		for (Modes i = Modes.KingsPloyS; i < Modes.Daily; i++) {
			Modes temp = i;
			GameObject page = Instantiate (choicePrefab, _chooseModeBoardContent.transform) as GameObject;
			page.name = temp.ToString () + " Mode";
			page.GetComponent<Button> ().onClick.AddListener (() => {
				Editor (temp);
			});
			// The second Image of the choice prefab shows the mode sprite; the first and second
			// texts take the name and the description.
			page.GetComponentsInChildren<Image> () [1].sprite = _modeSelectionParts.GetModeSprite ((int) temp);
			TextMeshProUGUI[] _texts = page.GetComponentsInChildren<TextMeshProUGUI> ();
			_texts[0].text = temp.GetStageName ();
			_texts[1].text = temp.GetStageDescription ();
			_creatorStageChoices.Add (temp, page);
			if (DataManager.Instance.GetModeLockedStatus (temp)) {
				page.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Lays out up to 8 pages of 2 by 2 skin buttons in SkinType order from Default, stopping at
	/// SkinType.Last, then marks the worn skin and opens page 0. BuyOrChoose, chooseSkin and
	/// UnlockSkin index _skinButton by a skin's integer value, which relies on this order.
	/// </summary>
	private void generateSkinPageButton (UnityEngine.Object argPageSelect) {
		float numberSize = 8.75f;
		float offset = (_screenSize.x / 2) - 162.5f;
		SkinType currSkin = SkinType.Default;
		UnityEngine.Object _skinSelectButton = Resources.Load ("Prefabs/UI/Skin Button");
		_skinPageImage = new List<Image> ();
		_skinButton = new List<SkinButtonParameter> ();
		// (int) 8.75 is 8, so _skinSelectLastPage is 7 and the loop allows pages 0 to 7.
		_skinSelectLastPage = (int) numberSize;
		_skinSelectLastPage--;
		for (int page = 0; page <= _skinSelectLastPage; page++) {
			int pageIndex = page;
			// _page first holds the bullet; once its listener is attached, the variable is reused
			// for each skin button on the page.
			GameObject _page = Instantiate (argPageSelect, _pageSelectionBarSkin.transform) as GameObject;
				_page.name = "Page " + (page + 1);
			_skinPageImage.Add (_page.GetComponentsInChildren<Image> () [1]);
			_page.GetComponent<Button> ().onClick.AddListener (() => {
				ChangePage (pageIndex, ref _skinSelectCurrentPage, _skinSelectTransform, _skinPageImage);
			});
			for (int y = 0; y < 2; y++) {
				for (int x = 0; x < 2; x++) {
					SkinType temp = currSkin;
					Sprite tempSprite = DataManager.Instance.SpritesList[(int) currSkin] [0];
					_page = Instantiate (_skinSelectButton, _skinSelectTransform) as GameObject;
					RectTransform buttonRect = _page.transform as RectTransform;
					// A width of 1080 gives an offset of 377.5, so the second skin on page 0
					// (column 1, row 0) sits at (707.5, -550).
					buttonRect.anchoredPosition = new Vector2 (_screenSize.x * page + offset + x * 330, -550 - y * 450);
					_page.name = "Skin " + currSkin.GetSkinName ();
					_skinButton.Add (_page.GetComponent<SkinButtonParameter> ());
					_skinButton[_skinButton.Count - 1].Sprite = tempSprite;
					_skinButton[_skinButton.Count - 1].Title = currSkin.GetSkinName ();
					// A locked button's title is replaced with ??? just below.
					_skinButton[_skinButton.Count - 1].IsLocked = DataManager.Instance.getSkinStatus (currSkin);
					_skinButton[_skinButton.Count - 1].AddListener (chooseSkin, temp);
					if (_skinButton[_skinButton.Count - 1].IsLocked) {
						_skinButton[_skinButton.Count - 1].Title = "???";
					}
					currSkin++;
					if (currSkin == SkinType.Last) {
						changeCurrentSkinCheck ();
						ChangePage (0, ref _skinSelectCurrentPage, _skinSelectTransform, _skinPageImage);
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds one button per creator stage under the first child of the creator stage select menu;
	/// each is named by its number and stage name, and its action plays that index.
	/// </summary>
	private void generateCreatorStageButton () {
		UnityEngine.Object _buttonObject = Resources.Load ("Prefabs/UI/Creator Stage Button");
		Transform parentTransform = _creatorStageSelectMenu.transform.GetChild (0);
		for (int i = 0; i < DataManager.Instance.CreatorStagesData.Count; i++) {
			int index = i;
			GameObject stageButton = (GameObject) Instantiate (_buttonObject, parentTransform);
			stageButton.name = (i + 1).ToString () + ". " + DataManager.Instance.CreatorStagesData[i].StageName;
			CreatorStageButton creatorButton = stageButton.GetComponent<CreatorStageButton> ();
			creatorButton.InitializeButton (DataManager.Instance.CreatorStagesData[index],
				() => {
					PlayCreatorStage (index);
				});
		}
		_creatorButtonCreated = true;
	}

	/// <summary>
	/// Refreshes the stage grid for the current mode. It reloads save data, hides and locks every
	/// button, then reads FullCompleteStage one character per stage: any character unlocks that
	/// stage, a non-zero digit marks it played and shows star sprite digit - 1, and 1 also counts
	/// as cleared. For "120", stages 1 to 3 unlock, 2 are played, 1 is cleared, and stages 1 and 2
	/// show _star[0] and _star[1].
	/// </summary>
	private void enableButton () {
		int clearedCount = 0;
		int playedCount = 0;

		// Replaces the Awake value, so _maxPage now follows the current mode.
		_maxLevel = DataManager.Instance.MaxLevelPerMode[(int) DataManager.Instance.StageData.StageMode];
		DataManager.Instance.LoadStageSaveGameData ();

		foreach (var button in _button) {
			button.IsLocked = true;
			button.gameObject.SetActive (false);
		}

		if (_maxLevel != 0) {
			for (int i = 0; i < DataManager.Instance.FullCompleteStage.Length; i++) {
				// Characters beyond the built buttons are ignored.
				if (i <= _button.Count - 1) {
					_button[i].IsLocked = false;
					if (DataManager.Instance.FullCompleteStage.Substring (i, 1) != "0") {
						playedCount++;
						_button[i].ImageStar.gameObject.SetActive (true);
						// Each character must be a digit from 0 up to the length of _star;
						// anything else fails in int.Parse or in the index.
						_button[i].ImageStar.sprite = _star[int.Parse (DataManager.Instance.FullCompleteStage.Substring (i, 1)) - 1];
						if (DataManager.Instance.FullCompleteStage.Substring (i, 1) == "1") {
							clearedCount++;
						}
					}
				}
			}
			// The first _maxLevel buttons are shown, locked or not, which needs _maxLevel to be no
			// more than the buttons built in Awake.
			for (int i = 0; i < _maxLevel; i++) {
				_button[i].gameObject.SetActive (true);
			}
		}

		foreach (Image page in _stagePageImage) {
			page.rectTransform.parent.gameObject.SetActive (false);
		}
		
		// Page bullets appear only when there is more than one page.
		if (_maxPage > 1) {
			for (int i = 0; i < _maxPage; i++) {
				_stagePageImage[i].rectTransform.parent.gameObject.SetActive (true);
			}
		}

		_stageSelectLastPage = _maxPage - 1;

		if (DataManager.Instance.StageData.StageMode != Modes.Creator) {
			// Two-digit counts: 3 cleared of 48 gives 03/48. The Creator mode shows ??/?? instead.
			_modeSelectionParts.LeftPage.StarParameter.text = clearedCount.ToString ("00") + "/" + _maxLevel.ToString ("00");
			_modeSelectionParts.LeftPage.StageParameter.text = playedCount.ToString ("00") + "/" + _maxLevel.ToString ("00");
		} else {
			_modeSelectionParts.LeftPage.StarParameter.text = "??/??";
			_modeSelectionParts.LeftPage.StageParameter.text = "??/??";
		}

		// Every refresh starts on page 0.
		ChangePage (0, ref _stageCurrentPage, _stageSelectTransform, _stagePageImage);
	}

	private void setDailyButton () {
		DataManager.Instance.IsDaily = true;
		bool isDaily = DataManager.Instance.IsDaily;
		if (isDaily == false) {
			_dailyButton.image.sprite = dailyButtonSprites[1];
			_dailyButtonTitle.text = DataManager.Instance.TextList["TXT0250"];
			_dailyButtonDescription.text = DataManager.Instance.TextList["TXT0260"];
		} else if (isDaily == true) {
			_dailyButton.image.sprite = dailyButtonSprites[0];
			_dailyButtonTitle.text = DataManager.Instance.TextList["TXT0230"];
			_dailyButtonDescription.text = DataManager.Instance.TextList["TXT0240"];
		}
		DataManager.Instance.IsDaily = false;
	}

	/// <summary>
	/// Touch detection runs every frame, even while loading, so the gesture read by the handlers is
	/// current.
	/// </summary>
	public void Update () {
		TouchScript.Instance.DetectTouch ();
		if (!_isLoading) {
			if (touchEvent != null) {
				touchEvent.Invoke ();
			}
			// Escape goes back only when no board is open; mainMenuTouch and creatorStageTouch
			// close their boards on Escape.
			if (Input.GetKeyDown (KeyCode.Escape) && !_viewingBoard) {
				Back ();
			}
		} else {
			// While a pop-up is up, _isLoading is true; Escape answers No only after the "Show"
			// sequence has finished.
			if (_popUpShowUp && !DOTween.IsTweening ("Show")) {
				if (Input.GetKeyDown (KeyCode.Escape)) {
					No ();
				}
			}
		}
	}

	/// <summary>
	/// Clears DataManager's ChanceCoolDown; SettingButton.themeButton calls it.
	/// </summary>
	public void Reset () {
		DataManager.Instance.ChanceCoolDown = 0;
	}

	public void Signin () {
		StartCoroutine (signinProcess ());
	}

	/// <summary>
	/// Opens mode select; menuEvent places the book and greys it for a locked mode while the
	/// curtain is down. Next leaves the new menu's raycasts off, so each caller turns them back on
	/// at the end of the returned sequence.
	/// </summary>
	public void Play () {
		if (!_isLoading) {
			_eventSystem.enabled = false;
			menuEvent = () => {
				_book.transform.localPosition = new Vector3 (0.75f, 0.9f, 1.2f);
				if (_modeSelectionParts.IsLocked) {
					_book.color = new Color32 (70, 70, 70, 255);
				}
			};
			Next (_modeSelectMenu).AppendCallback (() => {
				_modeSelectMenu.blocksRaycasts = true;
			});
		}
	}

	public void Setting () {
		_settingButton.TapSetting (_isLoading);
	}

	/// <summary>
	/// The punch is skipped while the button is already tweening, so repeated taps don't stack; the
	/// menu swap still only runs when nothing is loading.
	/// </summary>
	public void Theme (RectTransform argButtonRect) {
		if (!DOTween.IsTweening (argButtonRect)) {
			argButtonRect.DOPunchScale (new Vector3 (0.4f, 0.4f, 0), 0.5f, 1, 10f);
		}

		if (!_isLoading) {
			_eventSystem.enabled = false;
			// During the swap the collection bar appears and the book, settings and theme buttons
			// hide; Back restores them.
			menuEvent = () => {
				_progressBar.gameObject.SetActive (true);
				_book.gameObject.SetActive (false);
				_setting.gameObject.SetActive (false);
				_themeButton.gameObject.SetActive (false);
			};
			Next (_changeSkinMenu).AppendCallback (() => {
				_changeSkinMenu.blocksRaycasts = true;
			});
		}
	}

	/// <summary>
	/// Reacts only to a tap gesture from TouchScript, so a swipe across the book turns pages
	/// instead of opening a stage list.
	/// </summary>
	public void StageLevel () {
		bool tapped = false;

		if (TouchScript.Instance.Gesture == Gestures.Tap) {
			tapped = true;
		} else {
			tapped = false;
		}

		if (!_isLoading && tapped) {
			if (!_modeSelectionParts.IsLocked) {
				_eventSystem.enabled = false;
				menuEvent = () => {
					_book.gameObject.SetActive (false);
					_setting.gameObject.SetActive (false);
					_themeButton.gameObject.SetActive (false);
				};
				// Normal modes go to the stage grid. Creator needs the web version check; without
				// it the offline notice opens, and input is re-enabled here since no transition
				// runs.
				if (DataManager.Instance.StageData.StageMode != Modes.Creator) {
					Next (_stageSelectMenu).AppendCallback (() => {
						_stageSelectMenu.blocksRaycasts = true;
					});
				} else {
					if (!NetManager.Instance.HaveCheckedWebVersion) {
						_eventSystem.enabled = true;
						showPopUp (PopUpTypes.OfflineNotification);
						return;
					}
					Next (_creatorStageMenu).AppendCallback (() => {
						_creatorStageMenu.blocksRaycasts = true;
					});
				}
			} else {
				// A locked mode offers to buy it instead.
				showPopUp (PopUpTypes.BuyMode);
			}
		}
	}

	/// <summary>
	/// On first entry, once data and the version check are in, menuEvent starts loading creator
	/// stages; it also shows the loading dots if they are still running.
	/// </summary>
	public void CreatorStageLevel () {
		if (!_isLoading) {
			_eventSystem.enabled = false;
			menuEvent = () => {
				if (!_creatorButtonCreated && DataManager.Instance.GotCreatorStageData && NetManager.Instance.HaveCheckedWebVersion) {
					if (DataManager.Instance.CreatorStagesData.Count == 0) {
						DataManager.Instance.LoadCreatorStageData ();
					}
					StartCoroutine (waitingCreatorStageData ());
				}
				if (_loadingBullet.IsTweening ()) {
					_loadingBullet.gameObject.SetActive (true);
				}
			};
			Next (_creatorStageSelectMenu).AppendCallback (() => {
				_creatorStageSelectMenu.blocksRaycasts = true;
			});
		}
	}

	/// <summary>
	/// Opens a stage. A positive stage is parsed into StageData; any other number clears StageData,
	/// sets its size to 4, stores the number in CurrentStage and flags a daily run.
	/// </summary>
	public void moveToGamePlay (int stage, RectTransform argButtonRect) {

		if (!_isLoading) {
			_isLoading = true;
			_eventSystem.enabled = false;
			_backButton.gameObject.SetActive (false);
			_parameter.gameObject.SetActive (false);
			if (stage > 0) {
				DataManager.Instance.ParseStageData (stage);
			} else {
				DataManager.Instance.StageData.Clear ();
				DataManager.Instance.StageData.StageSize = 4;
				DataManager.Instance.CurrentStage = stage;
				DataManager.Instance.IsDaily = true;
			}
			Sequence seq = DOTween.Sequence ();
			seq.Append (argButtonRect.DOPunchScale (new Vector3 (0.4f, 0.4f, 0), 0.5f, 1, 10f));
			// After the daily branch CurrentStage is -1; -1 or 0 opens the DailyNotification
			// pop-up, whose Yes (Daily) lowers the curtain and loads GamePlay. Any other value
			// lowers the curtain together with the button punch and loads GamePlay when both end.
			// _isLoading stays true either way, as showPopUp also sets it.
			if (DataManager.Instance.CurrentStage != -1 && DataManager.Instance.CurrentStage != 0) {
				seq.Join (
					_loadingPanel.DOLocalMoveY (_curtainYDown, CurtainDuration).SetEase (Ease.OutBack).OnStart (() => {
						DataManager.Instance.PlayAudio ("CurtainDown");
					})
				);
				seq.AppendCallback (() => {

					SceneManager.LoadScene ("GamePlay");
				});
			} else {
				_eventSystem.enabled = true;
				showPopUp (PopUpTypes.DailyNotification);
			}
		}
	}

	/// <summary>
	/// CurrentStage -3 makes the next Start return to creator stage select. The chosen entry is
	/// stored and copied into StageData before the curtain falls, then GamePlay loads.
	/// </summary>
	public void PlayCreatorStage (int argIndex) {
		if (!_isLoading) {
			_isLoading = true;
			_eventSystem.enabled = false;
			_backButton.gameObject.SetActive (false);
			_parameter.gameObject.SetActive (false);
			DataManager.Instance.CurrentStage = -3;
			DataManager.Instance.ChoosenStageData = DataManager.Instance.CreatorStagesData[argIndex];
			DataManager.Instance.LoadCreatorStageData ();
			DataManager.Instance.StageData.CopyData (DataManager.Instance.ChoosenStageData);
			Sequence seq = DOTween.Sequence ();
			seq.Append (
				_loadingPanel.DOLocalMoveY (_curtainYDown, CurtainDuration).SetEase (Ease.OutBack).OnStart (() => {
					DataManager.Instance.PlayAudio ("CurtainDown");
				})
			);
			seq.AppendCallback (() => {
				SceneManager.LoadScene ("GamePlay");
			});
		}
	}
	/// <summary>
	/// A locked skin opens the BuySkin pop-up, which switches to an error text if IAPManager is not
	/// initialized. An unlocked skin is equipped behind a flash: the screen fades to white in 0.2
	/// s, the skin, check mark and preview button change while it is fully white, then it fades out
	/// and input returns.
	/// </summary>
	public void BuyOrChoose () {
		if (!_isLoading) {
			_isLoading = true;
			if (_skinButton[(int) _skinType].IsLocked) {
				if (IAPManager.Instance.IsInitialized ()) {
					DataManager.Instance.PlayAudio ("Purchase");
				}
				showPopUp (PopUpTypes.BuySkin);
			} else {
				_eventSystem.enabled = false;
				_backButton.gameObject.SetActive (false);
				_parameter.gameObject.SetActive (false);
				_blackScreen.gameObject.SetActive (true);
				_blackScreen.color = new Color (1, 1, 1, 0);
				Sequence seq = DOTween.Sequence ();
				seq.Append (_blackScreen.DOFade (1, 0.2f).SetEase (Ease.OutFlash).OnStart (() => {
					DataManager.Instance.PlayAudio ("Shine");
				}));
				seq.AppendCallback (() => {
					DataManager.Instance.changeSkin (_skinType);
					changeCurrentSkinCheck ();
					_skinPreviewParts.changeButton ();

				});
				seq.Append (_blackScreen.DOFade (0, 0.2f).SetEase (Ease.InFlash));
				seq.AppendCallback (() => {
					GoogleAPIManager.Instance.UnlockAchievement (Achievements.EmperorNewClothes);

					_eventSystem.enabled = true;
					_isLoading = false;
					_backButton.gameObject.SetActive (true);
					_parameter.gameObject.SetActive (true);
					_blackScreen.gameObject.SetActive (false);
					_blackScreen.color = Color.clear;
				});
			}
		}
	}

	/// <summary>
	/// Without sign-in it reuses the Exit pop-up and overrides its texts and Yes action afterwards;
	/// the overrides must follow showPopUp, which writes its own.
	/// </summary>
	public void Achievement () {
		DataManager.Instance.PlayAudio ("Button");
		if (GoogleAPIManager.Instance.HaveAuthenticated) {
			GoogleAPIManager.Instance.ShowAchievementUI ();
		} else {
			showPopUp (PopUpTypes.Exit);
			DataManager.Instance.PlayAudio ("Error");
			_popUpTitle.text = DataManager.Instance.TextList["TXT0530"];
			_popUpDesc.text = DataManager.Instance.TextList["TXT0540"];
			_noButton.gameObject.SetActive (false);
			yesEvent = No;
		}
	}

	/// <summary>
	/// Places the credits text at y = minus the board height so it scrolls in from below, and a
	/// click on the blocker closes the board. _viewingBoard is set only after the show sequence,
	/// and from then on mainMenuTouch scrolls the text.
	/// </summary>
	public void Credits () {
		if (!_isLoading) {
			_isLoading = true;
			DataManager.Instance.PlayAudio ("Pop");
			_eventSystem.enabled = false;
			_allMenu.blocksRaycasts = false;
			_blackScreen.color = Color.clear;
			_blackScreen.gameObject.SetActive (true);
			_blocker.gameObject.SetActive (true);
			_blocker.onClick.AddListener (CloseCredits);
			_creditsTextContent.rectTransform.anchoredPosition = new Vector2 (_creditsTextContent.rectTransform.anchoredPosition.x, -_creditsBoard.sizeDelta.y);
			_velocity = Vector2.zero;
			Sequence seq = DOTween.Sequence ();
			seq.SetId ("ShowCredits");
			seq.Append (_blackScreen.DOFade (0.5882353f, 0.2f).SetEase (Ease.OutFlash));
			seq.Join (_creditsBoard.DOScale (Vector3.one, 0.15f).SetEase (Ease.InQuint).OnStart (() => {
				_creditsBoard.gameObject.SetActive (true);
			}));
			seq.Append (_creditsBoard.DOPunchScale (new Vector3 (0.092f, 0.092f, 1f), 0.3f, 10, 100));
			seq.AppendCallback (() => {
				GoogleAPIManager.Instance.UnlockAchievement (Achievements.BehindTheCurtain);
				_viewingBoard = true;
				_eventSystem.enabled = true;
				_isLoading = false;
			});
		}
	}

	/// <summary>
	/// Same pattern as Credits for the creator mode board; the blocker's click calls
	/// CloseChooseStageBoard.
	/// </summary>
	public void EditorStageChoose () {
		if (!_isLoading) {
			_isLoading = true;
			DataManager.Instance.PlayAudio ("Pop");
			_eventSystem.enabled = false;
			_allMenu.blocksRaycasts = false;
			_backButton.gameObject.SetActive (false);
			_parameter.gameObject.SetActive (false);
			_blackScreen.color = Color.clear;
			_blackScreen.gameObject.SetActive (true);
			_blocker.gameObject.SetActive (true);
			_blocker.onClick.AddListener (CloseChooseStageBoard);
			Sequence seq = DOTween.Sequence ();
			seq.SetId ("ShowChooseStageBoard");
			seq.Append (_blackScreen.DOFade (0.5882353f, 0.2f).SetEase (Ease.OutFlash));
			seq.Join (_chooseModeBoard.DOScale (Vector3.one, 0.15f).SetEase (Ease.InQuint).OnStart (() => {
				_chooseModeBoard.gameObject.SetActive (true);
			}));
			seq.Append (_chooseModeBoard.DOPunchScale (new Vector3 (0.092f, 0.092f, 1f), 0.3f, 10, 100));
			seq.AppendCallback (() => {
				_viewingBoard = true;
				_eventSystem.enabled = true;
				_isLoading = false;
			});
		}
	}

	/// <summary>
	/// Its own "CloseCredits" id makes repeated clicks start only one close. The show sequence is
	/// killed where it stands, and the blocker's listeners are removed so the next board can add
	/// its own. Velocity is cleared so the next opening starts still.
	/// </summary>
	public void CloseCredits () {
		if (!DOTween.IsTweening ("CloseCredits")) {
			_blocker.gameObject.SetActive (false);
			_blocker.onClick.RemoveAllListeners ();
			DOTween.Kill ("ShowCredits");
			Sequence seq = DOTween.Sequence ();
			seq.SetId ("CloseCredits");
			seq.Append (_creditsBoard.transform.DOScale (Vector3.zero, 0.1f).SetEase (Ease.OutQuad).OnComplete (() => {
				_creditsBoard.gameObject.SetActive (false);
			}));
			seq.Join (_blackScreen.DOFade (0, 0.1f).SetEase (Ease.InFlash));
			seq.AppendCallback (() => {
				_eventSystem.enabled = true;
				TouchScript.Instance.StopVelocity ();
				_velocity = Vector2.zero;
				_allMenu.blocksRaycasts = true;
				_blackScreen.color = Color.clear;
				_blackScreen.gameObject.SetActive (false);
				_viewingBoard = false;
			});
		}
	}

	/// <summary>
	/// Same as CloseCredits for the creator mode board; it also brings back the back button and
	/// counters that EditorStageChoose hid.
	/// </summary>
	public void CloseChooseStageBoard () {
		if (!DOTween.IsTweening ("CloseChooseStageBoard")) {
			_blocker.gameObject.SetActive (false);
			_blocker.onClick.RemoveAllListeners ();
			DOTween.Kill ("ShowChooseStageBoard");
			Sequence seq = DOTween.Sequence ();
			seq.SetId ("CloseChooseStageBoard");
			seq.Append (
				_chooseModeBoard.transform.DOScale (Vector3.zero, 0.1f).SetEase (Ease.OutQuad).OnComplete (() => {
					_chooseModeBoard.gameObject.SetActive (false);
				}));
			seq.Join (_blackScreen.DOFade (0, 0.1f).SetEase (Ease.InFlash));
			seq.AppendCallback (() => {
				_eventSystem.enabled = true;
				_backButton.gameObject.SetActive (true);
				_parameter.gameObject.SetActive (true);
				_allMenu.blocksRaycasts = true;
				_blackScreen.color = Color.clear;
				_blackScreen.gameObject.SetActive (false);
				_viewingBoard = false;
			});
		}
	}

	/// <summary>
	/// Shared forward transition. With the curtain down it closes the settings panel if open, swaps
	/// menus, pushes the old one onto _prevMenu, picks the new touch handler and runs menuEvent;
	/// curtainUP then raises the curtain and unlocks input. The sequence is returned so callers can
	/// append steps after the curtain rises.
	/// </summary>
	private Sequence Next (CanvasGroup argToMenu) {
		_isLoading = true;
		_currentMenu.blocksRaycasts = false;
		_backButton.gameObject.SetActive (false);
		_parameter.gameObject.SetActive (false);
		Sequence seq = DOTween.Sequence ();
		// The "Loading" id makes ChangePage and both GoToPage methods wait for this transition.
		seq.SetId ("Loading");
		seq.Append (
			_loadingPanel.DOLocalMoveY (_curtainYDown, CurtainDuration).SetEase (Ease.OutBack).OnStart (() => {
				DataManager.Instance.PlayAudio ("CurtainDown");
			})
		);
		seq.AppendCallback (() => {
			// Kills running panel tweens, toggles the panel closed, then completes that new close
			// tween at once, so the panel is shut before the new menu appears.
			if (_settingButton.isOpened) {
				DOTween.Kill ("Setting");
				Setting ();
				DOTween.Kill ("Setting", true);
			}
			_currentMenu.gameObject.SetActive (false);
			_currentMenu.blocksRaycasts = true;
			argToMenu.gameObject.SetActive (true);
			// Raycasts stay off on the new menu until the caller's appended callback.
			argToMenu.blocksRaycasts = false;
			_prevMenu.Add (_currentMenu);
			_currentMenu = argToMenu;
			changeTouchEvent ();
		});

		seq.AppendCallback (() => {
			if (menuEvent != null) {
				menuEvent.Invoke ();
			}
		});
		curtainUP (seq);
		return seq;
	}

	/// <summary>
	/// Reverse of Next. With an empty history, or while loading, it shows the Exit pop-up instead.
	/// </summary>
	public void Back () {
		if (_prevMenu.Count != 0 && !_isLoading) {
			// The menu gone back to is read now: menuEvent runs after the history is popped.
			CanvasGroup toMenu = _prevMenu[_prevMenu.Count - 1];
			// The book returns to its mode-select or main-menu place; the main menu also clears
			// the locked tint.
			menuEvent = () => {
				if (toMenu == _modeSelectMenu) {
					_book.transform.localPosition = new Vector3 (0.75f, 0.9f, 1.2f);
				} else if (toMenu == _mainMenu) {
					_book.transform.localPosition = new Vector3 (0.75f, -0.6f, 1.2f);
					_book.color = Color.white;
				}
			};

			_isLoading = true;
			_currentMenu.blocksRaycasts = false;
			_eventSystem.enabled = false;
			_backButton.gameObject.SetActive (false);
			_parameter.gameObject.SetActive (false);

			Sequence seq = DOTween.Sequence ();
			seq.Append (
				_loadingPanel.DOLocalMoveY (_curtainYDown, CurtainDuration).SetEase (Ease.OutBack).OnStart (() => {
					DataManager.Instance.PlayAudio ("CurtainDown");
				})
			);
			seq.AppendCallback (() => {
				// The loading dots are hidden on leaving, in case creator data was still loading.
				_loadingBullet.gameObject.SetActive (false);
				if (_settingButton.isOpened) {
					DOTween.Kill ("Setting");
					Setting ();
					DOTween.Kill ("Setting", true);
				}
				// Returning to mode select or the main menu brings back the book, settings and
				// theme buttons and hides the collection bar.
				if (_prevMenu[_prevMenu.Count - 1] == _modeSelectMenu || _prevMenu[_prevMenu.Count - 1] == _mainMenu) {
					_book.gameObject.SetActive (true);
					_setting.gameObject.SetActive (true);
					_themeButton.gameObject.SetActive (true);
					_progressBar.gameObject.SetActive (false);
				}
				_currentMenu.gameObject.SetActive (false);
				_currentMenu.blocksRaycasts = true;
				_prevMenu[_prevMenu.Count - 1].gameObject.SetActive (true);
				_currentMenu = _prevMenu[_prevMenu.Count - 1];
				changeTouchEvent ();
				// Remove drops the first entry equal to the new current menu, which is the last
				// entry read above when that menu appears once in the history.
				_prevMenu.Remove (_currentMenu);
			});
			seq.AppendCallback (() => {
				if (menuEvent != null) {
					menuEvent.Invoke ();
				}
			});
			curtainUP (seq);
		} else {
			showPopUp (PopUpTypes.Exit);
		}
	}

	/// <summary>
	/// Appends the curtain rise and the unlock. The back button and counters return only when there
	/// is history, so the main menu hides them; menuEvent is cleared so it cannot run on a later
	/// swap.
	/// </summary>
	private void curtainUP (Sequence argSeq) {
		argSeq.Append (
			_loadingPanel.DOLocalMoveY (_curtainYUp, CurtainDuration).SetEase (Ease.InOutBack).OnStart (() => {
				DataManager.Instance.PlayAudio ("CurtainUp");
			})
		);
		argSeq.AppendCallback (() => {
			if (_prevMenu.Count != 0) {
				_backButton.gameObject.SetActive (true);
				_parameter.gameObject.SetActive (true);
			}
			_isLoading = false;
			_eventSystem.enabled = true;
			menuEvent = null;
		});
	}

	/// <summary>
	/// Stops the pop-up sequence and opens the store address given in the call.
	/// </summary>
	public void UpdateApp () {
		DOTween.Kill ("Show", false);
		Application.OpenURL ("market://details?id=com.example.app");
	}

	/// <summary>
	/// Quits the application; Application.Quit has no effect in the editor.
	/// </summary>
	public void Exit () {
		DOTween.Kill ("Show", false);
		_isLoading = false;
		Application.Quit ();
	}

	/// <summary>
	/// useStar returning true is taken as a completed purchase. The mode's bit is 2 to the power of
	/// its value, e.g. value 3 gives 8; it is added and saved right away while the pop-up closes.
	/// </summary>
	public void BuyMode () {
		if (DataManager.Instance.useStar (DataManager.Instance.StageData.StageMode.GetModePrice ())) {
			_blocker.gameObject.SetActive (false);
			_blocker.onClick.RemoveAllListeners ();
			DataManager.Instance.PlayAudio ("Purchase");
			DOTween.Kill ("Show");
			Sequence seq = DOTween.Sequence ();
			seq.Append (_popUpNotificationTransform.DOScale (new Vector3 (0, 0, 1), 0.1f).SetEase (Ease.OutQuad));
			seq.Append (_blackScreen.DOFade (0, 0.2f).SetEase (Ease.OutFlash));
			int modeBit = (int) Mathf.Pow (2, (float) DataManager.Instance.StageData.StageMode);
			DataManager.Instance.addMode (modeBit);
			DataManager.Instance.SaveGame (false);
			_starText.text = DataManager.Instance.Star.ToString ();
			_modeSelectionParts.ChangeContent ();
			// As in GoToPage, InAnimation goes on the pages leaving and OutAnimation on those
			// arriving, so the locked page gives way to the left and right pages.
			_modeSelectionParts.LockedPage.InAnimation (seq);
			_modeSelectionParts.LeftPage.OutAnimation (seq);
			_modeSelectionParts.RightPage.OutAnimation (seq);
			// Shows the creator choice for the mode just bought.
			_creatorStageChoices[DataManager.Instance.StageData.StageMode].SetActive (true);
			if (DataManager.Instance.GotUpdated && _modesWithNewContentList.Contains (DataManager.Instance.StageData.StageMode)) {
				seq.Join (_newDescription.DOFade (1, 0.3f));
			}
			seq.AppendCallback (() => {
				if (DataManager.Instance.GotUpdated && _modesWithNewContentList.Contains (DataManager.Instance.StageData.StageMode)) {
					_newDescription.DOFade (0.5f, 0.3f).SetEase (Ease.InOutFlash).SetLoops (-1, LoopType.Yoyo);
				}
				_backButton.gameObject.SetActive (true);
				_parameter.gameObject.SetActive (true);
				_allMenu.blocksRaycasts = true;
				_isLoading = false;
				_popUpShowUp = false;
				_blackScreen.gameObject.SetActive (false);
				_popUpNotificationTransform.gameObject.SetActive (false);
			});
		} else {
			// When useStar refuses the purchase, the pop-up shakes and stays open.
			if (!DOTween.IsTweening (_popUpNotificationTransform)) {
				_popUpNotificationTransform.DOPunchScale (new Vector3 (0.2f, 0.2f, 1f), 0.4f, 10, 100f);
			}
		}
	}

	public void BuySkin () {
		IAPManager.Instance.BuySkin (_skinType);
	}

	/// <summary>
	/// Yes action of the daily notice: lowers the curtain while the pop-up and dim screen go, then
	/// loads GamePlay with the daily StageData set by moveToGamePlay.
	/// </summary>
	public void Daily () {
		_eventSystem.enabled = false;
		_blocker.gameObject.SetActive (false);
		_blocker.onClick.RemoveAllListeners ();
		DOTween.Kill ("Show");
		Sequence seq = DOTween.Sequence ();
		seq.Append (
			_loadingPanel.DOLocalMoveY (_curtainYDown, CurtainDuration).SetEase (Ease.OutBack).OnStart (() => {
				DataManager.Instance.PlayAudio ("CurtainDown");
			})
		);
		seq.Join (_popUpNotificationTransform.DOScale (Vector3.zero, 0.1f).SetEase (Ease.OutQuad));
		seq.Join (_blackScreen.DOFade (0, 0.2f).SetEase (Ease.OutFlash));
		seq.AppendCallback (() => {
			SceneManager.LoadScene ("GamePlay");
		});
	}
	/// <summary>
	/// CurrentStage is set to -2 only when GamePlay loads, so the next Start reopens the creator
	/// stage menu.
	/// </summary>
	public void Editor () {
		_eventSystem.enabled = false;
		_blocker.gameObject.SetActive (false);
		_blocker.onClick.RemoveAllListeners ();
		DOTween.Kill ("Show");
		Sequence seq = DOTween.Sequence ();
		seq.Append (
			_loadingPanel.DOLocalMoveY (_curtainYDown, CurtainDuration).SetEase (Ease.OutBack).OnStart (() => {
				DataManager.Instance.PlayAudio ("CurtainDown");
			})
		);
		seq.Join (_chooseModeBoard.DOScale (Vector3.zero, 0.1f).SetEase (Ease.OutQuad));
		seq.Join (_blackScreen.DOFade (0, 0.2f).SetEase (Ease.OutFlash));
		seq.AppendCallback (() => {
			DataManager.Instance.CurrentStage = -2;
			SceneManager.LoadScene ("GamePlay");
		});
	}

	/// <summary>
	/// A locked mode stops here, after EditorStageMode has already been written.
	/// </summary>
	public void Editor (Modes argMode) {
		DataManager.Instance.EditorStageMode = argMode;
		if (DataManager.Instance.GetModeLockedStatus (argMode)) return;
		_choosenEditorMode = (int) argMode;
		DataManager.Instance.EditorStageMode = argMode;
		Editor ();
	}
	/// <summary>
	/// Runs the action showPopUp set; every case there sets one.
	/// </summary>
	public void Yes () {
		DataManager.Instance.PlayAudio ("Button");
		yesEvent.Invoke ();
	}

	/// <summary>
	/// A set noEvent runs instead of closing. Otherwise the pop-up shrinks, the dim screen fades,
	/// and input, back button and counters return; the sequence keeps the "Show" id so Update's
	/// Escape check waits for it.
	/// </summary>
	public void No () {
		DataManager.Instance.PlayAudio ("Button");
		_blocker.gameObject.SetActive (false);
		_blocker.onClick.RemoveAllListeners ();
		_eventSystem.enabled = false;
		if (noEvent != null) {
			noEvent.Invoke ();
		} else {
			DOTween.Kill ("Show");
			Sequence seq = DOTween.Sequence ();
			seq.SetId ("Show");
			seq.Append (_popUpNotificationTransform.DOScale (new Vector3 (0, 0, 1), 0.1f).SetEase (Ease.OutQuad));
			seq.Append (_blackScreen.DOFade (0, 0.2f).SetEase (Ease.OutFlash));
			seq.AppendCallback (() => {
				_allMenu.blocksRaycasts = true;
				_isLoading = false;
				_popUpShowUp = false;
				_eventSystem.enabled = true;
				_blackScreen.gameObject.SetActive (false);
				_popUpNotificationTransform.gameObject.SetActive (false);
				if (_prevMenu.Count != 0) {
					_backButton.gameObject.SetActive (true);
					_parameter.gameObject.SetActive (true);
				}
			});
		}
	}

	/// <summary>
	/// Resets the shared buttons first, as an earlier pop-up may have hidden No or moved it. The
	/// switch sets texts and the Yes action per type; the skin and mode checks after it override
	/// both when a purchase is not possible.
	/// </summary>
	public void showPopUp (PopUpTypes argType = PopUpTypes.Exit) {
		Boolean skinNotification = false;
		Boolean modeNotification = false;
		_backButton.gameObject.SetActive (false);
		_parameter.gameObject.SetActive (false);
		_noButton.gameObject.SetActive (true);
		_popUpDesc.gameObject.SetActive (true);
		_allMenu.blocksRaycasts = false;
		_isLoading = true;
		_noButton.transform.SetAsFirstSibling ();

		switch (argType) {
			// The star reward text is replaced by the bonus texts when GotDailyBonus is set: undo
			// only, undo and hint, hint only, or a fallback title and text when both counts are 0.
			case PopUpTypes.CongratulationNotification:
				_popUpTitle.text = DataManager.Instance.TextList["TXT0390"];
				_popUpDesc.text = String.Format (DataManager.Instance.TextList["TXT0400"], DataManager.Instance.DailyStarAmount);
				if (DataManager.Instance.GotDailyBonus) {
					_popUpTitle.text = DataManager.Instance.TextList["TXT1250"];
					if (DataManager.Instance.UndoGetCount != 0) {
						_popUpDesc.text = String.Format (DataManager.Instance.TextList["TXT1260"], DataManager.Instance.UndoGetCount);
						if (DataManager.Instance.HintGetCount != 0) {
							_popUpDesc.text = String.Format (DataManager.Instance.TextList["TXT1270"], DataManager.Instance.UndoGetCount, DataManager.Instance.HintGetCount);
						}
					} else if (DataManager.Instance.HintGetCount != 0) {
						_popUpDesc.text = String.Format (DataManager.Instance.TextList["TXT1280"], DataManager.Instance.HintGetCount);
					} else {
						_popUpTitle.text = DataManager.Instance.TextList["TXT1290"];
						_popUpDesc.text = DataManager.Instance.TextList["TXT1300"];
					}
				}
				_noButton.gameObject.SetActive (false);
				yesEvent = No;
				break;
			case PopUpTypes.UnderConstruction:
				_popUpTitle.text = DataManager.Instance.TextList["TXT0410"];
				_popUpDesc.text = DataManager.Instance.TextList["TXT0420"];
				_noButton.gameObject.SetActive (false);
				yesEvent = No;
				break;
			case PopUpTypes.BuyMode:
				_popUpTitle.text = DataManager.Instance.TextList["TXT0430"];
				_popUpDesc.text = DataManager.Instance.TextList["TXT0440"];
				yesEvent = BuyMode;
				modeNotification = true;
				break;
			case PopUpTypes.BuySkin:
				_popUpTitle.text = DataManager.Instance.TextList["TXT0450"];
				_popUpDesc.text = DataManager.Instance.TextList["TXT0460"];
				yesEvent = BuySkin;
				skinNotification = true;
				break;
			case PopUpTypes.DailyNotification:
				_popUpTitle.text = DataManager.Instance.TextList["TXT0470"];
				_popUpDesc.text = DataManager.Instance.TextList["TXT0480"];
				yesEvent = Daily;
				if (!DataManager.Instance.IsDaily) {
					_popUpTitle.text = DataManager.Instance.TextList["TXT0490"];
					_popUpDesc.text = DataManager.Instance.TextList["TXT0500"];
				}
				break;
			case PopUpTypes.UpdateAppNotification:
				_popUpTitle.text = DataManager.Instance.TextList["TXT1320"];
				_popUpDesc.text = DataManager.Instance.TextList["TXT1330"];
				_noButton.gameObject.SetActive (false);
				yesEvent = UpdateApp;
				noEvent = UpdateApp;
				break;
			case PopUpTypes.OfflineNotification:
				_popUpTitle.text = DataManager.Instance.TextList["TXT1540"];
				_popUpDesc.text = DataManager.Instance.TextList["TXT1550"];
				_noButton.gameObject.SetActive (false);
				yesEvent = No;
				break;
			default:
				_popUpTitle.text = DataManager.Instance.TextList["TXT0510"];
				_popUpDesc.text = DataManager.Instance.TextList["TXT0520"];
				yesEvent = Exit;
				// Puts No last among its siblings, reversing the SetAsFirstSibling done above.
				_noButton.transform.SetAsLastSibling ();
				break;
		}

		if (skinNotification && !IAPManager.Instance.IsInitialized ()) {
			DataManager.Instance.PlayAudio ("Error");
			_popUpTitle.text = DataManager.Instance.TextList["TXT0530"];
			_popUpDesc.text = DataManager.Instance.TextList["TXT0540"];
			_noButton.gameObject.SetActive (false);
			yesEvent = No;
		}

		// Example: buying BigS costs 360; with 300 stars the error text shows and Yes only closes
		// the pop-up.
		if (modeNotification) {
			int modePrice = DataManager.Instance.StageData.StageMode.GetModePrice ();
			if (DataManager.Instance.Star < modePrice) {
				DataManager.Instance.PlayAudio ("Error");
				_popUpTitle.text = DataManager.Instance.TextList["TXT0550"];
				_popUpDesc.text = DataManager.Instance.TextList["TXT0560"];
				_noButton.gameObject.SetActive (false);
				yesEvent = No;
			}
		}

		_blackScreen.gameObject.SetActive (true);

		_popUpNotificationTransform.gameObject.SetActive (true);
		Sequence seq = DOTween.Sequence ();
		seq.SetId ("Show");
		// The blocker is wired to No only once the scale-in completes, and _popUpShowUp lets
		// Escape answer from then on.
		seq.Append (_blackScreen.DOFade (0.5882353f, 0.2f).SetEase (Ease.OutFlash));
		seq.Append (_popUpNotificationTransform.DOScale (new Vector3 (1, 1, 1), 0.1f).SetEase (Ease.InQuad)
			.OnStart (() => {
				DataManager.Instance.PlayAudio ("Pop");
			}).OnComplete (() => {
				_blocker.gameObject.SetActive (true);
				_blocker.onClick.AddListener (No);
				_popUpShowUp = true;
			}));
		seq.Append (_popUpNotificationTransform.DOPunchScale (new Vector3 (0.1f, 0.1f, 1f), 0.4f, 10, 100));
	}

	/// <summary>
	/// Slides the paged content to x = -width × page, e.g. -2160 for page 2 at width 1080, and
	/// moves the bullets. argCurrentPage is updated before the tween ends because a ref parameter
	/// cannot be captured by the callback. Input returns at the end only if no "Loading" sequence
	/// runs; otherwise that sequence's end restores it.
	/// </summary>
	public void ChangePage (int argPage, ref int argCurrentPage, RectTransform argMenuTransform, List<Image> argImage) {
		_eventSystem.enabled = false;
		_isLoading = true;
		Sequence seq = DOTween.Sequence ();
		seq.Append (
			argMenuTransform.DOAnchorPosX (-_screenSize.x * argPage, 0.2f)
		);
		resizeBubble (argPage, argCurrentPage, argImage, 0.2f);
		argCurrentPage = argPage;
		seq.AppendCallback (() => {
			if (!DOTween.IsTweening ("Loading")) {
				_isLoading = false;
				_eventSystem.enabled = true;
			}
		});
	}

	/// <summary>
	/// Moves the highlight one bullet at a time from argCurrentPage to argPage; each step dims and
	/// shrinks one bullet, then brightens and grows the next. Each half-step takes argDuration /
	/// (distance + 1): going from 0 to 3 in 0.2 s gives 0.05 per half-step and 0.3 s in all.
	/// </summary>
	private void resizeBubble (int argPage, int argCurrentPage, List<Image> argList, float argDuration) {

		// Completes any running bubble sequence first, so its final state is in place before the
		// new one starts.
		DOTween.Kill ("Bubble Moving", true);
		Sequence seq = DOTween.Sequence ();
		seq.SetId ("Bubble Moving");
		Color dimColor = new Color32 (171, 171, 171, 255);
		if (argCurrentPage < argPage) {
			for (int i = argCurrentPage; i < argPage; i++) {
				seq.Append (
					argList[i].DOColor (dimColor, argDuration / ((argPage - argCurrentPage) + 1))
				);
				seq.Join (
					argList[i].rectTransform.parent.DOScale (new Vector3 (0.7f, 0.7f, 1f), argDuration / ((argPage - argCurrentPage) + 1))
				);
				seq.Append (
					argList[i + 1].DOColor (Color.white, argDuration / ((argPage - argCurrentPage) + 1))
				);
				seq.Join (
					argList[i + 1].rectTransform.parent.DOScale (new Vector3 (1f, 1f, 1f), argDuration / ((argPage - argCurrentPage) + 1))
				);
			}
		} else if (argCurrentPage > argPage) {
			for (int i = argCurrentPage; i > argPage; i--) {
				seq.Append (
					argList[i].DOColor (dimColor, argDuration / ((argCurrentPage - argPage) + 1))
				);
				seq.Join (
					argList[i].rectTransform.parent.DOScale (new Vector3 (0.7f, 0.7f, 1f), argDuration / ((argCurrentPage - argPage) + 1))
				);
				seq.Append (
					argList[i - 1].DOColor (Color.white, argDuration / ((argCurrentPage - argPage) + 1))
				);
				seq.Join (
					argList[i - 1].rectTransform.parent.DOScale (new Vector3 (1f, 1f, 1f), argDuration / ((argCurrentPage - argPage) + 1))
				);
			}
		}
		// Every bullet is set dim at 0.7 scale and only argPage white at full size, whatever the
		// steps left behind; argPage must be a valid index of argList.
		seq.OnComplete (() => {
			foreach (Image image in argList) {
				image.color = dimColor;
				image.rectTransform.parent.localScale = new Vector3 (0.7f, 0.7f, 1f);
			}
			argList[argPage].color = Color.white;
			argList[argPage].rectTransform.parent.localScale = new Vector3 (1f, 1f, 1f);
		});
	}

	/// <summary>
	/// This handles drag, swipe and failed gestures on paged content. argLastPage is the last page
	/// index, and _pageAtTouchStart holds the page at the start of the touch.
	/// </summary>
	public void movePage (ref int argCurrentPage, int argLastPage, RectTransform argMenuTransform, List<Image> argImage) {
		// Any gesture pages the content; with no gesture, input is re-enabled and the page is
		// recorded for the next touch.
		if (TouchScript.Instance.Gesture != Gestures.Nothing) {
			int nextPage = argCurrentPage + 1;
			int previousPage = argCurrentPage - 1;
			// Nearest page to the scroll position: x = -1400 at width 1080 gives (int)(1.296 +
			// 0.5) = 1.
			int currPage = (int) ((-argMenuTransform.anchoredPosition.x / _screenSize.x) + 0.5f);
			// argLastPage + 1 and -1 mean there is no neighbour on that side.
			if (nextPage > argLastPage) {
				nextPage = argLastPage + 1;
			}
			if (previousPage < 0) {
				previousPage = -1;
			}
			switch (TouchScript.Instance.Gesture) {
				case Gestures.Slide:
					_eventSystem.enabled = false;
					// DeltaPositionX is scaled by the page width so the content follows the
					// finger; once the nearest page becomes a neighbour, the bullets and current
					// page follow.
					argMenuTransform.anchoredPosition = new Vector2 (argMenuTransform.anchoredPosition.x + (_screenSize.x * TouchScript.Instance.DeltaPositionX), argMenuTransform.anchoredPosition.y);
					if (currPage == nextPage && nextPage != argLastPage + 1) {
						resizeBubble (nextPage, argCurrentPage, argImage, 0.2f);
						argCurrentPage = nextPage;
					} else if (currPage == previousPage && previousPage != -1) {
						resizeBubble (previousPage, argCurrentPage, argImage, 0.2f);
						argCurrentPage = previousPage;
					}
					break;
				case Gestures.Swipe:
					if (!DOTween.IsTweening (argMenuTransform)) {
						// AxisX 1 turns to the previous page and -1 to the next, but only if the
						// page has not already changed during this touch; otherwise the content
						// snaps back to the current page.
						if (TouchScript.Instance.AxisX == 1f) {
							if (_pageAtTouchStart == argCurrentPage && previousPage != -1) {
								argMenuTransform.DOAnchorPosX (-_screenSize.x * previousPage, 0.2f);
								resizeBubble (previousPage, argCurrentPage, argImage, 0.2f);
								argCurrentPage = previousPage;
							} else {
								argMenuTransform.DOAnchorPosX (-_screenSize.x * argCurrentPage, 0.2f);
							}
						} else if (TouchScript.Instance.AxisX == -1f) {
							if (_pageAtTouchStart == argCurrentPage && nextPage != argLastPage + 1) {
								argMenuTransform.DOAnchorPosX (-_screenSize.x * nextPage, 0.2f);
								resizeBubble (nextPage, argCurrentPage, argImage, 0.2f);
								argCurrentPage = nextPage;
							} else {
								argMenuTransform.DOAnchorPosX (-_screenSize.x * argCurrentPage, 0.2f);
							}
						} else {
							// A swipe with no clear direction snaps back; the bullets are reset
							// only if the page did not change during the touch.
							argMenuTransform.DOAnchorPosX (-_screenSize.x * argCurrentPage, 0.2f);
							if (_pageAtTouchStart == argCurrentPage) {
								resizeBubble (argCurrentPage, argCurrentPage, argImage, 0.2f);
							}
						}
					}
					break;
				// A failed gesture snaps back the same way.
				case Gestures.GestureFailed:
					if (!DOTween.IsTweening (argMenuTransform)) {
						argMenuTransform.DOAnchorPosX (-_screenSize.x * argCurrentPage, 0.2f);
						if (_pageAtTouchStart == argCurrentPage) {
							resizeBubble (argCurrentPage, argCurrentPage, argImage, 0.2f);
						}
					}
					break;
			}
		} else {
			_eventSystem.enabled = true;
			_pageAtTouchStart = argCurrentPage;
		}
	}

	/// <summary>
	/// Matches on the menu's GameObject name, so renaming one in the scene removes its handler;
	/// unlisted names get null.
	/// </summary>
	private void changeTouchEvent () {
		switch (_currentMenu.name) {
			case "Main Menu":
				touchEvent = mainMenuTouch;
				break;
			case "Mode Select Menu":
				touchEvent = modeSelectTouch;
				break;
			case "Stage Select Menu":
				touchEvent = stageSelectTouch;
				break;
			case "Change Skin Menu":
				touchEvent = themeTouch;
				break;
			case "Skin Preview Menu":
				touchEvent = skinPreviewTouch;
				break;
			case "Creator Stage Menu":
				touchEvent = creatorStageTouch;
				break;
			default:
				touchEvent = null;
				break;
		}
	}

	/// <summary>
	/// Escape closes the creator mode board; Update skips Back while _viewingBoard is true.
	/// </summary>
	private void creatorStageTouch () {
		if (_viewingBoard) {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				CloseChooseStageBoard ();
				return;
			}
		}
	}

	/// <summary>
	/// Scrolls the credits while they are open, then reshows the sign-in button if sign-in has been
	/// lost.
	/// </summary>
	private void mainMenuTouch () {
		if (_viewingBoard) {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				CloseCredits ();
				return;
			}
			Gestures gesture = TouchScript.Instance.Gesture;
			Vector2 _currentPosition = Vector2.zero;
			RectTransform _transform = _creditsTextContent.rectTransform;
			// The text loops: once it rises past its own height it restarts at minus the board
			// height, and below that it jumps back to its height.
			if (_transform.anchoredPosition.y >= _transform.sizeDelta.y) {
				_transform.anchoredPosition = new Vector2 (_transform.anchoredPosition.x, -_creditsBoard.sizeDelta.y);
			} else if (_transform.anchoredPosition.y <= -_creditsBoard.sizeDelta.y) {
				_transform.anchoredPosition = new Vector2 (_transform.anchoredPosition.x, _transform.sizeDelta.y);
			}
			switch (gesture) {
				case Gestures.Tap:
					// A touch while the text coasts brakes hard: 0.0005 to the power of 1/60 keeps
					// about 88 % of the velocity per frame at 60 fps, against about 97 % with the
					// default 0.135.
					if (_velocity != Vector2.zero) {
						TouchScript.Instance.DecelerateVelocity (0.0005f);
						float averagedrag = 0.0005f;
						_velocity.y *= Mathf.Pow (averagedrag, Time.unscaledDeltaTime);
						// At 50 units per second or less the motion stops.
						if (Mathf.Abs (_velocity.y) <= 50) {
							_velocity = Vector2.zero;
						}
						_currentPosition = new Vector2 (_transform.anchoredPosition.x, _transform.anchoredPosition.y + (_velocity.y * Time.unscaledDeltaTime));
						_transform.anchoredPosition = _currentPosition;
					}
					break;
				case Gestures.Slide:
					// Dragging moves the text directly by DeltaPositionY times the screen height
					// and drops any fling.
					_eventSystem.enabled = false;
					_velocity = Vector2.zero;
					_currentPosition = new Vector2 (_transform.anchoredPosition.x, _transform.anchoredPosition.y + (_screenSize.y * TouchScript.Instance.DeltaPositionY));
					_transform.anchoredPosition = _currentPosition;
					break;
				case Gestures.Nothing:
					// After release the fling decays by _decelerationRate per second: 1000 units/s
					// at 0.135 drops to about 968 in a 0.016 s frame. With no velocity left, the
					// text scrolls up at _creditIdleSpeed.
					_eventSystem.enabled = true;
					if (_velocity != Vector2.zero) {
						TouchScript.Instance.DecelerateVelocity (_decelerationRate);
						_velocity.y *= Mathf.Pow (_decelerationRate, Time.unscaledDeltaTime);
						if (Mathf.Abs (_velocity.y) <= 50) {
							_velocity = Vector2.zero;
						}
						_currentPosition = new Vector2 (_transform.anchoredPosition.x, _transform.anchoredPosition.y + (_velocity.y * Time.unscaledDeltaTime));
						_transform.anchoredPosition = _currentPosition;
					}
					if (_velocity == Vector2.zero) {
						_currentPosition = new Vector2 (_transform.anchoredPosition.x, _transform.anchoredPosition.y + (_creditIdleSpeed * Time.unscaledDeltaTime));
						_transform.anchoredPosition = _currentPosition;
					}
					break;
				default:
					// A swipe or failed gesture sets the fling from TouchScript's velocity scaled
					// by screen size; a vertical speed of 50 or less is dropped.
					if (gesture == Gestures.Swipe || gesture == Gestures.GestureFailed) {
						_eventSystem.enabled = true;
						Vector2 swipeVelocity = TouchScript.Instance.CurrentVelocity;
						_velocity = new Vector2 (swipeVelocity.x * _screenSize.x, swipeVelocity.y * _screenSize.y);
						if (Mathf.Abs (_velocity.y) <= 50) {
							_velocity = Vector2.zero;
						}
					}
					break;
			}
		}
		if (!GoogleAPIManager.Instance.HaveAuthenticated && !_signinButton.gameObject.activeInHierarchy) {
			_signinButton.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Shows the loading dots over a dimmed screen; the blocker has no listeners, so it only
	/// swallows taps. It waits until GoogleAPIManager reports ProcessDone or HaveAuthenticated, or
	/// 10 seconds of unscaled time pass, then clears the dim screen and hides the sign-in button on
	/// success.
	/// </summary>
	private IEnumerator signinProcess () {
		_loadingBullet.gameObject.SetActive (true);
		_loadingBullet.StartAnimation ();
		_blackScreen.color = Color.clear;
		_blackScreen.gameObject.SetActive (true);
		_blocker.gameObject.SetActive (true);
		_blocker.onClick.RemoveAllListeners ();
		_blackScreen.DOFade (0.5882353f, 0.2f).SetEase (Ease.OutFlash);
		GoogleAPIManager.Instance.Authentication ();
		float timeSinceStart = 0;
		while (!GoogleAPIManager.Instance.ProcessDone) {
			yield return null;
			timeSinceStart += Time.unscaledDeltaTime;
			if (GoogleAPIManager.Instance.HaveAuthenticated || timeSinceStart >= 10) {
				break;
			}
		}
		_loadingBullet.StopAnimation ();
		_blackScreen.DOFade (0, 0.2f).SetEase (Ease.InFlash).OnComplete (() => {
				_blackScreen.color = Color.clear;
				_blackScreen.gameObject.SetActive (false);
				_blocker.gameObject.SetActive (false);
			});
		if (GoogleAPIManager.Instance.HaveAuthenticated) {
			_signinButton.gameObject.SetActive (false);
		}
		yield return null;
	}

	private void themeTouch () {
		movePage (ref _skinSelectCurrentPage, _skinSelectLastPage, _skinSelectTransform, _skinPageImage);
	}

	/// <summary>
	/// menuEvent loads the chosen skin into the preview while the curtain is down; the book opening
	/// is appended after Next's curtain rise, and raycasts return after it.
	/// </summary>
	public void chooseSkin (SkinType argSkin) {
		if (!_isLoading) {
			_eventSystem.enabled = false;
			menuEvent = () => {
				_skinType = argSkin;
				_skinPreviewParts.changePiece (argSkin, _skinButton[(int) argSkin].IsLocked);
				_skinPreviewParts.changeButton ();
			};
			Sequence seq = Next (_skinPreviewMenu);
			_skinPreviewParts.openBookSequence (seq);
			seq.AppendCallback (() => {
				_skinPreviewMenu.blocksRaycasts = true;
			});
		}

	}

	/// <summary>
	/// Reparents the check mark onto the worn skin's button at (55, 33) in that button's space.
	/// </summary>
	private void changeCurrentSkinCheck () {
		_currentSkinCheck.SetParent (_skinButton[(int) DataManager.Instance.Skin].transform);
		_currentSkinCheck.anchoredPosition = new Vector3 (55, 33, 0);
	}

	private void skinPreviewTouch () {
		changeSkinPage (TouchScript.Instance.Gesture, TouchScript.Instance.AxisX);
	}

	/// <summary>
	/// Only a swipe acts, and only while input is enabled and nothing loads. The neighbours stop at
	/// Default and at the skin before Last, and GoToPage ignores the skin already shown, so swiping
	/// past either end does nothing.
	/// </summary>
	private void changeSkinPage (Gestures argGestures, float argAxisX) {
		if (argGestures != Gestures.Nothing && _eventSystem.enabled && !_isLoading) {
			SkinType previousSkin = _skinType;
			previousSkin--;
			SkinType nextSkin = _skinType;
			nextSkin++;
			if (previousSkin < 0) {
				previousSkin = SkinType.Default;
			}
			if (nextSkin == SkinType.Last) {
				nextSkin--;
			}
			switch (argGestures) {
				case Gestures.Swipe:
					if (argAxisX == -1f) {
						GoToPage (nextSkin);
					} else if (argAxisX == 1f) {
						GoToPage (previousSkin);
					}
					break;
			}
		}
	}

	/// <summary>
	/// true maps to AxisX -1, which changeSkinPage treats as the next skin, and false to the
	/// previous one.
	/// </summary>
	public void changeSkin (bool argLeft) {
		Gestures gestures = Gestures.GestureFailed;
		float axisX = 0;
		if (argLeft) {
			axisX = -1;
			gestures = Gestures.Swipe;
		} else {
			axisX = 1;
			gestures = Gestures.Swipe;
		}
		changeSkinPage (gestures, axisX);
	}

	/// <summary>
	/// Ignored while a "Loading" sequence runs or when the skin is already shown; _skinType changes
	/// only after the preview animation.
	/// </summary>
	public void GoToPage (SkinType argSkin) {
		if (!DOTween.IsTweening ("Loading")) {
			if (argSkin != _skinType) {
				_eventSystem.enabled = false;
				_isLoading = true;
				Sequence seq = DOTween.Sequence ();
				seq.SetId ("Loading");
				_skinPreviewParts.previewSequence (seq, argSkin, _skinButton[(int) argSkin].IsLocked);
				seq.AppendCallback (() => {
					_skinType = argSkin;
					_eventSystem.enabled = true;
					_isLoading = false;
				});
			}
		}
	}

	/// <summary>
	/// Acts only while the preview menu is current. It unlocks the button and its title, moves the
	/// check mark, redraws the collection bar, closes the pop-up and replays the preview as
	/// unlocked before returning input.
	/// </summary>
	public void UnlockSkin (SkinType argSkin) {
		if (_currentMenu == _skinPreviewMenu) {
			int skinIndex = (int) argSkin;
			_skinButton[skinIndex].IsLocked = false;
			_skinButton[skinIndex].Title = argSkin.GetSkinName ();
			_eventSystem.enabled = false;
			changeCurrentSkinCheck ();
			setProgressBar ();
			Sequence seq = DOTween.Sequence ();
			seq.SetId ("Loading");
			seq.Append (_popUpNotificationTransform.DOScale (new Vector3 (0, 0, 1), 0.1f).SetEase (Ease.OutQuad));
			seq.Append (_blackScreen.DOFade (0, 0.2f).SetEase (Ease.OutFlash));
			_skinPreviewParts.previewSequence (seq, argSkin, _skinButton[skinIndex].IsLocked, true);
			seq.AppendCallback (() => {
				_skinType = argSkin;
				_eventSystem.enabled = true;
				_backButton.gameObject.SetActive (true);
				_parameter.gameObject.SetActive (true);
				_allMenu.blocksRaycasts = true;
				_isLoading = false;
				_popUpShowUp = false;
				_blackScreen.gameObject.SetActive (false);
				_blocker.gameObject.SetActive (false);
				_blocker.onClick.RemoveAllListeners ();
				_popUpNotificationTransform.gameObject.SetActive (false);
			});
		}
	}

	private void modeSelectTouch () {
		ChangeModePage (TouchScript.Instance.Gesture, TouchScript.Instance.AxisX);
	}

	/// <summary>
	/// Swipe handling as for skins: below KingsPloyS stays on KingsPloyS, and swiping forward stops
	/// at the mode just before Daily.
	/// </summary>
	private void ChangeModePage (Gestures argGestures, float argAxisX) {
		if (argGestures != Gestures.Nothing && _eventSystem.enabled) {
			Modes previousMode = DataManager.Instance.StageData.StageMode;
			previousMode--;
			Modes nextMode = DataManager.Instance.StageData.StageMode;
			nextMode++;
			if (previousMode < 0) {
				previousMode = Modes.KingsPloyS;
			}
			if (nextMode == Modes.Daily) {
				nextMode--;
			}
			switch (argGestures) {
				case Gestures.Swipe:
					if (argAxisX == -1f) {
						GoToPage (nextMode);
					} else if (argAxisX == 1f) {
						GoToPage (previousMode);
					}
					break;
			}
		}
	}

	/// <summary>
	/// Same mapping as changeSkin: true is AxisX -1, the next mode.
	/// </summary>
	public void ChangeMode (bool argLeft) {
		Gestures gestures = Gestures.GestureFailed;
		float axisX = 0;
		if (argLeft) {
			axisX = -1;
			gestures = Gestures.Swipe;
		} else {
			axisX = 1;
			gestures = Gestures.Swipe;
		}
		ChangeModePage (gestures, axisX);
	}

	/// <summary>
	/// Turns the book to another mode: the bullets move and the current pages leave; at the
	/// midpoint the book flips toward the new mode, DataManager switches mode and enableButton
	/// refreshes the stage grid; after 0.2 s the new pages arrive. isLocked is read for the target
	/// before the switch.
	/// </summary>
	public void GoToPage (Modes argModes) {
		if (argModes != DataManager.Instance.StageData.StageMode) {
			if (!DOTween.IsTweening ("Loading")) {

				_eventSystem.enabled = false;
				_isLoading = true;
				bool isLocked = DataManager.Instance.GetModeLockedStatus (argModes);
				resizeBubble ((int) argModes, (int) DataManager.Instance.StageData.StageMode, _modePageImage, 0.2f);
				Sequence seq = DOTween.Sequence ();
				seq.SetId ("Loading");
				if (!_modeSelectionParts.IsLocked) {
					_modeSelectionParts.LeftPage.InAnimation (seq);
					_modeSelectionParts.RightPage.InAnimation (seq);
				} else {
					_modeSelectionParts.LockedPage.InAnimation (seq);
				}
				// The new-content label fades out with the old pages and fades in again only for
				// an unlocked target in _modesWithNewContentList.
				if (DataManager.Instance.GotUpdated && _newDescription.alpha > 0) {
					_newDescription.DOKill ();
					seq.Join (_newDescription.DOFade (0, 0.3f));
				}
				seq.AppendCallback (() => {
					// Compared with the mode still in place, since ChangeMode runs just after.
					if (argModes > DataManager.Instance.StageData.StageMode) {
						_bookAnim.SetTrigger ("FlipNext");
					} else {
						_bookAnim.SetTrigger ("FlipPrev");
					}
					DataManager.Instance.PlayAudio ("PageFlip");
					DataManager.Instance.ChangeMode (argModes);
					_modeSelectionParts.ChangeContent ();
					_modeSelectionParts.CheckButton ();
					enableButton ();
				});
				seq.AppendInterval (0.2f);
				if (!isLocked) {
					_modeSelectionParts.LeftPage.OutAnimation (seq);
					_modeSelectionParts.RightPage.OutAnimation (seq);
				} else {
					_modeSelectionParts.LockedPage.OutAnimation (seq);
				}
				if (DataManager.Instance.GotUpdated && _modesWithNewContentList.Contains (argModes) && !isLocked) {
					seq.Join (_newDescription.DOFade (1, 0.3f));
				}
				seq.AppendCallback (() => {
					if (DataManager.Instance.GotUpdated && _modesWithNewContentList.Contains (argModes) && !isLocked) {
						_newDescription.DOFade (0.5f, 0.3f).SetEase (Ease.InOutFlash).SetLoops (-1, LoopType.Yoyo);
					}
					_eventSystem.enabled = true;
					_isLoading = false;
				});
			}
		}
	}

	public void PagingBullet (Modes argModes) {
		if (argModes != DataManager.Instance.StageData.StageMode) {
			GoToPage (argModes);
		}
	}

	/// <summary>
	/// With no stages in the mode, paging is off.
	/// </summary>
	private void stageSelectTouch () {
		if (_maxLevel != 0) {
			movePage (ref _stageCurrentPage, _stageSelectLastPage, _stageSelectTransform, _stagePageImage);
		}
	}
}
