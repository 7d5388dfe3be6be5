/*
 * One entry in a skin list: setters push a sprite, a title and a locked state into the UI, and
 * AddListener binds a click handler that receives this entry's skin.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public partial class SkinButtonParameter : MonoBehaviour
{
	[SerializeField]
	private Button _button;
	[SerializeField]
	private Image _sprite;
	[SerializeField]
	private Image _lock;
	[SerializeField]
	private TextMeshProUGUI _title;
	private bool _isLocked;
	public Sprite Sprite { set { _sprite.sprite = value; _sprite.SetNativeSize(); } }

	public string Title { set { _title.text = value; } }

	public bool IsLocked {
		get { return _isLocked; }
		// Locked entries show the lock icon and tint the sprite solid black; unlocked ones hide
		// the lock and restore an untinted white.
		set {
			if (value) {
				_lock.gameObject.SetActive(true);
				_sprite.color = Color.black;
			}
			else {
				_lock.gameObject.SetActive(false);
				_sprite.color = Color.white;
			}
			_isLocked = value;
		}
	}

	public void AddListener(ButtonEvent argEvent, SkinType argSkin)
	{
		_button.onClick.AddListener(()=> { argEvent(argSkin); });
	}
	public delegate void ButtonEvent(SkinType argSkin);
}
