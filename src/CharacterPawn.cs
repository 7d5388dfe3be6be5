/*
 * Pawn piece that can take on another piece's movement. Its PawnType selects which TileUtility
 * search GetAvailableTiles uses, and Normal uses the king search. TrueEvent switches the pawn to a
 * target's kind and, when given a sequence, queues a scale-out, sprite-swap, scale-in
 * transformation with sound and particles. DoUndoForPawn restores a saved job and kills those
 * tweens by id. Job sprites are read at 5 + ColorStartIndex + the PawnTypes value.
 */
using DG.Tweening;
using UnityEngine;

//=================================================================
//StartOn2023:폰 기물 코드
//=================================================================
public class CharacterPawn: Character
{
    public PawnTypes PawnType;
    [SerializeField] private ParticleSystem _glowParticle;
    [SerializeField] private ParticleSystem _transformParticle;

    protected override void Awake()
    {
        base.Awake();

        CharacterType = CharacterTypes.Pawn;
        PawnType = PawnTypes.Normal;
        CheckMovementEligibility = TileUtility.PawnCheckMovement;
        GetAvailableTiles = TileUtility.GetKingTiles;
    }

    public override void InitializePiece(ColorTypes argColor) {
        base.InitializePiece(argColor);
        // Resets the job so a reused pawn starts as Normal again.
        changeJob(PawnTypes.Normal);
    }

    public void changeJob(PawnTypes argType) {
        PawnType = argType;
        // PawnTypes values without a case here, such as None, leave GetAvailableTiles unchanged.
        switch(PawnType) {
            case PawnTypes.Bishop:
                GetAvailableTiles = TileUtility.GetBishopTiles;
                break;
            case PawnTypes.Knight:
                GetAvailableTiles = TileUtility.GetKnightTiles;
                break;
            case PawnTypes.Rook:
                GetAvailableTiles = TileUtility.GetRookTiles;
                break;
            case PawnTypes.Queen:
                GetAvailableTiles = TileUtility.GetQueenTiles;
                break;
            case PawnTypes.Normal:
                GetAvailableTiles = TileUtility.GetKingTiles;
                break;
        }
    }

    public void DoUndoForPawn(float argX,float argY,ColorTypes argColor,int argCool,PawnTypes argPawn,bool isSearch=false) {
        // The job is set before doUndo, so the tile search matches the restored state even in
        // search mode.
        changeJob(argPawn);
        doUndo(argX,argY,argColor,argCool,isSearch);
        if(isSearch == false) {
            // Stops any running transformation and particle tween without completing them, then
            // restores the sprite scale that the transformation shrinks.
            DOTween.Kill("Henshin",false);
            DOTween.Kill("Particle",false);
            Sprite.transform.localScale = Vector3.one;
            // Replaces the plain pawn sprite set by doUndo's ChangeSprite with the job sprite.
            Sprite.sprite = DataManager.Instance.SpriteList[5 + ColorStartIndex + (int)argPawn];
        }
    }

    public override void EnableAnimation() {
        base.EnableAnimation();
        // Starts the glow only if it is stopped, so repeated enables do not restart it.
        if(_glowParticle.isStopped) {
            _glowParticle.Play();
        }
    }

    public override void TrueEvent(Character argTarget,Sequence argSequence=null) {
        base.TrueEvent(argTarget,argSequence);
        // Casts the target's CharacterTypes value directly to PawnTypes, so the two enums must
        // share numbering. Star targets, targets that map to None and targets matching the current
        // job are ignored.
        var targetType = (PawnTypes)argTarget.CharacterType;
        if(PawnType != targetType && argTarget.CharacterType != CharacterTypes.Star && targetType != PawnTypes.None) {
            // The job changes at once; only the visuals wait for the sequence.
            changeJob(targetType);
            if(argSequence != null) {
                // Queued as a callback so it starts when the caller's sequence reaches this point,
                // and runs as its own tween with id Henshin.
                argSequence.AppendCallback(() => {
                    Sequence henshinSequence = DOTween.Sequence();
                    henshinSequence.SetId("Henshin")
                        .AppendCallback(() => {
                        DataManager.Instance.PlayAudio("Shine");
                             _transformParticle.gameObject.SetActive(true);
                             _transformParticle.Play();
                        })
                        .Append(Sprite.transform.DOScale(Vector3.zero,0.3f).SetEase(Ease.InOutQuint))
                        .AppendCallback(() => {
                            Sprite.sprite = DataManager.Instance.SpriteList[5 + ColorStartIndex + (int)targetType];
                        })
                        .Append(Sprite.transform.DOScale(Vector3.one,0.5f).SetEase(Ease.InOutQuint))
                        .OnComplete(() => {
                            Sprite.sprite = DataManager.Instance.SpriteList[5 + ColorStartIndex + (int)targetType];
                            DOTween.Kill("Particle",false);
                        });
                });
                // The caller's sequence waits 0.8 seconds, the sum of the 0.3 and 0.5 second scale
                // tweens, before hiding the particle.
                argSequence.AppendInterval(0.8f);
                argSequence.AppendCallback(() => {
                    if(_transformParticle.gameObject.activeInHierarchy) {
                        _transformParticle.Stop();
                        _transformParticle.gameObject.SetActive(false);
                    }
                });
            }
            else
                Sprite.sprite = DataManager.Instance.SpriteList[5 + ColorStartIndex + (int)targetType];
        }
    }
}
