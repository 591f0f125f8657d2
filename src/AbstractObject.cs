/*
 * Maps an object's local position onto the level's grid of rooms and stores the tile column, row,
 * room reference and that room's index. The position sets the tile coordinates, which then pick
 * the room, so the two updates must run in that order.
 */
using UnityEngine;

public class AbstractObject : MonoBehaviour
{
    [HideInInspector]
    public Room mRoomRef;
    [HideInInspector]
    public float mTileIndex;
    [HideInInspector]
    public Transform _transform;
    [HideInInspector]
    public int mTileX;
    [HideInInspector]
    public int mTileY;

    public void InitAbstract(float _TileIndex, Transform oTransform, int _tileX, int _tileY)
    {
        Debug.Log("Set Transform");
        this.mTileIndex = _TileIndex;
        this._transform = oTransform;
        this.mTileX = _tileX;
        this.mTileY = _tileY;

        // The tile arguments stored above are replaced at once by values worked out from the
        // position.
        this.UpdateTileXY_FromPosition();
        this.UpdateTileIndex_FromTileXY();
    }

    public virtual void UpdateTileData()
    {
        this.UpdateTileXY_FromPosition();
        this.UpdateTileIndex_FromTileXY();
    }

    public void UpdateTileXY_FromPosition()
    {
        // Floor rounds toward minus infinity: with a room size of 10, an x of 25 gives column 2
        // and an x of -3 gives -1.
        this.mTileX = (int)Mathf.Floor(this._transform.localPosition.x / Singleton<LevelBuilder>.Instance.mRoomSize);
        this.mTileY = (int)Mathf.Floor(this._transform.localPosition.z / Singleton<LevelBuilder>.Instance.mRoomSize);
    }

    public void UpdateTileIndex_FromTileXY()
    {
        this.mRoomRef = Singleton<LevelBuilder>.Instance.m_RoomRef[this.mTileX][this.mTileY];
        // An empty grid cell leaves the previous tile index in place.
        if (mRoomRef != null)
        {
            this.mTileIndex = this.mRoomRef.m_Index;
        }
    }
}
