using UnityEngine;
using ParkingGame.Levels;

namespace ParkingGame.Gameplay
{
	/// <summary>
	/// Runs the level: on its first Update it finds the vehicle, reports the level and vehicle
	/// loaded and starts the game; it keeps the elapsed game time and pauses or restarts the level.
	/// </summary>
	public class GameManager : MonoBehaviour
	{
		private static GameManager instance;
		public static GameManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<GameManager>();
				}
				return instance;
			}
		}

		public event System.Action LevelLoaded;
		public event System.Action VehicleLoaded;
		public event System.Action GameStarted;
		public event System.Action EndGameAnimationStarted;
		public event System.Action GameRestart;

		public LayerMask vehicleLights_LOW;
		public LayerMask vehicleLights_HIGH;
		public LayerMask trafficCarLights_LOW;
		public LayerMask trafficCarLights_High;

		public float globalMaxForwardThrottle = 1f;
		public float globalMaxReverseThrottle = 1f;

		/// <summary>
		/// The trailers the vehicle pulls, the last one at the end; null when it pulls none.
		/// </summary>
		public Transform[] Trailers;

		public Vehicle Vehicle { get; private set; }
		public bool IsLevelLoaded { get; private set; }
		public bool IsGameStarted { get; private set; }
		public GameState GameState { get; private set; }
		public float ElapsedTime { get; set; }

		public LevelSettings CurrentLevelSettings
		{
			get
			{
				return Settings.GameSettings.Instance != null ? Settings.GameSettings.Instance.loadedLevelSettings : null;
			}
		}

		private bool levelEnded;
		private Vector3 vehicleStartPosition;
		private Quaternion vehicleStartRotation;

		void Update()
		{
			if (!IsLevelLoaded)
			{
				LoadLevel();
				StartGame();
			}

			if (GameState == GameState.Playing && GameStateRecorder.Instance != null
				&& GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Recording)
			{
				ElapsedTime += Time.deltaTime;
			}
		}

		private void LoadLevel()
		{
			Vehicle = FindObjectOfType<Vehicle>();
			if (Vehicle != null)
			{
				vehicleStartPosition = Vehicle.transform.position;
				vehicleStartRotation = Vehicle.transform.rotation;
			}

			IsLevelLoaded = true;
			if (LevelLoaded != null)
			{
				LevelLoaded();
			}
			if (VehicleLoaded != null)
			{
				VehicleLoaded();
			}
		}

		private void StartGame()
		{
			GameState = GameState.Playing;
			if (GameStarted != null)
			{
				GameStarted();
			}
			// Set after the event: the recorder's first Recording, raised from GameStarted, comes
			// before the start, so checkpoints do not reset then.
			IsGameStarted = true;
		}

		public void PauseLevel(bool pause)
		{
			Time.timeScale = pause ? 0f : 1f;
		}

		public void CallCrashHandling(CrashContext context)
		{
			GameState = GameState.CheckingContinue;
			CrashHandling.Instance.TryOpenCrashMenus();
		}

		public void UnpauseBulletTime()
		{
			Time.timeScale = 1f;
			GameState = GameState.Playing;
		}

		/// <summary>
		/// Ends the level: only the first call raises EndGameAnimationStarted and opens the end-game
		/// menu, as every CustomCheckpoint calls it when the last waypoint is visited.
		/// </summary>
		public void PlayEndGameAnimation()
		{
			if (levelEnded)
			{
				return;
			}
			levelEnded = true;
			if (EndGameAnimationStarted != null)
			{
				EndGameAnimationStarted();
			}
			if (MenuManager.Instance != null)
			{
				MenuManager.Instance.OpenMenu("EndGameMenu", false);
			}
		}

		public void Restart()
		{
			if (Vehicle != null)
			{
				Vehicle.transform.position = vehicleStartPosition;
				Vehicle.transform.rotation = vehicleStartRotation;
				Vehicle.Rigidbody.velocity = Vector3.zero;
				Vehicle.Rigidbody.angularVelocity = Vector3.zero;
			}

			ElapsedTime = 0f;
			levelEnded = false;
			if (GameRestart != null)
			{
				GameRestart();
			}
		}
	}
}
