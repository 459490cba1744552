/*
 * Awake records each wall's starting local position as its off-side spot. OnEnable and OnDisable
 * keep the static set to enabled walls, and SetSideOnAll sends matching walls to onSidePosition
 * and all others back.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveWall : MonoBehaviour {
    public static HashSet<MoveWall> walls = new HashSet<MoveWall>();

    public Sides side;
    public Vector3 onSidePosition;
    private Vector3 offSidePosition;

    private void Awake() {
        offSidePosition = transform.localPosition;
    }

    private void OnEnable() {
        walls.Add(this);
    }

    private void OnDisable() {
        walls.Remove(this);
    }

    public static void SetSideOnAll(Sides side) {
        foreach (MoveWall wall in walls) {
            wall.transform.localPosition = wall.side == side ? wall.onSidePosition : wall.offSidePosition;
        }
    }
}
