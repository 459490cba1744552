/*
 * Keeps a yaw-only copy of the camera's rotation for movement input and applies a timed random
 * position shake. LateUpdate saves the unshaken position before adding this frame's offset, and
 * the next Update restores it, so shake offsets never accumulate.
 */
using UnityEngine;
using System;

[Serializable]
public class ShakeValue {
    public AnimationCurve curve;
    public float time = 0.5f;
    public float amount = 1;
}

public class CameraScript : MonoBehaviour {
    public static CameraScript instance { get; private set; }
    public Transform direction;

    private void OnEnable() {
        if (instance == null) {
            instance = this;
        }

        pos = transform.position;
    }

    private void OnDisable() {
        if (instance == this) {
            instance = null;
        }
    }

    private void Update() {
        Vector3 euler = transform.rotation.eulerAngles;
        euler.x = euler.z = 0;
        // Zeroing pitch and roll leaves only the yaw, so directions transformed through this node
        // stay horizontal.
        direction.rotation = Quaternion.Euler(euler);

        transform.position = pos;
    }

    #region Shaking

    public Vector3 shakeMax = Vector3.one;
    public Vector3 shakeMin = Vector3.zero;

    [NonSerialized]
    [HideInInspector]
    private ShakeValue currentShake;
    private float timeAtStartCam;
    private Vector3 pos;

    private void LateUpdate() {
        pos = transform.position;

        if (currentShake != null) {
            float time = Time.time - timeAtStartCam;

            Vector3 randVector = Vector3.zero;
            for (int i = 0; i < 3; i++) {
                randVector[i] = Mathf.Lerp(shakeMin[i], shakeMax[i], UnityEngine.Random.Range(0f, 1f));
            }

            // The offset is scaled by amount and by the curve sampled at elapsed time over
            // duration, which runs from 0 at the start to 1 at the end.
            transform.localPosition += randVector * currentShake.amount * currentShake.curve.Evaluate(time / currentShake.time);

            if (time >= currentShake.time) {
                currentShake = null;
            }
        }
    }

    public void ShakeCamera(ShakeValue shake) {
        this.timeAtStartCam = Time.time;
        currentShake = shake;
    }


    #endregion
}
