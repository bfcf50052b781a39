/*
 * A checkpoint animation in which a character walks from its start to a target, throws a pizza
 * box, then keeps turning toward the vehicle. Update works only while updateValues is set, which
 * happens when this checkpoint becomes active or the walk starts. During the walk, Update moves
 * the character by distance-based progress. Once the Throw state plays, it schedules
 * FinishCheckpoint two seconds later, which calls the checkpoint's FinishCheckpoint. SetAnimState
 * fires each Animator trigger only on a state change and shows or hides the box. FinishAnimation
 * either resets the character to its start or leaves it idling with the pizza.
 */
using CustomAddons;
using ParkingGame;
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;
using UnityEngine;

public class CustomCheckpointAnimation_Pizza : CustomCheckpointAnimation {

    public enum AnimState {
        wait,
        walk,
        throwBox,
        idle,
        exit,
        idleWithPizza
    }

    [SerializeField]
    private Animator pizzaAnim;

    [SerializeField]
    private GameObject pizzaBox;

    [SerializeField]
    private Transform target;

    private float walkSpeed = 1.5f;
    private float walkSpeed_2 = 0.6f;

    private float rotationSpeed = 2f;

    Vector3 startPos, targetPos;

    [SerializeField]
    private float distanceToWalk;
    /// <summary>
    /// Starting at exit makes Start's switch to wait count as a change, so the Wait trigger fires.
    /// </summary>
    private AnimState animState = AnimState.exit;

    readonly string anim_Wait = "Wait";
    readonly string anim_Walk = "Walk";
    readonly string anim_Throw = "Throw";
    readonly string anim_Idle = "Idle";
    readonly string anim_Exit = "Exit";

    readonly string anim_IdleWithPizza = "idleWithPizza";

    bool wasThrow;
    bool updateValues;

    Vector3 relativePos;
    Vector3 currRot;
    Quaternion rotationV;
    float progresWalk;

    private void OnDestroy() {
        if (WaypointManager.Instance != null) {
            WaypointManager.Instance.WaypointVisited -= Instance_WaypointVisited;
        }
        if (GameManager.Instance != null) {
            GameManager.Instance.GameStarted -= Instance_GameStarted;
        }
    }

	void Start () {
        // The path is fixed at Start; later moves of target do not change where the walk ends.
        startPos = pizzaAnim.transform.position;
        targetPos = target.position;
        if (pizzaAnim != null) {
            SetAnimState(AnimState.wait);
        }

        // This distance drives both the walk's progress rate and its playback speed.
        distanceToWalk = Vector3.Distance(startPos, targetPos);

        pizzaAnim.transform.LookAt(target);

        WaypointManager.Instance.WaypointVisited += Instance_WaypointVisited;
        GameManager.Instance.GameStarted += Instance_GameStarted;
    }

    void Instance_WaypointVisited(Waypoint waypoint, bool visitedAll) {
        CheckIfUpdateValues();
    }

    void Instance_GameStarted() {
        CheckIfUpdateValues();
    }

    void CheckIfUpdateValues() {
        // Turning on Update here makes the character face the vehicle before the walk begins.
        if (WaypointManager.Instance.ActiveWaypointIndex == customCheckpoint.Index) {
            updateValues = true;
        }
    }

	public override void StartAnimation (float _checkpointTime) {

        // Hides the waypoint arrow for the sequence; FinishAnimation shows it again.
        WaypointArrow.Instance.EnableArrow = false;

        updateValues = true;
        // Rotation continues from the current yaw.
        currRot = pizzaAnim.transform.eulerAngles;
        progresWalk = 0;

        SetAnimState(AnimState.walk);
    }


