/*
 * Holds a room's inspector-assigned random positions, tree positions, ground object and centre
 * tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomInfo : MonoBehaviour
{
    public List<Transform> oRandomPosList;
    public List<Transform> oRandomTreePosList;
    public GameObject oGround;
    public Transform oCenterTile;
}
