/*
 * Shows one skin as six piece sprites in an animated book, with previous/next buttons and a buy or
 * select button. changePiece swaps the shown skin at once with the pieces at zero scale, while
 * previewSequence and openBookSequence append DOTween steps to a caller's sequence that shrink,
 * swap and pop the pieces back. _chosenSkin and _isLocked hold the current page, and checkButton
 * and changeButton derive the button states from them. Start must load the text formats before the
 * first changePiece uses skinFormat.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
public partial class SkinPreviewParameter : MonoBehaviour
{
	[SerializeField]
	private Animator _book;
	[SerializeField]
	private Image[] _pieceSprite;
	[SerializeField]
	private CanvasGroup _buyButtonGroup;
	[SerializeField]
	private TextMeshProUGUI _title;
	[SerializeField]
	private TextMeshProUGUI _buyButtonText;
	[SerializeField]
	private Button _prevButton;
	[SerializeField]
	private Button _nextButton;
	[SerializeField]
	private Button _buyButton;

	private SkinType _chosenSkin;
	private bool _isLocked;

	private string moneyFormat;
	private string change;
	private string skinFormat;
	public void changePiece(SkinType argSkin,bool argLock)
	{

		_chosenSkin = argSkin;
		_isLocked = argLock;
		// Sprite lists are indexed by the enum's integer value; the loop below reads six sprites,
		// so each list needs at least six.
		Sprite[] nextSprite = DataManager.Instance.SpritesList[(int)argSkin];

		_title.text = string.Format(skinFormat, argSkin.GetSkinName());
		if (argLock) {
			_title.text = string.Format(skinFormat, "???");
		}
		for (int i = 0; i < 6; i++)
		{
			_pieceSprite[i].sprite = nextSprite[i];
			// Pieces start at zero scale; the sequences scale their parents back up to one.
			_pieceSprite[i].rectTransform.parent.localScale = new Vector3(0, 0, 0);
			_pieceSprite[i].SetNativeSize();
			if (argLock) {
				// Locked skins are shown dimmed to grey.
				_pieceSprite[i].color = new Color32(100,100,100,255);
			}
			else {
				_pieceSprite[i].color = Color.white;

			}
		}
		checkButton();
	}

	private void Start()
	{
		skinFormat = DataManager.Instance.TextList["TXT0320"];
		moneyFormat = DataManager.Instance.TextList["TXT0280"];
		change = DataManager.Instance.TextList["TXT0220"];
		changePiece(DataManager.Instance.Skin, false);
	}
	/// <summary>
	/// The page-flip direction compares against _chosenSkin, so it must run in the callback before
	/// changePiece replaces that value.
	/// </summary>
	public void previewSequence(Sequence argSeq, SkinType argSkin,bool argLock , bool isUnlock = false)
	{
		string buttonLabel;
		argSeq.AppendInterval(0.2f);
		foreach (var item in _pieceSprite)
		{
			float time = Random.Range(0.1f, 0.2f);
			argSeq.Join(item.rectTransform.parent.DOScale(Vector3.zero, time).SetEase(Ease.InBack));
		}
		argSeq.Join(_title.DOFade(0, 0.2f));
		argSeq.AppendCallback(()=> {
			// Skins compare by enum order; an equal skin triggers no flip but still plays the
			// sound and refreshes the page.
			if (argSkin > _chosenSkin) {
				_book.SetTrigger("FlipNext");
			}
			else if(argSkin<_chosenSkin){
				_book.SetTrigger("FlipPrev");
			}
			DataManager.Instance.PlayAudio("PageFlip");

			changePiece(argSkin, argLock);
		});
		if (!isUnlock) {
			argSeq.AppendInterval(0.2f);
			argSeq.AppendInterval(0.2f);

		}
		// The six callbacks sit at the same point in the sequence and each starts its own tween
		// outside it, so the pieces grow together with random durations and the sequence does not
		// wait for them.
		foreach (var item in _pieceSprite)
		{
			float time = Random.Range(0.1f, 0.2f);
			argSeq.AppendCallback(()=> {
				DataManager.Instance.PlayAudio("Pop");

				item.rectTransform.parent.DOScale(Vector3.one, time).SetEase(Ease.OutBack);
			});
		}
		argSeq.Join(_title.DOFade(1, 0.2f));
		if (argLock) {
			string ID = IAPManager.Instance.GetID(argSkin);
			buttonLabel = IAPManager.Instance.GetPrice(ID);
		}
		else {
			buttonLabel = DataManager.Instance.TextList["TXT0220"];
		}
		// While the button is disabled its label is replaced at once with no scale animation.
		if (!_buyButton.interactable) {
			_buyButtonText.text = buttonLabel;
		}

		if (argSkin == DataManager.Instance.Skin)
		{
			_buyButton.interactable = false;
			if (_buyButtonGroup.alpha > 0) {
				argSeq.Join(_buyButtonGroup.DOFade(0, 0.2f));
			}
		}
		else
		{
			_buyButton.interactable = true;
			if (_buyButtonGroup.alpha < 1) {
				argSeq.Join(_buyButtonGroup.DOFade(1, 0.2f));

			}
			// The label shrinks, its text changes when the shrink completes, then it grows back in
			// a step appended after.
			if (buttonLabel!=_buyButtonText.text) {
				argSeq.Join(_buyButtonText.rectTransform.DOScale(Vector3.zero, 0.1f).SetEase(Ease.InBack).OnComplete(
					() => {
						_buyButtonText.text = buttonLabel;
					}));
				argSeq.Append(_buyButtonText.rectTransform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack));
			}
		}
	}

	public void openBookSequence(Sequence argSeq)
	{
		// The title starts transparent and fades in alongside the pieces.
		_title.color = new Color(1, 1, 1, 0);
		_title.text = string.Format(skinFormat, _chosenSkin.GetSkinName());
		if (_isLocked) {
			_title.text = string.Format(skinFormat, "???");
		}
		argSeq.AppendCallback(() => { _book.SetTrigger("Open"); AudioController.Play("PageFlip"); });
		argSeq.AppendInterval(0.45f);
		argSeq.AppendInterval(0.3f);
		foreach (var item in _pieceSprite)
		{
			// Each piece gets a random 0.2 to 0.3 second duration, and Pop plays as each one
			// starts.
			float time = Random.Range(0.2f, 0.3f);
			argSeq.Join(item.rectTransform.parent.DOScale(Vector3.one, time).SetEase(Ease.OutBack).
				OnStart(() => {DataManager.Instance.PlayAudio("Pop");})
				);
		}

		argSeq.Join(_title.DOFade(1, 0.3f));
	}

	public void checkButton()
	{
		// Kills earlier fades first; their OnKill handlers snap alpha to that fade's target, so an
		// interrupted fade still ends fully shown or hidden.
		DOTween.Kill(_nextButton.image);
		DOTween.Kill(_prevButton.image);

		SkinType NextSkin = _chosenSkin;
		SkinType PrevSkin = _chosenSkin;

		_nextButton.interactable = true;
		_prevButton.interactable = true;

		NextSkin += 1;
		PrevSkin -= 1;

		// Next is disabled when the following value would be SkinType.Last; Prev is disabled below
		// the first value, 0.
		if (NextSkin == SkinType.Last)
		{
			_nextButton.interactable = false;
		}
		if (PrevSkin < 0)
		{
			_prevButton.interactable = false;
		}
		if (!_nextButton.interactable){
			_nextButton.image.DOFade(0,0.3f).OnKill(()=> {_nextButton.image.color = new Color(1, 1, 1, 0); });
		}
		else if(_nextButton.image.color.a == 0)
		{
			// A fade-in starts only from fully hidden, so a button already visible is left alone.
			_nextButton.image.DOFade(1, 0.3f).OnKill(() => { _nextButton.image.color = new Color(1, 1, 1, 1); });
		}
		if (!_prevButton.interactable)
		{
			_prevButton.image.DOFade(0, 0.3f).OnKill(() => { _prevButton.image.color = new Color(1, 1, 1, 0); });
		}
		else if (_prevButton.image.color.a == 0)
		{
			_prevButton.image.DOFade(1, 0.3f).OnKill(() => { _prevButton.image.color = new Color(1, 1, 1, 1); });
		}
	}
	public void changeButton()
	{
		// Sets the same button state as previewSequence but directly, with no tweens.
		if (_chosenSkin == DataManager.Instance.Skin)
		{
			_buyButton.interactable = false;
			_buyButtonGroup.alpha = 0;
		}
		else
		{
			_buyButton.interactable = true;
			_buyButtonGroup.alpha = 1;

		}
		// Locked skins show the store price for their product ID; unlocked ones show the TXT0220
		// text.
		if (_isLocked) {
			string ID = IAPManager.Instance.GetID(_chosenSkin);
			_buyButtonText.text = IAPManager.Instance.GetPrice(ID);
		}
		else {
			_buyButtonText.text = DataManager.Instance.TextList["TXT0220"];
		}
	}
}
