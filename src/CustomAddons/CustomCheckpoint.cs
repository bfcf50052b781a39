/*
 * Extends a checkpoint with a scripted parking sequence. When the vehicle is stopped in the finish
 * zone with enough precision while recording, it freezes the vehicle and hides the steering
 * buttons. It then starts any vehicle animation found in the scene and the attached checkpoint
 * animation, and swings the car camera toward a marker. Progress is recomputed every few frames
 * from the checkpoint timer and pushed to the checkpoint animation through the progress setter. A
 * visit to this waypoint ends the sequence. Chosen child transforms and the camera-rotation flag
 * round-trip through elementParameters on save and load.
 */
using UnityEngine;
using System.Collections;
using ParkingGame.Waypoints;
using ParkingGame.Cameras;
using ParkingGame.Levels;
using ParkingGame.Gameplay;
using System.Collections.Generic;
using Settings;

namespace CustomAddons {

    public class CustomCheckpoint : Checkpoint {

        [SerializeField]
        private Transform cameraTrans;

        [SerializeField]
        private CustomCheckpointAnimation customCheckpointAnimation;

        [SerializeField]
        private bool invertCameraRotation;

        [SerializeField]
        private float camAnimSpeed = 1f;

        [SerializeField]
        private bool isAnimate;

        /// <summary>
        /// LateUpdate recomputes progress on every (updateRate + 1)th frame.
        /// </summary>
        [SerializeField]
        private int updateRate = 5;

        [SerializeField]
        private Transform[] transformsToSave;

        /// <summary>
        /// When set, checkpointTime becomes 120 when the sequence starts, 20 on reset and 0 in
        /// FinishCheckpoint, which the pizza animation calls.
        /// </summary>
        public bool ignoreCheckpointTime = false;

        private int _updateRate;

        CarCameras cam;
        CustomCheckpointVehicleAnimation customCheckpointVehicleAnimation;

        public float _progress;

        /// <summary>
        /// Setting the value also copies it into customCheckpointAnimation.progress, so that field
        /// must be assigned before Start runs.
        /// </summary>
        float progress {
            get {
                return _progress;
            }
            set {
                _progress = value;
                customCheckpointAnimation.progress = value;
            }
        }

        /// <summary>
        /// Stops StartAnimation from launching a second camera coroutine while one is running.
        /// </summary>
        bool cameraAnimIsRunning;

        protected override void OnDestroy() {

            StopAll();

            base.OnDestroy();

            if (WaypointManager.Instance != null) {
                WaypointManager.Instance.WaypointVisited -= Instance_WaypointVisited;
            }

            if (GameStateRecorder.Instance != null) {
                GameStateRecorder.Instance.StateChanged -= Instance_StateChanged;
            }

            if (GameManager.Instance != null) {
                GameManager.Instance.GameStarted -= Instance_GameStarted;
            }
        }

        protected override void Start() {

            // Pushes 0 into the checkpoint animation before the base setup runs.
            progress = 0;

            base.Start();

            WaypointManager.Instance.WaypointVisited += Instance_WaypointVisited;
            cam = CameraSettingsManager.Instance.CarCamera;

            GameStateRecorder.Instance.StateChanged += Instance_StateChanged;
            GameManager.Instance.GameStarted += Instance_GameStarted;

            // The back-reference lets the animation read Index and call FinishCheckpoint.
            customCheckpointAnimation.customCheckpoint = this;
        }

