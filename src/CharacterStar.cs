/*
 * Star piece that never moves: its movement check always returns false, its tile search returns
 * null, and it keeps a fixed star sprite. While animation is enabled it loops a squash idle tween
 * with id IdleStar. After a random 4 to 10 second wait it kills that loop and plays a jump with a
 * full spin and particles, then settles back; once that sequence ends, Update starts the next
 * round. DisableAnimation stops the idle loop, the glow and the jump.
 */
using System;
using DG.Tweening;
using UnityEngine;

//=================================================================
//StartOn2023:폰전용 별 코드
//=================================================================
public class CharacterStar : Character {
    public float JumpHeight;
    public float BaseHeight;
    [SerializeField] private ParticleSystem _starGlow;
    [SerializeField] private ParticleSystem _starSpin;

    protected override void Awake() {
        base.Awake();

        CheckMovementEligibility = (argTarget, argFrom) => {
            return false;
        };
        GetAvailableTiles = (argFrom) => {
            return null;
        };
        CharacterType = CharacterTypes.Star;
    }

    /// <summary>
    /// Does not call the base, so IsCooldown is left as it is. It resets the sprite height and
    /// rotation that the jump changes.
    /// </summary>
    public override void InitializePiece(ColorTypes argColor) {
        ColorType = argColor;
        Sprite.sprite = DataManager.Instance.StarSprite;
        if(_starSpin.isPlaying) {
            _starSpin.Stop();
            _starSpin.gameObject.SetActive(false);
        }
        Sprite.transform.localPosition = new Vector3(0, BaseHeight, 0);
        Sprite.transform.localEulerAngles = Vector3.zero;
    }

    public override void EnableAnimation() {
        base.EnableAnimation();
        if(_starGlow.isStopped) {
            _starGlow.gameObject.SetActive(true);
            _starGlow.Play();
        }
    }

    /// <summary>
    /// Left empty so that doUndo keeps the star sprite instead of an indexed piece sprite.
    /// </summary>
    public override void ChangeSprite(ColorTypes argColor) {
    }

    protected override void Update() {
        if(CanAnimate && CharSequence.IsPlaying() == false) {
            // The idle loop starts first, and the sequence below kills it before jumping.
            StartIdleAnimation();
            CharSequence = DOTween.Sequence();
            // A random int in [4000, 10001) ms gives a wait of 4 to 10 seconds.
            CharSequence.AppendInterval(UnityEngine.Random.Range(4000,10001) * 0.001f)
            .AppendCallback(() => {
                DOTween.Kill("IdleStar",true);
            })
            .Append(transform.DOScale(new Vector3(0.5f,0.8f,1),0.12f).SetEase(Ease.OutQuad))
            // start animation
            .Join(Sprite.transform.DOLocalMoveY(JumpHeight,0.12f).SetEase(Ease.OutSine).OnStart(() => {
                if(_starSpin != null) {
                    _starSpin.gameObject.SetActive(true);
                    _starSpin.Play();
                }
            }))
            .Append(transform.DOScale(new Vector3(0.7f,0.7f,1),0.12f).SetEase(Ease.OutBounce))
            .Append(DOTween.To(() => 0f, x => Sprite.transform.localEulerAngles = new Vector3(0,0,x), 360, 1.5f).SetEase(Ease.OutBack).OnComplete(() => {
                if(_starSpin != null) {
                    _starSpin.Stop();
                }
            }))
            // end animation
            .Append(Sprite.transform.DOLocalMoveY(BaseHeight,0.12f).SetEase(Ease.InSine))
            .Append(transform.DOScale(new Vector3(0.8f,0.4f,1),0.12f).SetEase(Ease.OutBack))
            .Append(transform.DOScale(new Vector3(0.7f,0.7f,1),0.12f).SetEase(Ease.OutBack))
            .OnComplete(() => {
                // Restores scale, height and rotation so the star is left in its rest pose.
                if(this != null) {
                    _starSpin.Stop();
                    _starSpin.gameObject.SetActive(false);
                    this.transform.localScale = new Vector3(0.7f,0.7f,1);
                    Sprite.transform.localPosition = new Vector3(0, BaseHeight, 0);
                    Sprite.transform.localEulerAngles = Vector3.zero;
                }
            });
        }
    }

    public override void DisableAnimation() {
        // Kills the idle loop first. If the jump sequence is playing, base.DisableAnimation then
        // completes it, and its OnComplete resets the pose.
        DOTween.Kill("IdleStar",true);
        _starGlow.Stop();
        _starGlow.gameObject.SetActive(false);
        base.DisableAnimation();
    }

    private void StartIdleAnimation() {
        Sequence sequence = DOTween.Sequence();
        sequence.SetId("IdleStar");
        sequence.AppendInterval(0.1f);
        sequence.Append(transform.DOScale(new Vector3(0.5f,0.8f,1),0.4f).SetEase(Ease.InBack))
        .Append(transform.DOScale(new Vector3(0.7f,0.7f,1),0.4f).SetEase(Ease.OutBack))
        .SetLoops(-1,LoopType.Restart)
        .OnComplete(() => {
            if(this != null)
                this.transform.localScale = new Vector3(0.7f,0.7f,1);
        });
    }
}
