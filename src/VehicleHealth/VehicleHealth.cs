/*
 * Tracks the health of the vehicle loaded for the current level and turns it into gameplay and
 * visual feedback. Start reads the saved health from VehicleHealthDataManager, clamps it, and
 * writes it back. Later, damage, crash resets and external health updates all go through the
 * health setter, which lowers throttle limits when health falls to 30% or below. UpdateLifeBar
 * converts health into a target bar width. SetBarWidth applies that width and picks one of four
 * smoke tiers. The CheckCrash coroutine samples throttle, movement and tilt every half second, and
 * when the car stays stuck or overturned for over 3 seconds it triggers a rewind that empties the
 * health.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ParkingGame.Gameplay;

namespace VehicleHealth {
    public class VehicleHealth : MonoBehaviour {

        [HideInInspector]
        public VehicleType vehicleType;
        [SerializeField]
        float defaultHealth;

        /// <summary>
        /// Health in the same units as defaultHealth. It is always written through the health
        /// property so the throttle limits stay in step.
        /// </summary>
        int _health;


        /// <summary>
        /// Serialized, but Start overwrites both limits with VehicleHealthManager's values.
        /// </summary>
        [SerializeField]
        float lifeBar_max;
        [SerializeField]
        float lifeBar_min;
        /// <summary>
        /// Fraction health/defaultHealth, recomputed by UpdateLifeBar and used to choose the bar
        /// animation and smoke tier.
        /// </summary>
        [SerializeField]
        float rate;

        /// <summary>
        /// desireBarWidth is the width the bar is heading toward. currWidth is the last width
        /// SetBarWidth applied and lets it skip repeated work.
        /// </summary>
        int desireBarWidth;
        private int currWidth;

        bool setUpStartScale;

        public int health {
            get {
                return _health;
            }
            set {
                _health = value;
                // set new engine params
                CheckIfReduceSpeed();
            }
        }

        /// <summary>
        /// Does nothing at zero health, when there is no GameManager or CarController, or when
        /// defaultHealth is not positive, so the previous limits stay in place.
        /// </summary>
        private void CheckIfReduceSpeed()
        {
            if (GameManager.Instance != null && carController != null && health > 0 && defaultHealth > 0)
            {
                // int divided by float gives a fraction. With default 100, a health of 30 gives
                // 0.3 and triggers the reduction, while 31 does not.
                if (health / defaultHealth <= decreaseThrottleBelow && !VehicleHealthDataManager.Instance.isDemageDisabled)
                {
                    // Vehicle types missing from the table keep their current forward limit.
                    // Reverse is halved for every type.
                    if (damegeCarMaxThrottle.TryGetValue(vehicleType, out maxThrottleDamageCar))
                    {
                        carController.maxThrottleInForward = maxThrottleDamageCar;
                    }

                    // The else branch restores both global limits once health rises above the
                    // threshold again, for example after a repair.
                    carController.maxThrottleInReverse = GameManager.Instance.globalMaxReverseThrottle / 2;
                }
                else
                {
                    carController.maxThrottleInForward = GameManager.Instance.globalMaxForwardThrottle;
                    carController.maxThrottleInReverse = GameManager.Instance.globalMaxReverseThrottle;
                }
            }
        }

        bool init = false;

        exSpriteBorder lifeBar;
        Animations.ExBorderAnimation lifeBarAnim;

        Vehicle vehicle;
        CarController carController;
        CrashHandlingPuzzleParking crashHandlingPuzzleParking;

        [SerializeField]
        ParticleSystem smoke_lvl_1;
        ParticleSystem.MainModule lvl1;
        [SerializeField]
        ParticleSystem smoke_lvl_2;
        ParticleSystem.MainModule lvl2;
        [SerializeField]
        ParticleSystem smoke_lvl_3;
        ParticleSystem.MainModule lvl3;

        /// <summary>
        /// Set every frame from speed in Update and applied only to the first two smoke levels.
        /// </summary>
        float particleslifeTime = 0;

        /// <summary>
        /// Seconds of continuous throttle, seconds without moving while throttling, and seconds
        /// spent tilted. CheckCrash updates them and CrashWithRewind clears them.
        /// </summary>
        float time_ofThrottlePressed;
        float time_withoutMoving;
        float time_withWrongRotatation;

        readonly float decreaseThrottleBelow = 0.3f;
        [SerializeField]
        float maxThrottleDamageCar = 0.3f;

        /// <summary>
        /// Forward throttle cap for each vehicle type when it is damaged. It is shared by every
        /// instance and read both in Start and in CheckIfReduceSpeed.
        /// </summary>
        public readonly static Dictionary<VehicleType, float> damegeCarMaxThrottle = new Dictionary<VehicleType, float>()
        {
            { VehicleType.Toyota_Camry, 0.38f },
            { VehicleType.Smart_ForTwo, 0.33f },
            { VehicleType.Limo_Cadillac_Presidential, 0.3f },
            { VehicleType.Mustang_fastback, 0.45f },
            { VehicleType.Leisure_Libero, 0.25f },
            { VehicleType.LA_Ferrari, 0.2f },
            { VehicleType.Ariel_Nomad, 0.45f },
            { VehicleType.Chrysler_Prowler, 0.3f },
            { VehicleType.Sports_monster, 0.3f },
            { VehicleType.Honda_CRV, 0.3f },
        };

        /// <summary>
        /// Removes the handlers added in Start. The null checks cover managers already destroyed
        /// during teardown.
        /// </summary>
        void OnDestroy()
        {
            if (ParkingGame.Gameplay.GameManager.Instance != null)
            {
                GameManager.Instance.GameRestart -= HangleLevelRestart;
                GameManager.Instance.GameStarted -= GameManager_Instance_GameStarted;
            }
            if(VehicleHealthDataManager.Instance != null)
            {
                VehicleHealthDataManager.Instance.VehicleHealthUpdated -= Instance_VehicleHealthUpdated;
            }
        }

        // Use this for initialization
        void Start() {

            // vehicleType must be set first, because every data manager call below is keyed by it.
            vehicleType = Settings.GameSettings.Instance.loadedLevelSettings.VehicleType;

            crashHandlingPuzzleParking = FindObjectOfType<CrashHandlingPuzzleParking>();

            // The controller is fetched before health is first assigned so that the setter can
            // already apply the throttle limits.
            carController = GetComponent<CarController>();


            lifeBar_max = VehicleHealthManager.Instance.lifeBar_max;
            lifeBar_min = VehicleHealthManager.Instance.lifeBar_min;



            GameManager.Instance.GameRestart += HangleLevelRestart;

            VehicleHealthDataManager.Instance.VehicleHealthUpdated += Instance_VehicleHealthUpdated;

            defaultHealth = VehicleHealthDataManager.Instance.GetVehicleDefaultHealth(vehicleType);
            // Loads the saved health kept between 10% and 100% of the default. With default 100, a
            // saved 3 becomes 10. SetVehicleHealth then stores the clamped value back.
            health = Mathf.Clamp(VehicleHealthDataManager.Instance.GetVehicleCurrentHealth(vehicleType), Mathf.RoundToInt(defaultHealth * 0.1f), (int)defaultHealth);

            rate = health / defaultHealth;
            SetVehicleHealth(health);

            LoadHealthBar();

            vehicle = GetComponent<Vehicle>();



            lvl1 = smoke_lvl_1.main;
            lvl2 = smoke_lvl_2.main;
            lvl3 = smoke_lvl_3.main;
            // Only the third smoke level is switched to local simulation space, so it moves with
            // the vehicle.
            lvl3.simulationSpace = ParticleSystemSimulationSpace.Local;


            SetLifeBarAniation();
            // Started by name, so it can also be stopped by name.
            StartCoroutine("CheckCrash");
            GameManager.Instance.GameStarted += GameManager_Instance_GameStarted;

            // The empty body means the call matters only through its out write into
            // maxThrottleDamageCar.
            if (damegeCarMaxThrottle.TryGetValue(vehicleType, out maxThrottleDamageCar))
            {
            }
        }

        private void GameManager_Instance_GameStarted()
        {
            SetLifeBarAniation();
        }

        public void SetVehicleHealth(int val)
        {
            if (VehicleHealthDataManager.Instance != null)
            {
                VehicleHealthDataManager.Instance.SetVehicleCurrentHealth(vehicleType, val);
            }
        }

        /// <summary>
        /// Health changed elsewhere, for example by a repair, arrives here. Passing true only sets
        /// a new target width, so Update moves the bar there gradually.
        /// </summary>
        void Instance_VehicleHealthUpdated(VehicleType updatedType, int updatedHealth)
        {
            if (updatedType == vehicleType)
            {
                health = updatedHealth;
                UpdateLifeBar(true);
            }
        }

        public void LoadHealthBar()
        {

            // With Baby difficulty or damage turned off, no bar is bound, and Update then returns
            // early on every frame.
            if (VehicleHealthDataManager.Instance.isDemageDisabled || Settings.GameSettings.Instance.loadedLevelSettings.GameDifficulty == GameDifficulty.Baby)
            {
                return;
            }

            defaultHealth = VehicleHealthDataManager.Instance.GetVehicleDefaultHealth(vehicleType);

            // Exactly one of the two bars is visible: the silver one while the health booster is
            // available, otherwise the normal one. The chosen bar and its animation are what the
            // rest of the class drives.
            VehicleHealthManager.Instance.lifeBar_silver.gameObject.SetActive(VehicleHealthDataManager.Instance.isHealthBoosterAvalible);
            VehicleHealthManager.Instance.lifeBar_normal.gameObject.SetActive(!VehicleHealthDataManager.Instance.isHealthBoosterAvalible);

            if (VehicleHealthDataManager.Instance.isHealthBoosterAvalible)
            {
                lifeBar = VehicleHealthManager.Instance.lifeBar_silver;
                lifeBarAnim = VehicleHealthManager.Instance.bar_silver;
            }
            else
            {
                lifeBar = VehicleHealthManager.Instance.lifeBar_normal;
                lifeBarAnim = VehicleHealthManager.Instance.bar_normal;
            }

            UpdateLifeBar(false);
        }

        /// <summary>
        /// The target width is lifeBar_max scaled by rate, but never below lifeBar_min. With max
        /// 200, min 20 and rate 0.05, the raw width is 10 and it is raised to 20. When anim is
        /// false, the width is applied at once.
        /// </summary>
        void UpdateLifeBar(bool anim = false)
        {
            rate = health / defaultHealth;

            desireBarWidth = Mathf.RoundToInt(Mathf.Clamp(lifeBar_max * rate, lifeBar_min, lifeBar_max));

            if (!anim)
            {
                SetBarWidth(desireBarWidth);
            }

        }

        void HangleLevelRestart()
        {
            UpdateLifeBar(false);
        }

        /// <summary>
        /// Ignored on Baby difficulty and when damage is disabled. On Kids difficulty the force is
        /// halved, so 30 becomes 15 points.
        /// </summary>
        public void ApplyDamage(float force)
        {
            if (Settings.GameSettings.Instance.loadedLevelSettings.GameDifficulty == GameDifficulty.Baby || VehicleHealthDataManager.Instance.isDemageDisabled)
            {
                return;
            }

            if (Settings.GameSettings.Instance.loadedLevelSettings.GameDifficulty == GameDifficulty.Kids)
            {
                force *= 0.5f;
            }

            // Damage is subtracted and saved only while health is positive. A local value below
            // zero is then raised to 0.
            if (health > 0)
            {
                health -= Mathf.RoundToInt(force);
                SetVehicleHealth(health);
            }

            if (health < 0)
            {
                health = 0;
            }

            UpdateLifeBar(false);

        }

        /// <summary>
        /// Runs for the whole life of the component and checks the car every 0.5 seconds while the
        /// game is in the Playing state.
        /// </summary>
        IEnumerator CheckCrash()
        {

            // A value of -1 means the timer is not running. Each timer starts on the first sample
            // where its condition holds and stops when the condition ends.
            float time_sinceThrottleCheckStarted = -1f;
            float time_stopedMoving = -1f;
            float time_rotated = -1f;

            Vector3 lastPosition = Vector3.zero;

            while (true)
            {
                if (GameManager.Instance.GameState == GameState.Playing)
                {

                    float throttle = PlayerInput.Instance.Throttle;

                    float distance;


                    if (throttle > 0.1f)
                    {
                        if (time_sinceThrottleCheckStarted < 0)
                        {
                            time_sinceThrottleCheckStarted = Time.timeSinceLevelLoad;
                        }

                        time_ofThrottlePressed = Time.timeSinceLevelLoad - time_sinceThrottleCheckStarted;

                        // Distance is measured against the previous half-second sample. Less than
                        // 0.1 units counts as standing still.
                        distance = Vector3.Distance(transform.position, lastPosition);

                        if (time_stopedMoving < 0)
                        {
                            time_stopedMoving = Time.timeSinceLevelLoad;
                        }

                        if (distance < 0.1f)
                        {
                            time_withoutMoving = Time.timeSinceLevelLoad - time_stopedMoving;
                        }
                        else
                        {
                            time_withoutMoving = 0;
                            time_stopedMoving = -1f;
                        }

                        lastPosition = transform.position;

                    }
                    else
                    {
                        time_sinceThrottleCheckStarted = -1f;
                        distance = 99999f;
                        time_stopedMoving = -1f;
                        time_withoutMoving = 0;
                        time_ofThrottlePressed = 0;
                    }


                    // localEulerAngles lies between 0 and 360, so values between 70 and 290 on z
                    // or x mean a roll or pitch of more than 70° either way.
                    if ((Mathf.Abs(transform.localEulerAngles.z) > 70 && Mathf.Abs(transform.localEulerAngles.z) < 290)
                        || (Mathf.Abs(transform.localEulerAngles.x) > 70 && Mathf.Abs(transform.localEulerAngles.x) < 290))
                    {
                        if (time_rotated < 0)
                        {
                            time_rotated = Time.timeSinceLevelLoad;
                        }

                        time_withWrongRotatation = Time.timeSinceLevelLoad - time_rotated;
                    }
                    else
                    {
                        time_withWrongRotatation = 0;
                        time_rotated = -1;
                    }


                    // The stuck check takes priority over the tilt check. The rewind receives the
                    // longer of the two stuck timers.
                    if (time_withoutMoving > 3f && time_ofThrottlePressed > 3)
                    { //TRY TO MOVE FOR 3 SECONDS, BUT CAR IS NOT MOVING
                        CrashWithRewind(time_withoutMoving > time_ofThrottlePressed ? time_withoutMoving : time_ofThrottlePressed);
                    }
                    else if (time_withWrongRotatation > 3f)
                    { //IF CAR IS ROTATED FOR 3 SECONDS
                        CrashWithRewind(time_withWrongRotatation);
                    }



                }

                yield return new WaitForSeconds(0.5f);
            }
        }

        void CrashWithRewind(float time)
        {
            // The crash handler receives how long the car was stuck or tilted.
            crashHandlingPuzzleParking.CrashWithRewind(time);


            // When damage is enabled, health drops to zero, the bar jumps straight to its minimum,
            // and the class's timers are cleared.
            if (!VehicleHealthDataManager.Instance.isDemageDisabled)
            {
                health = 0;
                UpdateLifeBar(false);

                time_withoutMoving = 0;
                time_ofThrottlePressed = 0;
                time_withWrongRotatation = -1;
            }
        }

        // Update is called once per frame
        void Update() {

            if (lifeBar == null)
            {
                return;
            }

            // The bar animates toward its target only while GameStateRecorder is recording. For
            // example, width 100, target 50 and a 0.02 s frame give a Lerp factor of 0.06, so the
            // width becomes 97.
            if (desireBarWidth != Mathf.RoundToInt(lifeBar.width))
            {
                if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Recording)
                {
                    // A step that rounds back to the current width moves one unit instead, so the
                    // bar always reaches its target.
                    int width = Mathf.RoundToInt(Mathf.Lerp(lifeBar.width, desireBarWidth, Time.deltaTime * 3f));
                    SetBarWidth(width != Mathf.RoundToInt(lifeBar.width) ? width : width + (int)Mathf.Sign(desireBarWidth - width));
                }
            }


            // Faster driving gives longer-lived smoke, from 0.8 up to 6 seconds. A velocity of 12
            // gives 3.
            particleslifeTime = Mathf.Clamp(vehicle.Velocity / 4, 0.8f, 6);
            lvl1.startLifetime = particleslifeTime;
            lvl2.startLifetime = particleslifeTime;



        }

        /// <summary>
        /// The bar animation plays while rate is below the 0.3 threshold and is rewound otherwise.
        /// </summary>
        void SetLifeBarAniation()
        {
            if (lifeBarAnim != null)
            {
                if (rate < decreaseThrottleBelow)
                {
                    lifeBarAnim.Play();
                }
                else
                {
                    lifeBarAnim.Rewind();
                }
            }
        }

        void SetBarWidth(int width)
        {

            if (lifeBar != null)
            {

                // Runs only when the width actually changes, then refreshes the animation and the
                // smoke.
                if (currWidth != width)
                {
                    currWidth = width;
                    lifeBar.width = width;
                    SetLifeBarAniation();

                    // There is one more smoke level for each lower health band. For example, rate
                    // 0.2 plays levels 1 and 2, and rate 0.5 or more stops all three.
                    if (rate < 0.15f)
                    {
                        smoke_lvl_1.Play();
                        smoke_lvl_2.Play();
                        smoke_lvl_3.Play();
                    }
                    else if (rate < 0.3f)
                    {
                        smoke_lvl_1.Play();
                        smoke_lvl_2.Play();
                        smoke_lvl_3.Stop();
                    }
                    else if (rate < 0.5f)
                    {
                        smoke_lvl_1.Play();
                        smoke_lvl_2.Stop();
                        smoke_lvl_3.Stop();
                    }
                    else
                    {
                        smoke_lvl_1.Stop();
                        smoke_lvl_2.Stop();
                        smoke_lvl_3.Stop();
                    }

                }

            }
        }

    }
}