    void Update() {
        if (updateValues) {
            // Faces the target while walking or when there is no vehicle, and faces the vehicle
            // otherwise.
            if (animState == AnimState.walk || GameManager.Instance.Vehicle == null) {
                relativePos = target.position - pizzaAnim.transform.position;
            } else {
                relativePos = GameManager.Instance.Vehicle.transform.position - pizzaAnim.transform.position;
            }

            if (animState == AnimState.walk) {
                // Progress advances at walkSpeed units per second along the path, so 6 units take
                // 4 s. Lerp clamps, so overshoot stays at the target.
                progresWalk += Time.deltaTime * walkSpeed / distanceToWalk;
                pizzaAnim.transform.position = Vector3.Lerp(startPos, targetPos, progresWalk);

                if (progresWalk >= 1) {
                    SetAnimState(AnimState.throwBox);
                }
            }

            if (wasThrow) {
                // Queued once per throw: the flag is cleared as soon as the call is queued.
                if (pizzaAnim.GetCurrentAnimatorStateInfo(0).IsName(anim_Throw)) {
                    Invoke("FinishCheckpoint", 2f);
                    wasThrow = false;
                }
            }

            // Only the yaw changes; currRot keeps its captured X and Z. LerpAngle eases toward the
            // look direction by rotationSpeed × deltaTime each frame, taking the short way round.
            rotationV = Quaternion.LookRotation(relativePos);
            currRot.y = Mathf.LerpAngle(currRot.y, rotationV.eulerAngles.y, Time.deltaTime * rotationSpeed);
            pizzaAnim.transform.eulerAngles = currRot;
        }
    }

    void FinishCheckpoint() {
        wasThrow = false;
        customCheckpoint.FinishCheckpoint();
    }

    public override void FinishAnimation(bool reset) {

        updateValues = false;

        WaypointArrow.Instance.EnableArrow = true;

        if (reset) {
            // Clearing the flag stops Update from scheduling FinishCheckpoint for an unfinished
            // throw.
            wasThrow = false;
            pizzaAnim.transform.position = startPos;
            SetAnimState(AnimState.wait);
        } else {
            SetAnimState(AnimState.idleWithPizza);
        }
    }

    public void SetAnimState(AnimState st) {
        // Requests for the current state are ignored, so triggers fire only on a change.
        if (st != animState) {
            animState = st;
            switch (animState) {
                case AnimState.exit:
                    pizzaAnim.speed = 1;
                    pizzaAnim.SetTrigger(Animator.StringToHash(anim_Exit));
                    break;
                case AnimState.idle:
                    pizzaAnim.speed = 1;
                    pizzaAnim.SetTrigger(Animator.StringToHash(anim_Idle));
                    EnablePizzabox = true;
                    break;
                case AnimState.throwBox:
                    pizzaAnim.speed = 1;
                    wasThrow = true;
                    pizzaAnim.SetTrigger(Animator.StringToHash(anim_Throw));
                    // The box appears 0.4 s into the throw, through an Invoke by method name.
                    Invoke("EnablePizzzaBox", 0.4f);
                    break;
                case AnimState.wait:
                    pizzaAnim.speed = 1;
                    pizzaAnim.SetTrigger(Animator.StringToHash(anim_Wait));
                    EnablePizzabox = false;
                    break;
                case AnimState.walk:
                    // Longer walks play faster, e.g. 10 units gives 1 + 1 × 0.6 = 1.6. The clamp
                    // caps speed at 2 from about 16.7 units.
                    pizzaAnim.speed = Mathf.Clamp(1 + (distanceToWalk / 10 * walkSpeed_2), 0.1f, 2);
                    pizzaAnim.SetTrigger(Animator.StringToHash(anim_Walk));
                    EnablePizzabox = false;
                    break;
                case AnimState.idleWithPizza:
                    pizzaAnim.speed = 1;
                    pizzaAnim.SetTrigger(Animator.StringToHash(anim_IdleWithPizza));
                    EnablePizzabox = true;
                    break;
            }
        }
    }

    void EnablePizzzaBox() {
        EnablePizzabox = true;
    }

    bool EnablePizzabox {
        set {
            pizzaBox.gameObject.SetActive(value);
        }
    }

    bool EnableCharacter {
        set {
            pizzaAnim.gameObject.SetActive(value);
        }
    }

    public override void UpdateValues() {
    }
}
