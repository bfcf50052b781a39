/*
 * Handles crashes either by pausing and opening the repair menu or by rewinding recorded gameplay.
 * When damage is disabled, CrashWithRewind rewinds at once. Otherwise it runs regular crash
 * handling, zeroes vehicle health and flags a pending rewind, which HandleCrashWithRewindOnly
 * later consumes. The rewind is a coroutine that steps the recorder's time backward in real time
 * for a clamped duration and mirrors the position on a drag slider. It then stops the rewind in
 * bullet time. The crash flag clears once the recorder is back in Recording with the game started.
 */
using UnityEngine;
using ex2D;
using System.Collections.Generic;
using System.Collections;
using Settings;
using ParkingGame.Levels;
using ParkingGame.Waypoints;
using ParkingGame.Gameplay;
using VehicleHealth;

public class CrashHandlingPuzzleParking : CrashHandling {

    public bool _callAutoTimeRewind;
    float _callAutoTimeRewindTime;

    float lastTime, rewindTime;

    public DragSlider dragSlider;

    string repairMenuName = "RepairVehicleMenu";
    bool running;
    float rewindSpeed = 0.05f;
    bool canExpectRewind, expectRewind;

    const float rewindTimeDef = 2f;

    public override void StartHandlingCrash(string menuName) {
        // Repeated crash calls open the menu only once until IsHandlingCrash is cleared.
        if (!IsHandlingCrash) {
            currentMenuName = repairMenuName;
            IsHandlingCrash = true;
            GameManager.Instance.PauseLevel(true);
            MenuManager.Instance.OpenMenu(repairMenuName, true);
        }
    }

    public void CrashWithRewind(float time) {
        if(VehicleHealthDataManager.Instance.isDemageDisabled) {
            StartAutoTimeRewind(time);
        } else if(GameManager.Instance.GameState != ParkingGame.Gameplay.GameState.CheckingContinue) {
            GameManager.Instance.CallCrashHandling(CrashContext.RegularCrash);

            if (VehicleHealthDataManager.Instance != null && GameSettings.Instance != null) {
                VehicleHealthDataManager.Instance.SetVehicleCurrentHealth(GameSettings.Instance.loadedLevelSettings.VehicleType, 0);
            }

            // Only flags the rewind; it starts when HandleCrashWithRewindOnly is called.
            CallAutoTimeRewind(time);
        }
    }

    public override void HandleLevelLoaded() {
        base.HandleLevelLoaded();
        _callAutoTimeRewind = false;
    }

    void CallAutoTimeRewind(float rewindTime = rewindTimeDef) {
        _callAutoTimeRewind = true;
        _callAutoTimeRewindTime = rewindTime;
    }

    public override void HandleCrashWithRewindOnly() {
        if (GameManager.Instance != null && GameManager.Instance.Vehicle != null) {
            // A pending flag is consumed once. Without one, the game leaves bullet time and
            // recording restarts.
            if (_callAutoTimeRewind) {
                _callAutoTimeRewind = false;
                StartAutoTimeRewind(_callAutoTimeRewindTime);
            }else{
                GameManager.Instance.UnpauseBulletTime();
                GameStateRecorder.Instance.StartRecording();
            }
        }
    }

    public override void TryOpenCrashMenus() {
        StartHandlingCrash(string.Empty);
    }

    public void StartAutoTimeRewind(float time) {
        // Rewinds only from the Recording state. HandleStateChanged is subscribed so the crash
        // flag clears when recording resumes.
        if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Recording) {
            GameStateRecorder.Instance.StartRewind();

            RewindGame(time);

            GameStateRecorder.Instance.StateChanged += HandleStateChanged;
        }
    }

    void RewindGame(float time) {
        if (!running) {
            // Duration is limited to 1.5–4 s, so a 10 s request rewinds 4 s. A call made while a
            // rewind is already running is ignored.
            rewindTime = Mathf.Clamp(time, 1.5f, 4f);
            StartCoroutine("ChangeValue");
        }
    }

    IEnumerator ChangeValue() {
        lastTime = Time.realtimeSinceStartup;
        int directionVal = -1;
        running = true;
        float timeDiff = -1;

        yield return new WaitForSecondsRealtime(0.1f);

        while (running && timeDiff < rewindTime) {
            timeDiff = Time.realtimeSinceStartup - lastTime;

            // The offset from ElapsedTime grows with real time since the start, e.g. 0.05 × 2 s =
            // 0.1 s back after two seconds.
            GameStateRecorder.Instance.SetTime(GameManager.Instance.ElapsedTime + (rewindSpeed * directionVal) * timeDiff);

            if(dragSlider != null) {
                float min = GameStateRecorder.Instance.recordingStartTime;
                float range = GameStateRecorder.Instance.recordingEndTime - GameStateRecorder.Instance.recordingStartTime;
                // Normalizes the position to 0–1 over the recording span. A zero or negative span
                // is skipped, which avoids dividing by it.
                if (range > 0) {
                    float val = GameManager.Instance.ElapsedTime - min;
                    dragSlider.SetValueWithoutEvent(val / range);
                }
            }

            yield return new WaitForEndOfFrame();
        }

        // Restores the default for the next rewind.
        rewindTime = rewindTimeDef;

        lastTime = Time.realtimeSinceStartup;
        GameStateRecorder.Instance.StopRewind(GameStateRecorder.StopRewindMethod.BulletTime);

        running = false;
    }

    void HandleStateChanged(GameStateRecorder.RecorderState recorderState) {
        if (recorderState == GameStateRecorder.RecorderState.Recording) {
            if (GameManager.Instance.IsGameStarted) {
                // Unsubscribes only once the game has started, so Recording states reported before
                // that keep the handler attached.
                GameStateRecorder.Instance.StateChanged -= HandleStateChanged;
                CrashHandling.Instance.IsHandlingCrash = false;
            }
        }
    }
}
