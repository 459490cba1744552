/*
 * Drives the player character Gruv through a state machine: an idle intro, sleeping until input
 * wakes it, moving, and an inactive state that holds the animator's Speed at zero. While moving,
 * it plays one of three things: a walk-over sequence started by an Edge, a two-stage jump blend,
 * or ordinary camera-relative movement through the CharacterController with footstep audio and
 * facing. The walk-over parents Gruv to the rotating cube, waits, climbs to the exit node's height
 * and walks to the exit node while turning back to its original world rotation. It then unparents
 * Gruv and lets Edge release its ignore flag.
 */
using UnityEngine;

public class Gruv : MonoBehaviour {
    public static Gruv instance { get; private set; }

    [System.Serializable]
    public class BlendValues {
        public AnimationCurve blendCurve;
        public AnimationCurve blendCurveY;
        public float duration = 0.5f;
    }

    public float movementSpeed;

    public BlendValues blendUp;
    public BlendValues blendDown;

    private float blendTime;

    public AudioSource footsteps;
    public Transform keyNode;
    public Vector3 startRotation;

    private enum States {
        intro, sleeping, moving, inactive
    }
    private States state = States.intro;

    public Key key;

    private ModelHolder model;
    private CharacterController physics;

    private Vector3 fromPos;
    private Vector3 toPos;
    /// <summary>
    /// Target set by SetRotatingToPos; the walk-over and the jump blend both end at it.
    /// </summary>
    private Vector3 rotatingToPos;

    private float currentSpeed;
    private bool isRotating;
    private bool isReturningBack = false;
    private bool isBlending {
        get {
            return isRotating || isReturningBack;
        }
    }

    /// <summary>
    /// Has a value only while the wake-up animation plays, and holds the time at which the state
    /// switches to moving.
    /// </summary>
    private float? wakeUpAt;

    public float movementSpeedBlend = 1;
    public float turningSpeed = 1;

    public float speedDamp = 0.2f;

    [Range(0, 1)]
    public float footstepsVolume = 1;
    [Range(0, 3)]
    public float footstepsPitch = 1;

    public float wakeUpDuration = 2;


    private Vector3 velocity = Vector3.zero;

    public Vector3 rotationPositionOffset = new Vector3(0, 4, 0);

    [Header("Going under rotation")]
    public float waitUnderRot = 0.5f;
    public float timeWalkingUp = 0.5f;
    public float timeWalkingForward = 0.5f;
    
    private bool isNewRotating;
    private bool rotIsWalkingUp;
    private bool rotIsWalkingForward;
    private Vector3 rotTopPos;
    private Vector3 rotBotPos;
    /// <summary>
    /// rotToRotation is Gruv's world rotation when the walk-over began; rotFromRotation is its
    /// world rotation once the cube has turned it and the climb starts.
    /// </summary>
    private Quaternion rotFromRotation;
    private Quaternion rotToRotation;
    private float timeToStopWaiting;
    private float rotDuration;
    public Transform atRotationNode;

    private void OnEnable() {
        physics = GetComponent<CharacterController>();
        model = GetComponent<ModelHolder>();
        
        if (instance == null) {
            instance = this;
        }
    }

    private void Start() {
        transform.rotation = Quaternion.Euler(startRotation);
    }

    private void OnDisable() {
        if (instance == this) {
            instance = null;
        }
    }

