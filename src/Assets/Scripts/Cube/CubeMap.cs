/*
 * Rotates the world cube in 90-degree steps and tracks which face is current. SetRotation starts a
 * curve-driven slerp that Update advances, and it refuses new requests until the slerp ends.
 * SetSide tells every Edge and MoveWall which face is now current. The six side nodes are parented
 * to the cube at Start so they turn with it, and Convert uses them to map a point from one face's
 * frame to another's.
 */
using UnityEngine;
using System;

public class CubeMap : MonoBehaviour {
    [Serializable]
    private class SideHolder {
        public Transform up;
        public Transform down;
        public Transform left;
        public Transform right;
        public Transform front;
        public Transform back;
        
        
        public void ParentUnder(Transform transform) {
            left.parent = transform;
            right.parent = transform;
            up.parent = transform;
            down.parent = transform;
            front.parent = transform;
            back.parent = transform;
        }
    }

    public static CubeMap instance { get; private set; }
    private ModelHolder model;
    private BoxCollider box;

    public AnimationCurve blendCurve;
    private bool isRotating = false;
    private float blendTime;
    public float blendDuration;
    private Quaternion fromRot;
    private Quaternion toRot;
    private Vector3 currentDirection;
    private Vector3 toDirection;

    
    private Sides currentSide;

    [SerializeField]
    private SideHolder sides;
    public float worldSize = 14;

    private void OnEnable() {
        model = GetComponent<ModelHolder>();
        box = GetComponent<BoxCollider>();

        if (instance == null) {
            instance = this;
        }
    }

    private void Start() {
        sides.ParentUnder(transform);
        SetSide(Sides.up);
    }

    private void OnDisable() {
        if (instance == this) {
            instance = null;
        }
    }

    #region Public API


    /// <summary>
    /// Ignored while a rotation is running, so edge triggers and keys pressed during a turn are
    /// dropped.
    /// </summary>
    public void SetRotation(Vector2 direction) {
        if (isRotating) return;

        AudioManager.PlaySound("RotateWorld");

        isRotating = true;

        blendTime = 0;

        fromRot = transform.localRotation;
        Vector3 euler = new Vector3(direction.x, 0, direction.y);
        // Pre-multiplying rotates about the cube's parent axes rather than its own: direction (1,
        // 0) turns 90 degrees about X, and (0, -1) turns -90 degrees about Z.
        toRot = Quaternion.Euler(euler * 90) * fromRot;
    }

    public bool IsRotating() {
        return isRotating;
    }

    #endregion

    private void Update() {
        DebugInput();

        if (isRotating) {
            blendTime += Time.deltaTime;

            float val = blendCurve.Evaluate(blendTime / blendDuration);
            // The rotation ends only when the curve returns 1 or more, so the curve has to reach
            // 1; clamping makes the final slerp land exactly on toRot.
            if (val >= 1) {
                val = 1;
                isRotating = false;
            }

            transform.localRotation = Quaternion.Slerp(fromRot, toRot, val);
        }
    }

    private void DebugInput() {
        // Numpad 4, 2, 6 and 8, as mapped in Inputs.
        if (Inputs.rotationLeft.press) {
            SetRotation(new Vector2(1, 0));
        }
        if (Inputs.rotationDown.press) {
            SetRotation(new Vector2(0, 1));
        }
        if (Inputs.rotationRight.press) {
            SetRotation(new Vector2(-1, 0));
        }
        if (Inputs.rotationUp.press) {
            SetRotation(new Vector2(0, -1));
        }
    }

    public static Vector3 Convert(Vector3 pos, Sides from, Sides to) {
        Transform fromNode = GetSideNode(from);
        Transform toNode = GetSideNode(to);

        // Example: a point one unit along the up node's local Y comes back one unit along the down
        // node's local Y.
        Vector3 localPos = fromNode.InverseTransformPoint(pos);
        return toNode.TransformPoint(localPos);
    }

    private static Transform GetSideNode(Sides side) {
        switch (side) {
            case Sides.up:      return instance.sides.up;
            case Sides.down:    return instance.sides.down;
            case Sides.left:    return instance.sides.left;
            case Sides.right:   return instance.sides.right;
            case Sides.front:   return instance.sides.front;
            case Sides.back:    return instance.sides.back;
            // Any other value yields null.
            default: return null;
        }
    }

    public void SetSide(Sides side) {
        foreach (Edge edge in Edge.edges) {
            edge.SetCurrentSide(side);
        }
        MoveWall.SetSideOnAll(side);
    }
}
