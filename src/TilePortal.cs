using UnityEngine;
using DG.Tweening;

public class TilePortal : Tile
{
    [SerializeField]
    private SpriteRenderer _portal;

    [SerializeField]
    private Vector2 _portalPairPosition;

    [SerializeField]
    private float _portalRotationSpeed;

    private int _portalIndex;
    private static Color32[] _portalColor =
    {
        new Color32(0x00, 0x00, 0xFF, 0xFF),
        new Color32(0xFF, 0x00, 0xFF, 0xFF),
        new Color32(0xFF, 0xFF, 0x00, 0xFF),
        new Color32(0x00, 0xFF, 0xFF, 0xFF),
        new Color32(0xFF, 0xFF, 0xFF, 0xFF),
    };

    protected override void Awake()
    {
        base.Awake();
        tileType = TileType.Portal;
    }

    /// <summary>
    /// For portal moving
    /// </summary>
    protected override void Update()
    {
        _portal.transform.eulerAngles = _portal.transform.eulerAngles + new Vector3(0, 0, _portalRotationSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Same like the above but modify the character
    /// </summary>
    public override void ExecuteTileEffect(Sequence argSeq, Character argOccupier)
    {
        argOccupier.changeOnlyTileValue(_portalPairPosition);
        argSeq.Append(argOccupier.Sprite.transform.DOScale(Vector3.zero, 0.1f).SetEase(Ease.InBack));

        argSeq.AppendCallback(() => {
            argOccupier.TilePosition = _portalPairPosition;
        });
        argSeq.Append(argOccupier.Sprite.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack));
    }

    /// <summary>
    /// Excute the tile value for hint purposes
    /// </summary>
    public override void ExecuteTileEffectOnHint(Character argOccupier)
    {
        argOccupier.changeOnlyTileValue(_portalPairPosition);
    }

    /// <summary>
    /// Setup or initialize the portal
    /// </summary>
    public void InitializePortal(int argPortalIndex, Vector2 argPair, Tile argPredecessorTile)
    {
        _portalIndex = argPortalIndex;

        _portalPairPosition = argPair;

        _meshRenderer.material = argPredecessorTile.Mesh.material;

        if(argPortalIndex != 0)
        { 
            _portal.sprite = DataManager.Instance.PortalList[_portalIndex - 1];
            _portal.color = Color.white;
        }
        else
        {
            _portal.color = new Color32(0x80, 0x80, 0x80, 0x80);
            _portalPairPosition = new Vector2(-1, -1);
        }
    }

    /// <summary>
    /// Mark the portal, whether it have a pair or not
    /// </summary>
    public bool HavePair()
    {
        if(_portalPairPosition.x == -1)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Get the pair position of the portal
    /// </summary>
    public Vector2 GetPair()
    {
        return _portalPairPosition;
    }

    /// <summary>
    /// Get the index of the portal
    /// </summary>
    public int GetIndex()
    {
        return _portalIndex;
    }

    /// <summary>
    /// Set the index, secured from the negative number
    /// </summary>
    public void SetIndex(int argIndex)
    {
        _portalIndex = argIndex;
        if (_portalIndex > 5)
        {
            _portalIndex = 5;
        }
        if (_portalIndex < 0)
        {
            _portalIndex = 0;
        }
        if (_portalIndex != 0)
        {
            _portal.sprite = DataManager.Instance.PortalList[_portalIndex - 1];
            _portal.color = Color.white;
        }
        else
        {
            _portal.sprite = DataManager.Instance.PortalList[0];
            _portal.color = new Color32(0x80, 0x80, 0x80, 0x80);
            _portalPairPosition = new Vector2(-1, -1);
        }
    }
}