    private void Update() {
        bool walking = false;

        Vector3 inputVelocity = new Vector3(Inputs.horizontal.output, 0, Inputs.vertical.output);

        // Input above 0.2 starts the wake-up, and movement begins only wakeUpDuration seconds
        // later.
        if (state == States.sleeping) {
            if (!wakeUpAt.HasValue) {
                if (inputVelocity.magnitude > 0.2f) {
                    wakeUpAt = Time.time + wakeUpDuration;
                    model.animator.SetTrigger("WakeUp");
                    AudioManager.PlaySound("WakeUp");
                }
            } else {
                if (Time.time >= wakeUpAt.Value) {
                    state = States.moving;
                    wakeUpAt = null;
                }
            }
        } else if(state == States.inactive) {
            model.animator.SetFloat("Speed", 0);
        } else if (state == States.moving) {

            if (!footsteps.isPlaying) {
                footsteps.Play();
            }
            
            // The walk-over has three phases chosen by the flags: wait until timeToStopWaiting,
            // climb, then walk forward.
            if (isNewRotating) {
                if (rotIsWalkingUp) {
                    rotDuration += Time.deltaTime;

                    model.animator.SetFloat("Speed", 1, speedDamp, Time.deltaTime);

                    // Lerp clamps its factor, so the overshooting last frame leaves Gruv exactly
                    // at rotTopPos.
                    transform.position = Vector3.Lerp(rotBotPos, rotTopPos, rotDuration / timeWalkingUp);

                    if (rotDuration > timeWalkingUp) {
                        rotDuration = 0;
                        rotIsWalkingUp = false;
                        rotIsWalkingForward = true;
                    }
                } else if (rotIsWalkingForward) {
                    model.animator.SetFloat("Speed", 1, speedDamp, Time.deltaTime);
                    
                    rotDuration += Time.deltaTime;
                    transform.position = Vector3.Lerp(rotTopPos, rotatingToPos, rotDuration / timeWalkingForward);
                    transform.rotation = Quaternion.Slerp(rotFromRotation, rotToRotation, rotDuration / timeWalkingForward);

                    if (rotDuration > timeWalkingForward) {
                        //Reparent & save rotation
                        Quaternion rot = transform.rotation;
                        Vector3 pos = transform.position;

                        transform.parent = null;

                        transform.rotation = rot;
                        transform.position = pos;

                        rotDuration = 0;
                        rotIsWalkingForward = false;
                        isNewRotating = false;

                        // Lets Edge clear its ignore flag once Gruv is outside every edge box.
                        Edge.SetCanDisableIgnore();

                        transform.rotation = rotToRotation;
                    }
                } else {
                    model.animator.SetFloat("Speed", 0, speedDamp, Time.deltaTime);

                    if (Time.time > timeToStopWaiting) {
                        rotBotPos = transform.position;
                        rotTopPos = rotBotPos;
                        // The climb goes straight up from where Gruv stands to the exit node's
                        // height.
                        rotTopPos.y = rotatingToPos.y;

                        rotIsWalkingUp = true;
                        rotFromRotation = transform.rotation;
                    }
                }
            } else {
                if (isBlending) {
                    model.animator.SetFloat("Speed", 0);

                    blendTime += Time.deltaTime;

                    // blendUp serves the rise to rotatingToPos plus rotationPositionOffset, and
                    // blendDown the fall back to rotatingToPos.
                    BlendValues blend = isRotating ? blendUp : blendDown;
                    float duration = blend.duration;

                    float valX = blend.blendCurve.Evaluate(blendTime / duration);
                    float valY = blend.blendCurveY.Evaluate(blendTime / duration);
                    float valZ = blend.blendCurve.Evaluate(blendTime / duration);

                    Vector3 nextPos = Vector3.zero;
                    nextPos.x = Mathf.Lerp(fromPos.x, toPos.x, valX);
                    nextPos.y = Mathf.Lerp(fromPos.y, toPos.y, valY);
                    nextPos.z = Mathf.Lerp(fromPos.z, toPos.z, valZ);
                    transform.position = nextPos;

                    // Snapping to toPos removes any gap left by curves that don't end at 1; the
                    // rise then chains into ReturnToGround, and the fall releases the edge ignore
                    // flag.
                    if (blendTime >= duration) {
                        transform.position = toPos;
                        if (isRotating) {
                            ReturnToGround();
                        } else if(isReturningBack) {
                            isReturningBack = false;
                            Edge.SetCanDisableIgnore();
                        }
                    }
                } else {
                    inputVelocity *= movementSpeed;
                    // Input is turned into world space through the camera's yaw-only direction
                    // node, so forward follows the camera.
                    inputVelocity = CameraScript.instance.direction.TransformDirection(inputVelocity);

                    if (inputVelocity.magnitude > 0.2f) {
                        // Dividing by the length of (1, 1) maps a diagonal at movementSpeed 1 to
                        // 1; input (0, 0, 1) with movementSpeed 1 gives about 0.71.
                        float speed = inputVelocity.magnitude / Vector2.one.magnitude;
                        speed = Mathf.Clamp01(speed);

                        walking = true;

                        // currentSpeed eases toward the target and the velocity is scaled by it
                        // below, so Gruv accelerates smoothly from a standstill.
                        currentSpeed = Mathf.Lerp(currentSpeed, speed, Time.deltaTime * movementSpeedBlend);

                        model.animator.SetFloat("Speed", currentSpeed, speedDamp, Time.deltaTime);

                        inputVelocity *= currentSpeed;

                        footsteps.volume = currentSpeed * footstepsVolume;
                        footsteps.pitch = footstepsPitch;

                        if (inputVelocity.magnitude > 0.2f) {
                            // Gruv's forward axis is turned to point against the movement
                            // direction, easing at turningSpeed.
                            Quaternion toRotation = Quaternion.LookRotation(-inputVelocity.normalized, Vector3.up);
                            toRotation = Quaternion.Slerp(transform.rotation, toRotation, Time.deltaTime * turningSpeed);

                            transform.rotation = toRotation;
                        }
                    } else {
                        // Below 0.2 magnitude Gruv stops at once, and its speed starts from zero
                        // the next time it moves.
                        model.animator.SetFloat("Speed", Mathf.Clamp01(inputVelocity.magnitude), speedDamp, Time.deltaTime);

                        currentSpeed = 0;
                        inputVelocity = Vector3.zero;
                    }

                    physics.Move(inputVelocity * Time.deltaTime);
                }
            }
        }

        // Footsteps keep playing while moving but stay silent unless Gruv walked this frame.
        if (!walking) {
            footsteps.volume = 0;
        }
    }


