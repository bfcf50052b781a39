/*
 * Base for checkpoint-side animations. CustomCheckpoint assigns customCheckpoint, pushes progress
 * and calls these empty hooks, which subclasses override.
 */
using UnityEngine;
using ParkingGame.Waypoints;
using ParkingGame.Cameras;
using ParkingGame.Levels;
using ParkingGame.Gameplay;
using CustomAddons;

public class CustomCheckpointAnimation : MonoBehaviour {

    [HideInInspector]
    public CustomCheckpoint customCheckpoint;

    [HideInInspector]
    public float progress;

    public virtual void StartAnimation(float _checkpointTime) {
    }

    public virtual void FinishAnimation(bool reset) {
    }

    public virtual void UpdateValues() {
    }
}
