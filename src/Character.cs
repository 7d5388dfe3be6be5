/*
 * Base class for board pieces. Each piece keeps a logical tile coordinate that drives its world
 * position, and picks its sprite from a shared list by color and piece type. While animation is
 * enabled it runs a squash-and-stretch idle tween after a random delay. Static helpers scan
 * GameManager.Instance.CharaList to find the piece on a tile, the king or the mode's key piece,
 * and to toggle animation for every piece. Subclasses call base.Awake first, because it resets the
 * movement check to the default, then set CharacterType and the GetAvailableTiles and
 * CheckMovementEligibility delegates.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Character : MonoBehaviour {
	public SpriteRenderer Sprite;
	private Vector2 _tilePosition; // We don't move the transform, we move the tile position

	public List<Tile> AvailableTiles;
	public CharacterTypes CharacterType;
	public ColorTypes ColorType;
	public Sequence CharSequence;

	public int IsCooldown;
	public int ColorStartIndex;
	public bool CanAnimate;

	public CheckMovement CheckMovementEligibility;
	public GetTile GetAvailableTiles;

	// Every time the tilePosition changes, we will also modify the
	// transform of the game object to match it.
	public virtual Vector2 TilePosition {
		get {
			return _tilePosition;
		}
		set {
			_tilePosition = value;
			// Tile x maps to world x and tile y maps to world z, at a fixed height of 0.3 and
			// shifted 0.4 toward negative z; tile (2,5) gives world (2, 0.3, 4.6).
			transform.position = new Vector3(_tilePosition.x, 0.3f, _tilePosition.y - 0.4f);
		}
	}

	/// <summary>
	/// Updates the logical tile without moving the transform, so the piece stays where it is drawn.
	/// </summary>
	public void changeOnlyTileValue(Vector2 argTilePosition) {
		_tilePosition = argTilePosition;
	}

	// 현재 타일 위치에 무언가 있는지 reuturn
	public static Character GetCharacterAt(Vector2 argTilePosition) {
		// Returns the first piece in list order whose tile equals the argument, or null when none
		// matches.
		Character result = null;

		foreach(var chara in GameManager.Instance.CharaList) {
			if(chara.TilePosition == argTilePosition) {
				result = chara;
				break;
			}
		}
		return result;
	}

	public static Character GetKing() {
		foreach(var chara in GameManager.Instance.CharaList) {
			if(chara.CharacterType == CharacterTypes.King) {
				return chara;
			}
		}
		return null;
	}

	public static Character GetKeyCharacter() {
		var keyCharacter = CharacterTypes.King;
		// 인터벌에서는 킹이 키말이 아님 폰이 키
		if(GameManager.Instance.CurrentMode == Modes.PawnsJourneyL || GameManager.Instance.CurrentMode == Modes.PawnsJourneyS) {
			keyCharacter = CharacterTypes.Pawn;
		}

		// Returns null when no piece of the chosen type is in the list.
		foreach(var chara in GameManager.Instance.CharaList) {
			if(chara.CharacterType == keyCharacter) {
				return chara;
			}
		}
		return null;
	}

	public static void EnableAllAnimation() {
        foreach(var chara in GameManager.Instance.CharaList) {
            chara.EnableAnimation();
        }
    }
    public static void DisableAllAnimation() {
        foreach(var chara in GameManager.Instance.CharaList) {
            chara.DisableAnimation();
        }
    }

    protected virtual void Awake() {
		// Takes the first SpriteRenderer found on this object or its children, and throws if there
		// is none.
		Sprite = GetComponentsInChildren<SpriteRenderer>()[0];
		IsCooldown = 0;
		CanAnimate = false;
		CheckMovementEligibility = TileUtility.DefaultCheckMovement;
		CharSequence = DOTween.Sequence();
	}

	protected virtual void Update() {
		// A new idle sequence starts only after the previous one has finished or been killed, so
		// at most one runs per piece.
		if(CanAnimate && CharSequence.IsPlaying() == false) {
			CharSequence = DOTween.Sequence();
			// Waits a random 4 to 20 seconds (4000 to 20000 ms, since the int Range upper bound is
			// exclusive), then squashes the scale and restores it.
			CharSequence.AppendInterval(Random.Range(4000,20001) * 0.001f)
				.Append(transform.DOScale(new Vector3(0.5f,0.8f,1),0.2f).SetEase(Ease.InBack))
				.Append(transform.DOScale(new Vector3(0.7f,0.7f,1),0.2f).SetEase(Ease.OutBack))
				.OnComplete(() => {
					// Guards against the tween completing after the piece was destroyed.
					if(this != null)
						transform.localScale = new Vector3(0.7f,0.7f,1);
				});
		}
	}

	public virtual void DisableAnimation() {
		CanAnimate = false;
		if(CharSequence.IsPlaying() == true) {
			// Kill(true) completes the tween first, so its OnComplete resets the scale to 0.7.
			CharSequence.Kill(true);
		}
	}

	public virtual void EnableAnimation() {
		CanAnimate = true;
	}

	/// <summary>
	/// Restores a saved state. With IsSearch true, only the cooldown, color and raw tile change,
	/// and the sprite, transform and name are left untouched.
	/// </summary>
	public void doUndo(float argX,float argY,ColorTypes argColor,int argCool,bool IsSearch = false)
	{
		IsCooldown = argCool;
		ColorType = argColor;
		if(IsSearch == false) {
			ChangeSprite(argColor);
			TilePosition = new Vector2(argX,argY);
			transform.localScale = new Vector3(0.7f,0.7f,1);
			// The name is built from the color (omitted for None), the type and, outside stage 0,
			// the tile coordinate.
			if(argColor != ColorTypes.None)
				name = argColor.ToString() + " ";
			else
				name = string.Empty;
			name +=	CharacterType.ToString();
			if(DataManager.Instance.CurrentStage != 0){
				name += " " + TilePosition;
			}
		}
		else {
			_tilePosition = new Vector2(argX,argY);
		}
	}
	public virtual void InitializePiece(ColorTypes argColor) {
		IsCooldown = 0;
		ColorType = argColor;
		ChangeSprite(argColor);
	}

	public virtual void ChangeSprite(ColorTypes argColor) {
		// Outside the pawn journey modes, None and White use offset 0 and any other color uses
		// offset 10. In those modes the pawn gets 0 and every other piece gets 10. The color is
		// read from the ColorType field, so callers assign it first.
		if(GameManager.Instance.CurrentMode != Modes.PawnsJourneyL && GameManager.Instance.CurrentMode != Modes.PawnsJourneyS) {
			if(ColorType == ColorTypes.None || ColorType == ColorTypes.White) {
				ColorStartIndex = 0;
			}
			else {
				ColorStartIndex = 10;
			}
		}
		else {
				if(CharacterType == CharacterTypes.Pawn) {
					ColorStartIndex = 0;
				}
				else {
					ColorStartIndex = 10;
				}
		}
		// The index is the offset plus the type's enum value; with offset 10 and a type value of 3
		// it reads entry 13.
		Sprite.sprite = DataManager.Instance.SpriteList[ColorStartIndex + (int)CharacterType];
	}
	// 현재 캐릭터 성격 체크
	public virtual void TrueEvent(Character argTarget,Sequence argSequence = null){ }
	/// <summary>
	/// These hooks do nothing here; CharacterPawn overrides TrueEvent.
	/// </summary>
	public virtual void FalseEvent(){ }
}