    #region Public API


    /// <summary>
    /// Only leaves the intro; later calls have no effect.
    /// </summary>
    public static void SetIntroOver() {
        if (instance.state == States.intro) {
            instance.state = States.sleeping;
        }
    }

    /// <summary>
    /// Clearing inactivity always goes to moving, even from intro or sleeping.
    /// </summary>
    public static void SetInactive(bool inactive) {
        instance.state = inactive ? States.inactive : States.moving;
    }

    /// <summary>
    /// Parents Gruv to the cube while keeping its world pose, so the coming cube rotation carries
    /// it. It also starts the waiting phase of the walk-over and sets the Edge ignore flag.
    /// </summary>
    public void SetNewRotating(Transform box) {
        isNewRotating = true;
        rotIsWalkingUp = false;
        rotIsWalkingForward = false;

        Vector3 pos = transform.position;
        Quaternion rot = transform.rotation;
        rotToRotation = rot;
        transform.parent = box;
        transform.position = pos;
        transform.rotation = rot;
        
        Edge.SetIgnore();

        timeToStopWaiting = Time.time + waitUnderRot;
    }

    /// <summary>
    /// Starts the jump blend from the current position to rotationPositionOffset above
    /// rotatingToPos, so SetRotatingToPos must be called first.
    /// </summary>
    public void SetRotating() {
        isRotating = true;
        fromPos = transform.position;
        toPos = rotatingToPos + rotationPositionOffset;
        
        blendTime = 0;

        Edge.SetIgnore();

        model.animator.SetTrigger("Jump");
    }

    public void SetRotatingToPos(Vector3 pos) {
        rotatingToPos = pos;
    }

    /// <summary>
    /// Second blend stage: falls from the raised point back to rotatingToPos.
    /// </summary>
    private void ReturnToGround() {
        isRotating = false;
        isReturningBack = true;
        blendTime = 0;
        fromPos = toPos;
        toPos = rotatingToPos;


    }

    #endregion API
}
