using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A looping dot loader. Each pass moves the dots one slot further, then rotates the slot
/// positions.
/// </summary>
public class LoadingBulletScript : MonoBehaviour {
	[SerializeField]
	private List<Transform> _ball;
	[SerializeField]
	private List<Transform> _ballPos;

	private void Awake () {
		StartAnimation ();
	}

	private void OnEnable () {
		// Slot positions are copied first, so every dot snaps to the slot with its index.
		List<Vector3> slotPositions = new List<Vector3> ();
		foreach (Transform pos in _ballPos) {
			slotPositions.Add (pos.position);
		}
		for (int i = 0; i < _ball.Count; i++) {
			_ball[i].position = slotPositions[i];
		}
		StartAnimation ();
	}

	public void StartAnimation () {
		DOTween.Kill (this);
		Sequence seq = DOTween.Sequence ();
		seq.SetId (this);
		// The last iteration adds a callback that shifts every slot one place along, the first
		// slot going last. The earlier ones move dots 0 to j toward the next slot, one step after
		// another.
		for (int j = 0; j < _ball.Count + 1; j++) {
			if (j == _ball.Count) {
				seq.AppendCallback (() => {
					Vector3 tempPos = _ballPos[0].position;
					for (int i = _ballPos.Count - 1; i >= 0; i--) {
						Vector3 pos = _ballPos[i].position;
						_ballPos[i].position = tempPos;
						tempPos = pos;
					}
				});
			} else {
				int movingCount = Mathf.Clamp (j + 1, 0, _ball.Count);
				for (int i = 0; i < movingCount; i++) {
					// _ballPos needs one more entry than _ball, since dot i moves to slot i + 1. A
					// step's first move starts after the step before; the others join it.
					Tween move = _ball[i].DOMove (_ballPos[i + 1].position, 0.2f);
					if (i == 0) {
						seq.Append (move);
					} else {
						seq.Join (move);
					}
				}
			}
		}
		seq.SetLoops (-1);
	}

	public void StopAnimation () {
		DOTween.Kill (this);
	}

	public bool IsTweening () {
		if (DOTween.IsTweening (this)) {
			return true;
		} else {
			return false;
		}
	}
}
