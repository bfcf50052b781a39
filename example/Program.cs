// The start: does the host's part, as Unity would with a level scene. It builds the objects the
// scene holds, then runs the player loop until the level ends or 30 s of play have passed.
using System;
using System.Globalization;
using UnityEngine;
using CustomAddons;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Waypoints;
using Settings;
using VehicleHealth;

/// <summary>
/// Builds the scene's objects in the order their components look each other up: managers first,
/// then the car, its camera rig and the checkpoint, and only then the player loop.
/// </summary>
static class Program
{
	static void Main()
	{
		new GameObject("ApplicationInitialization").AddComponent<ApplicationInitialization>();
		GameSettings settings = new GameObject("GameSettings").AddComponent<GameSettings>();
		settings.loadedLevelSettings = new LevelSettings
		{
			SceneryName = "CityDay",
			VehicleType = VehicleType.Toyota_Camry,
			GameDifficulty = GameDifficulty.Normal,
			LevelName = "level01",
		};
		// On its first Update the GameManager finds the Vehicle and starts the game, so the car
		// only has to exist by then, not before this line.
		GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("GameStateRecorder").AddComponent<GameStateRecorder>();
		new GameObject("PlayerInput").AddComponent<PlayerInput>();
		new GameObject("CameraSettingsManager").AddComponent<CameraSettingsManager>();

		VehicleHealthManager bars = new GameObject("VehicleHealthManager").AddComponent<VehicleHealthManager>();
		bars.lifeBar_max = 300f;
		bars.lifeBar_min = 30f;
		bars.lifeBar_normal = new GameObject("LifeBar").AddComponent<exSpriteBorder>();
		bars.bar_normal = bars.lifeBar_normal.gameObject.AddComponent<Animations.ExBorderAnimation>();
		bars.lifeBar_silver = new GameObject("LifeBarSilver").AddComponent<exSpriteBorder>();
		bars.bar_silver = bars.lifeBar_silver.gameObject.AddComponent<Animations.ExBorderAnimation>();

		// The player's car, parked in the checkpoint's finish zone.
		GameObject car = new GameObject("Car");
		// The car stays inactive while its components are added, because Unity runs Awake on an
		// inactive object's components only once it is activated; so Vehicle and VehicleHealth
		// wake with all three smoke systems already in place.
		car.SetActive(false);
		// The checkpoint's default 3 by 6 zone has half sizes 1.5 and 3, and this offset from the
		// checkpoint is (0.2, 0, -0.3). Both the car and the checkpoint face the same way, so the
		// parking precision is about 1 - 0.36/3.35 ≈ 0.89, which is above the required 0.7.
		car.transform.position = new Vector3(10.2f, 0f, 24.7f);
		car.AddComponent<Vehicle>();
		VehicleHealth.VehicleHealth health = car.AddComponent<VehicleHealth.VehicleHealth>();
		// Levels 1 to 3 each get a child object with a particle system, passed under the names
		// smoke_lvl_1 to smoke_lvl_3.
		for (int level = 1; level <= 3; level++)
		{
			GameObject smoke = new GameObject("Smoke" + level);
			smoke.transform.SetParent(car.transform);
			SceneData.Set(health, "smoke_lvl_" + level, smoke.AddComponent<ParticleSystem>());
		}
		car.SetActive(true);

		GameObject rig = new GameObject("CarCameras");
		// This uses the same inactive-then-activate pattern, so the target is assigned before
		// CarCameras wakes.
		rig.SetActive(false);
		new GameObject("Camera").AddComponent<Camera>().transform.SetParent(rig.transform);
		rig.AddComponent<CarCameras>().target = car.transform;
		rig.SetActive(true);

		// The manager collects and sorts the waypoints in its Start, not here, so it also finds
		// the checkpoint created below.
		new GameObject("WaypointManager").AddComponent<WaypointManager>();
		GameObject spot = new GameObject("Checkpoint");
		spot.SetActive(false);
		spot.transform.position = new Vector3(10f, 0f, 25f);
		CustomCheckpoint checkpoint = spot.AddComponent<CustomCheckpoint>();
		SceneData.Set(checkpoint, "customCheckpointAnimation", spot.AddComponent<CustomCheckpointAnimation>());
		GameObject cameraPoint = new GameObject("CheckpointCamera");
		cameraPoint.transform.SetParent(spot.transform);
		// These values place the checkpoint view 4 right, 8 up and 10 behind the spot, pitched
		// down 35 degrees and turned 30.
		cameraPoint.transform.localEulerAngles = new Vector3(35f, 30f, 0f);
		cameraPoint.transform.localPosition = new Vector3(4f, 8f, -10f);
		SceneData.Set(checkpoint, "cameraTrans", cameraPoint.transform);
		spot.SetActive(true);

		bool ended = false;
		// PlayEndGameAnimation raises this event at most once, when the last waypoint is visited.
		game.EndGameAnimationStarted += () => ended = true;
		int second = 1;
		while (!ended && game.ElapsedTime < 30f)
		{
			Engine.Step();
			// ElapsedTime grows only while the game is playing and recording, so this prints per
			// game second. After a step that jumps several seconds, it prints once per step until
			// second catches up.
			if (game.ElapsedTime >= second)
			{
				Print(game, health);
				second++;
			}
		}

		Console.WriteLine(ended ? "checkpoint completed: the level has ended" : "30 s of play passed");
	}

	static void Print(GameManager game, VehicleHealth.VehicleHealth health)
	{
		Vector3 position = game.Vehicle.transform.position;
		// InvariantCulture keeps a decimal point in every locale. The format {0,5:0.0} pads the
		// time to five characters, so 3.04 prints as "  3.0".
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
			"time {0,5:0.0} s   position ({1:0.00}, {2:0.00}, {3:0.00})   health {4}   active waypoint {5}",
			game.ElapsedTime, position.x, position.y, position.z, health.health, WaypointManager.Instance.ActiveWaypointIndex));
	}
}
