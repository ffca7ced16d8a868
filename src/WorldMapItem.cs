/*
 * Represents one object placed on the world-map grid: its type, grid cell, offset within the tile,
 * and claimed flag. The claimed flag and the offset are saved and loaded through the Serializing
 * callbacks, and setting IsClaimed saves straight away. UpdateTransform parents the object to the
 * grid and places it from its cell plus the offset. A click opens the object's overlay through the
 * click manager and flashes its scale.
 */
using System.Collections.Generic;

using UnityEngine;

using Engine;
using IXBERO.Core;

[RequireComponent(typeof(Serializing), typeof(Clickable))]
public class WorldMapItem : MonoBehaviour
{
    [SelfReference]
    public Serializing serializing;
    [SelfReference]
    public Clickable clickable;

    public ItemType itemType;
    
    bool _isClaimed = false;
    
    public GridIndex gridIndex { get; set; }
    public Vector2 RelativeTileOffset { get; set; }
    public WorldMapInterfaceController WorldMap { get; set; }

    public bool IsClaimed
    {
        get
        {
            return _isClaimed;
        }
        set
        {
            _isClaimed = value;
            // Every assignment writes the save, even when the value does not change.
            serializing.Serialize();
        }
    }

    public delegate void ItemChangedEventHandler(WorldMapItem worldmapitem);
    
    public ItemChangedEventHandler ItemChangedEvent;

    public enum ItemType
    {
        Opponent,
        Self,
		Empire,
		Obstruction
    }

    #region Monobehaviour

    protected virtual void Awake()
    {

    }

    protected virtual void Start()
    {
        clickable.OnClickEvent += ClickHandler;
    }

    protected virtual void OnDestroy()
    {
        clickable.OnClickEvent -= ClickHandler;
    }

    #endregion

    #region Serialization

    private void OnSerialize(Dictionary<string, object> dict)
    {
        dict["isClaimed"] = IsClaimed;
        dict["relativeOffsetX"] = RelativeTileOffset.x;
        dict["relativeOffsetY"] = RelativeTileOffset.y;
    }

    private void OnDeserialize(Dictionary<string, object> dict)
    {
        // A missing key reads as not claimed.
        _isClaimed = dict.ContainsKey("isClaimed") && (bool)dict["isClaimed"];

        // The offset is overwritten only when both keys are present; otherwise the current value
        // is kept.
        if (dict.ContainsKey("relativeOffsetX") && dict.ContainsKey("relativeOffsetY")) {
            RelativeTileOffset = new Vector2((float)dict["relativeOffsetX"], (float)dict["relativeOffsetY"]);
        }
    }
    #endregion


    #region Property manipulation

    public void UpdateTransform(WorldMapGrid grid)
    {
        // calculate the offset on the grid
        var position = grid.GetPositionFor(gridIndex);
        // The offset is measured in tiles. Example: an offset of 0.5 with an element size of 64
        // adds 32.
        position.x += RelativeTileOffset.x * grid.elementSize.x;
        position.y += RelativeTileOffset.y * grid.elementSize.y;

        // Depth is taken after the offset is applied, so it follows the final position.
        var worldposZ = grid.GetZForPosition(position);

        // set the transform
        this.transform.parent = grid.transform;
        this.transform.localPosition = new Vector3(position.x, position.y, worldposZ);
    }

    public void FireItemChangedEvent()
    {
        if (ItemChangedEvent != null)
        {
            ItemChangedEvent(this);
        }
    }

    #endregion

    #region Clickable
    private void ClickHandler(GameObject go)
    {
        OverlayController olController = this.GetComponent<OverlayController>();
        // Not every item has an overlay; the scale flash below happens either way.
        if (olController != null)
        {
            SingletonMonobehaviour<UnusEtSemiClickManager>.Instance.OnClick(olController);
        }

        TweenHelper.FlashScale(go, 1.1f, 0.25f, UITweener.Method.EaseOut);
    }
    #endregion
}
