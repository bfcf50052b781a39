/*
 * Base for vehicle-side checkpoint animations; its start and finish hooks do nothing.
 */
using UnityEngine;

public class CustomCheckpointVehicleAnimation : MonoBehaviour {

    public virtual void StartAnimation(float _checkpointTime) {
    }

    public virtual void FinishAnimation(bool reset) {
    }
}
