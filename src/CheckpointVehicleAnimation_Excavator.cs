/*
 * Drives an excavator Animator for a custom checkpoint. StartAnimation plays "Dig", and both
 * finishing and a game restart return it to "Idle".
 */
using ParkingGame.Gameplay;
using UnityEngine;

public class CheckpointVehicleAnimation_Excavator : CustomCheckpointVehicleAnimation {

    public Animator excavatorAnimator;
    public float digSpeed;

    private void Restart() {
        excavatorAnimator.StopPlayback();
        excavatorAnimator.Play("Idle");
    }

    private void Start() {
        GameManager.Instance.GameRestart += Restart;
    }

    private void OnDestroy() {
        if (GameManager.Instance != null) {
            GameManager.Instance.GameRestart -= Restart;
        }
    }

    public override void StartAnimation(float _checkpointTime) {
        Debug.Log("<<< Run Anim on vehicle");
        // Speed is the checkpoint time times digSpeed, so 5 × 0.2 gives normal speed 1.
        excavatorAnimator.speed = _checkpointTime * digSpeed;
        excavatorAnimator.Play("Dig");
    }

    public override void FinishAnimation(bool reset) {
        Debug.Log("<<< Finish Anim on vehicle");
        excavatorAnimator.Play("Idle");
    }
}