        private void LateUpdate() {
            _updateRate++;
            if(_updateRate > updateRate) {
                _updateRate = 0;

                // The fraction of checkpoint time already spent, e.g. 3 s left of 10 gives 0.7.
                // Values above 0.95 snap to 1.
                progress = Mathf.Clamp(1 - checkpointTimeLeft / checkpointTime, 0, 1);
                if(progress > 0.95f) {
                    progress = 1;
                }

                // isAnimate starts the sequence only once per entry. Until progress reaches 1,
                // each pass zeroes the vehicle's velocities to hold it in place.
                if (IsInTheEndZone && GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Recording && GameManager.Instance.Vehicle != null) {
                    if(!isAnimate) {
                        StartAnimation();
                        isAnimate = true;
                    }

                    if (progress < 1) {
                        if (GameManager.Instance != null && GameManager.Instance.Vehicle != null) {
                            GameManager.Instance.Vehicle.Rigidbody.velocity = Vector3.zero;
                            GameManager.Instance.Vehicle.Rigidbody.angularVelocity = Vector3.zero;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The vehicle must be inside the zone, stopped there, and at or above the required
        /// precision.
        /// </summary>
        bool IsInTheEndZone {
            get {
                return IsInFinishZone && IsInFinishZoneStopped && ParkingPrecision >= requiredPrecision;
            }
        }

        void Instance_GameStarted() {
            if (WaypointManager.Instance.ActiveWaypointIndex == Index) {
                SetActive(1);
            }
        }

        void Instance_WaypointVisited(Waypoint waypoint, bool visitedAll) {
            // When all waypoints are visited and no GameFinishMonitor exists, the end-game
            // animation plays. In every other case, a visit to this checkpoint's own waypoint ends
            // its sequence.
            if (WaypointManager.Instance.VisitedAll && FindObjectOfType<GameFinishMonitor>() == null) {
                GameManager.Instance.PlayEndGameAnimation();
            }else if (waypoint.Index == Index) {
                FinishAniation();
            }
        }

        void StartAnimation() {
            if (!cameraAnimIsRunning) {

                if (ignoreCheckpointTime) {
                    checkpointTime = 120f;
                }

                BlockSteeringButtons = true;

                // Found lazily and cached. It stays null if no such component exists, and the
                // vehicle step is then skipped.
                if(customCheckpointVehicleAnimation == null) {
                    customCheckpointVehicleAnimation = FindObjectOfType<CustomCheckpointVehicleAnimation>();
                }
                if(customCheckpointVehicleAnimation != null) {
                    customCheckpointVehicleAnimation.StartAnimation(checkpointTime);
                }

                customCheckpointAnimation.StartAnimation(checkpointTime);

                StartCoroutine("RunCameraAnim");
            }
        }

        /// <summary>
        /// reset is passed through to both animations: ResetObjectState passes true, a waypoint
        /// visit uses false.
        /// </summary>
        void FinishAniation(bool reset = false) {

            BlockSteeringButtons = false;

            isAnimate = false;

            if (customCheckpointVehicleAnimation == null) {
                customCheckpointVehicleAnimation = FindObjectOfType<CustomCheckpointVehicleAnimation>();
            }
            if (customCheckpointVehicleAnimation != null) {
                customCheckpointVehicleAnimation.FinishAnimation(reset);
            } else {
                Debug.Log("<<<< !!! attach CustomCheckpointVehicleAnimation to yours vehicle !!!");
            }

            if (customCheckpointAnimation) {
                customCheckpointAnimation.FinishAnimation(reset);
            } else {
                Debug.Log("<<<< customCheckpointAnimation is null in " + gameObject.name);
            }

            // Returns the camera to the back view only while a vehicle exists.
            if (GameManager.Instance.Vehicle != null) {
                CameraSettingsManager.Instance.SetCameraPosition(RelativeCameraPosition.Back);
            }
        }

        protected override void ElementParametersLoaded() {
            base.ElementParametersLoaded();

            if (elementParameters != null) {
                // Transform i pairs with key "transformToSave" + i, so reordering the array
                // applies saved values to different transforms. Missing keys leave that transform
                // as authored.
                for (int i = 0; i < transformsToSave.Length; i ++) {

                    TransformValue trVal;
                    if (elementParameters[GetTransName(i)] == null) {
                        continue;
                    }
                    trVal = (TransformValue)elementParameters[GetTransName(i)];

                    transformsToSave[i].localPosition = trVal.Position;
                    transformsToSave[i].localEulerAngles = trVal.Rotation;
                    transformsToSave[i].localScale = trVal.Scale;
                }

                invertCameraRotation = (bool)elementParameters["invertCameraRotation"];
            }
        }

        void Instance_StateChanged(GameStateRecorder.RecorderState state) {
            if(state == GameStateRecorder.RecorderState.Recording) {
                // When recording resumes, checkpoints already passed are shown complete. The
                // current and later ones are reset only after the game has started.
                if (WaypointManager.Instance.ActiveWaypointIndex > Index) {
                    progress = 1;
                    if (customCheckpointAnimation) {
                        customCheckpointAnimation.UpdateValues();
                    }
                } else if (GameManager.Instance.IsGameStarted) {
                    ResetObjectState();
                }
            }
        }

        /// <summary>
        /// Stops only the camera coroutine and clears the flags; the animations are finished
        /// separately.
        /// </summary>
        void StopAll() {
            cameraAnimIsRunning = false;
            StopCoroutine("RunCameraAnim");
            isAnimate = false;
        }

        protected override void ElementParametersSaving() {
            base.ElementParametersSaving();

            if (elementParameters == null) {
                // The dictionary is created on the first save if none exists.
                elementParameters = new Dictionary<object, object>();
            }
            elementParameters["invertCameraRotation"] = invertCameraRotation;

            for (int i = 0; i < transformsToSave.Length; i ++) {
                TransformValue trVal = new TransformValue();
                trVal.Position = transformsToSave[i].localPosition;
                trVal.Rotation = transformsToSave[i].localEulerAngles;
                trVal.Scale = transformsToSave[i].localScale;

                elementParameters[GetTransName(i)] = trVal;
            }
        }

        string GetTransName(int num) {
            return "transformToSave" + num;
        }

        /// <summary>
        /// Order: stop the camera coroutine, zero progress, finish the animations with reset, run
        /// the base reset, then recolor the frame by whether this is the active waypoint.
        /// </summary>
        public override void ResetObjectState() {
            if (ignoreCheckpointTime) {
                checkpointTime = 20f;
            }
            StopAll();
            progress = 0;
            isAnimate = false;
            FinishAniation(true);
            base.ResetObjectState();
            SetVehiclePlacementFrameColor(WaypointManager.Instance.ActiveWaypointIndex == Index ? 1 : 0);
        }

        public void FinishCheckpoint() {
            if (ignoreCheckpointTime) {
                checkpointTime = 0f;
            }
        }

        /// <summary>
        /// Interpolates yaw, pitch and distance from the camera's current values toward
        /// cameraTrans's local angles and the marker-to-vehicle distance, advancing by camAnimSpeed
        /// per second. For example, speed 2 finishes in 0.5 s.
        /// </summary>
        IEnumerator RunCameraAnim() {
            cameraAnimIsRunning = true;
            if (cam == null) {
                cam = CameraSettingsManager.Instance.CarCamera;
            }

            float progressAnim = 0;

            // Start values are captured once, so each Lerp runs between fixed endpoints.
            float camYaw = cam.yawAngle;
            float camDist = cam.distance;
            float camPitch = cam.pitchAngle;

            // The target distance is measured once, at the start.
            float dist = Vector3.Distance(cameraTrans.position, GameManager.Instance.Vehicle.transform.position);

            CameraSettingsManager.Instance.SetOutsideCameraPosition(RelativeCameraPosition.Free);

            while(progressAnim < 1) {

                // The vehicle is held still on every frame of the camera move.
                if (GameManager.Instance != null && GameManager.Instance.Vehicle != null) {
                    GameManager.Instance.Vehicle.Rigidbody.velocity = Vector3.zero;
                    GameManager.Instance.Vehicle.Rigidbody.angularVelocity = Vector3.zero;
                }

                progressAnim += Time.deltaTime * camAnimSpeed;

                if (invertCameraRotation) {
                    // Subtracting 360 makes the plain Lerp approach from the other side, e.g. a
                    // target of 270 becomes -90.
                    cam.yawAngle = Mathf.Lerp(camYaw, cameraTrans.localEulerAngles.y - 360, progressAnim);
                }else{
                    cam.yawAngle = Mathf.Lerp(camYaw, cameraTrans.localEulerAngles.y, progressAnim);
                }
                cam.distance = Mathf.Lerp(camDist, dist, progressAnim);
                cam.pitchAngle = Mathf.Lerp(camPitch, cameraTrans.localEulerAngles.x, progressAnim);

                yield return new WaitForEndOfFrame();
            }

            cameraAnimIsRunning = false;
        }

        MakeSpriteTransparentWithGameRecorderState mst;
        /// <summary>
        /// Write-only. true sets the sprite object's transparent state and false sets Recording;
        /// nothing happens if no such object exists.
        /// </summary>
        bool BlockSteeringButtons {
            set {

                if(mst == null) {
                    mst = FindObjectOfType<MakeSpriteTransparentWithGameRecorderState>();
                }
                if (mst) {
                    if(value) {
                        mst.SetState(mst.stateTransparent);
                    }else {
                        mst.SetState(GameStateRecorder.RecorderState.Recording);
                    }
                }
            }
        }
    }
}
