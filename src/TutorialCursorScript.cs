/*
 * Drives the tutorial's pointing cursor: each step comes from DataManager, the cursor sprite and
 * two tile highlights are animated toward it, and the step's description appears in a
 * BalloonManager balloon over the character involved. Awake must run first, since it creates the
 * highlight renderers. changeArrowDirection fades everything out and then shows the next step or
 * returns GameManager to normal mode. Every tween carries a string id so it can be killed by id,
 * which also ends any other DOTween tween sharing that id.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class TutorialCursorScript : MonoBehaviour {

	public Camera UICamera;
	public Camera ActiveCamera;
	public Sprite HighlightSprite;
	public Sprite[] _cursorSprites;

    public Transform UndoPos;
    public Transform RestartPos;
    private Character _currentCharacter;
    public MovementSequence CurrentMove { get; private set; }

	/// <summary>
	/// Index 0 marks the step's destination tile, index 1 its source; both start fully transparent.
	/// </summary>
	private SpriteRenderer[] highlights;
	private SpriteRenderer _sprite;
    private string _tutorialContent;
    private string _currentContent;
    private int _warningCount;
    /// <summary>
    /// Stays null for Undo, Restart and Info steps, so changeText cannot restart and closeBalloon
    /// cannot pause those loops.
    /// </summary>
    private Sequence arrowMovementSequence;
    private Sequence highlightSeq;
    /// <summary>
    /// Set false when a change starts and true once the step's balloon has finished, or at once
    /// when there is no text.
    /// </summary>
    public bool DoneChanging;
    /// <summary>
    /// During Info steps, false for the first half second, then true; clearing it stops the
    /// 10-second auto-advance.
    /// </summary>
    public bool canBeSkipped;


    // Use this for initialization
    void Awake () {
		_sprite = GetComponent<SpriteRenderer>();
		highlights = new SpriteRenderer[2];

        // GameObject.Find yields null if no object has this name, and .transform would then throw,
        // so the scene must contain it.
        Transform tilesContainer = GameObject.Find("Tiles Container").transform;
		for (int i = 0; i < 2; i++) {
			GameObject HighlightTile = new GameObject ("Highlights");
            HighlightTile.transform.parent = tilesContainer;
			HighlightTile.layer = 12;
			HighlightTile.transform.localScale = new Vector3 (6.385f, 6.385f, 1);
			HighlightTile.transform.eulerAngles = new Vector3 (90, 0, 0);
			highlights [i] = HighlightTile.AddComponent<SpriteRenderer> ();
			highlights [i].sprite = HighlightSprite;
			highlights [i].color = new Color (1, 1, 100f / 255, 0);
		}
	}

	void OnDestroy()
	{
		if (highlights[0] != null) {
			foreach (SpriteRenderer highlight in highlights) {
				Destroy (highlight.gameObject);
			}
		}
		highlights = null;
        DOTween.Kill("ChangeSequence");
        DOTween.Kill("TutorialFlashing");
        DOTween.Kill("TextWarning");
        DOTween.Kill("ArrowMove");
        DOTween.Kill("Highlight");
        DOTween.Kill("InfoSeq");
    }

	/// <summary>
	/// The parameter shadows the ActiveCamera field, so everything here, including the balloon
	/// calls, uses the camera passed in; changeArrowDirection passes the field.
	/// </summary>
	void showArrow(Camera ActiveCamera)
	{
        arrowMovementSequence = null;
        highlightSeq = null;
        CurrentMove = DataManager.Instance.GetNextMovementSequence();
        string description = CurrentMove.Description;

        // No character at the source leaves this null until the King fallback below.
        _currentCharacter = Character.GetCharacterAt(CurrentMove.from);
		if (CurrentMove.type == TutorialCommands.Move || CurrentMove.type == TutorialCommands.Tap)
		{
            Vector3 toTarget = Tile.GetTileAt(CurrentMove.to).transform.position;
            Vector3 fromTarget = Tile.GetTileAt(CurrentMove.from).transform.position;
            highlights[0].transform.position = toTarget + new Vector3(-0.025f, 0.252f, 0.011f);
            highlights[1].transform.position = fromTarget + new Vector3(-0.025f, 0.252f, 0.011f);
            // World position goes to screen through the game camera, back to world through the UI
            // camera, then into the UI camera's local space with depth 1.1.
            toTarget = ActiveCamera.WorldToScreenPoint(toTarget);
            fromTarget = ActiveCamera.WorldToScreenPoint(fromTarget);
            toTarget = UICamera.ScreenToWorldPoint(toTarget);
            fromTarget = UICamera.ScreenToWorldPoint(fromTarget);
			toTarget = UICamera.transform.InverseTransformPoint (toTarget);
            fromTarget = UICamera.transform.InverseTransformPoint(fromTarget);
            toTarget.z = 1.1f;
            fromTarget.z = 1.1f;

            transform.localPosition = fromTarget;

            if (CurrentMove.type == TutorialCommands.Move)
            {
                // One Move cycle: sprite 0 fades in over 0.5 s, sprite 1 glides source to
                // destination in 1.5 s, sprite 0 fades out in 0.5 s; Restart loops rewind to the
                // source every 2.5 s.
                arrowMovementSequence = DOTween.Sequence();
                arrowMovementSequence.SetId("ArrowMove");
                arrowMovementSequence.AppendCallback(() => { _sprite.sprite = _cursorSprites[0]; });
                arrowMovementSequence.Append(_sprite.DOFade(1, .5f));
                arrowMovementSequence.AppendCallback(() => { _sprite.sprite = _cursorSprites[1]; });
                arrowMovementSequence.Append(transform.DOLocalMove(toTarget, 1.5f).SetEase(Ease.InOutQuad));
                arrowMovementSequence.AppendCallback(() => { _sprite.sprite = _cursorSprites[0]; });
                arrowMovementSequence.Append(_sprite.DOFade(0, .5f));
                arrowMovementSequence.SetLoops(-1, LoopType.Restart);

                highlightSeq = DOTween.Sequence();
                highlightSeq.SetId("Highlight");
                // Both highlights fade in together over 0.5 s; the yoyo loop fades them back out,
                // so each pulse lasts 1 s.
                highlightSeq.Append(highlights[0].DOFade(1, .5f).SetEase(Ease.InOutFlash));
                highlightSeq.Join(highlights[1].DOFade(1, .5f).SetEase(Ease.InOutFlash));
                highlightSeq.SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                // A Tap fades the cursor in once and flips sprites every 0.2 s; the source
                // highlight is moved but stays transparent.
                _sprite.DOFade(1,.5f).SetEase(Ease.InOutFlash);
                arrowMovementSequence = DOTween.Sequence();
                arrowMovementSequence.SetId("ArrowMove");
                arrowMovementSequence.AppendCallback(() => { _sprite.sprite = _cursorSprites[0]; });
                arrowMovementSequence.AppendInterval(.2f);
                arrowMovementSequence.AppendCallback(() => { _sprite.sprite = _cursorSprites[1]; });
                arrowMovementSequence.AppendInterval(.2f);
                arrowMovementSequence.SetLoops(-1, LoopType.Restart);
                highlightSeq = DOTween.Sequence();
                highlightSeq.SetId("Highlight");
                highlightSeq.Append(highlights[0].DOFade(1, .5f).SetEase(Ease.InOutFlash));
                highlightSeq.SetLoops(-1, LoopType.Yoyo);
            }
		}
		else if (CurrentMove.type != TutorialCommands.Info)
		{
            TutorialCommands type = CurrentMove.type;
            // Undo and Restart put the cursor on their button; other types reaching this branch
            // keep the cursor's current position.
            if(type == TutorialCommands.Undo)
            {
                transform.position = UndoPos.position;
            }
            else if (type == TutorialCommands.Restart)
            {
                transform.position = RestartPos.position;
            }
            _sprite.DOFade(1, .5f).SetEase(Ease.InOutFlash);
            Sequence positionLoop = DOTween.Sequence();
            positionLoop.SetId("ArrowMove");
            positionLoop.AppendCallback(() => {
                if(type == TutorialCommands.Undo)
                {
                    transform.position = UndoPos.position;
                }
                else if (type == TutorialCommands.Restart)
                {
                    transform.position = RestartPos.position;
                }
                });
            positionLoop.SetLoops(-1, LoopType.Restart);
            Sequence spriteLoop = DOTween.Sequence();
            spriteLoop.SetId("ArrowMove");
            spriteLoop.AppendCallback(() => { _sprite.sprite = _cursorSprites[0]; });
            spriteLoop.AppendInterval(.2f);
            spriteLoop.AppendCallback(() => { _sprite.sprite = _cursorSprites[1]; });
            spriteLoop.AppendInterval(.2f);
            spriteLoop.SetLoops(-1, LoopType.Restart);

        }


		// If neither a source character nor a King exists, no balloon is shown and DoneChanging
		// stays false.
		if(_currentCharacter ==null)
		{
			_currentCharacter = Character.GetKing();
		}

		if (_currentCharacter != null) {
			_tutorialContent = description;
			if (_tutorialContent != string.Empty) {
				BalloonManager.Instance.popUpBalloon (ActiveCamera, _currentCharacter, _tutorialContent, false,()=>
                {
                    DoneChanging = true;
                });
			} else {
				BalloonManager.Instance.closePopUpBalloon (false);
                DoneChanging = true;
            }

            if (CurrentMove.type == TutorialCommands.Restart || CurrentMove.type == TutorialCommands.Undo)
            {
                return;
            }

            if (CurrentMove.type == TutorialCommands.Info)
            {
                canBeSkipped = false;

                // Info steps advance by themselves: after 0.5 s the step becomes skippable, and if
                // it still is 10 s later changeArrowDirection runs, which kills this sequence if
                // called earlier.
                Sequence showInfoSeq = DOTween.Sequence();
                showInfoSeq.SetId("InfoSeq");
                showInfoSeq.AppendInterval(.5f);
                showInfoSeq.AppendCallback(() =>
                {
                    canBeSkipped = true;
                });
                showInfoSeq.AppendInterval(10f);
                showInfoSeq.OnComplete(() =>
                {
                    if(canBeSkipped)
                    {
                        changeArrowDirection();

                    }

                });
            }
            
		}
	}

    public void changeArrowDirection()
    {
		// Unity's overloaded equality makes a destroyed component compare equal to null, so late
		// tween callbacks do nothing here.
		if (this != null)
		{
            DoneChanging = false;
            if (canBeSkipped)
            {
                canBeSkipped = false;
            }


            DOTween.Kill("ChangeSequence");
            DOTween.Kill("ArrowMove");
            DOTween.Kill("Highlight");
            DOTween.Kill("TextWarning");
            DOTween.Kill("InfoSeq");

            Sequence ChangeSequence = DOTween.Sequence();
            ChangeSequence.SetId("ChangeSequence");
            // Only visible parts fade, over 1 s, highlights joined alongside; with nothing visible
            // the callback runs without a fade.
            if (_sprite.color.a > 0)
                ChangeSequence.Append(_sprite.DOFade(0, 1));
            if (highlights[0].color.a > 0)
            {
                foreach (SpriteRenderer highlight in highlights)
                {
                    ChangeSequence.Join(highlight.DOFade(0, 1));
                }
            }
			ChangeSequence.AppendCallback(() => {

                // IsInTutorial decides whether to show the next step or hand back to normal play
                // and reset the warning count.
                if (DataManager.Instance.IsInTutorial)
                {
                    showArrow(ActiveCamera);
                }
                else
                {
                    GameManager.Instance.RevertToNormalMode();
					_warningCount = 0;
                }
			});
		}
	}

	public void changeText(string argContent, bool argBypass = false){

		// Runs only while a balloon is up unless argBypass is set; the killed TextWarning is
		// replaced, so a new warning restarts the one-second timer.
		if (BalloonManager.Instance.IsShowingUp || argBypass) {

            if (arrowMovementSequence != null && !arrowMovementSequence.IsPlaying())
            {
                arrowMovementSequence.Restart();
            }

            DOTween.Kill("TextWarning");
            Sequence textWarning = DOTween.Sequence();
            textWarning.SetId("TextWarning");
            textWarning.AppendCallback(() =>
            {
               if (_currentContent != argContent)
                {
                    _currentContent = argContent;
                    BalloonManager.Instance.popUpBalloon(ActiveCamera, _currentCharacter, _currentContent);
                }
            });
            textWarning.AppendInterval(1);
            textWarning.AppendCallback(() =>
           {
               // Clearing the remembered warning lets the same text pop again next time; the step
               // text then returns, or the balloon closes if the step has none.
               _currentContent = null;
               if (_tutorialContent != string.Empty)
               {
                   BalloonManager.Instance.popUpBalloon(ActiveCamera, _currentCharacter, _tutorialContent);
               }
               else
               {
                   BalloonManager.Instance.closePopUpBalloon(false);
               }
           });
		}

	}

    /// <summary>
    /// Hides the balloon and fades the cursor out in 0.2 s; the tile highlight loop keeps running,
    /// and changeText can restart the paused cursor loop.
    /// </summary>
    public void closeBalloon()
    {
        _currentContent = null;
        BalloonManager.Instance.closePopUpBalloon(false);
        if(arrowMovementSequence != null)arrowMovementSequence.Pause();
        _sprite.DOFade(0, 0.2f);
    }
}
