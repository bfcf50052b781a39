using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Gameplay
{
	/// <summary>
	/// Records the vehicle's pose and velocity against the elapsed game time so that a crash can be
	/// rewound; after a rewind the game waits in bullet time until the player gives throttle.
	/// </summary>
	public class GameStateRecorder : MonoBehaviour
	{
		public enum RecorderState
		{
			Recording,
			Rewinding,
			BulletTime,
		}

		public enum StopRewindMethod
		{
			BulletTime,
		}

		private struct Sample
		{
			public float time;
			public Vector3 position;
			public Quaternion rotation;
			public Vector3 velocity;
			public Vector3 angularVelocity;
		}

		private static GameStateRecorder instance;
		public static GameStateRecorder Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<GameStateRecorder>();
				}
				return instance;
			}
		}

		public event System.Action<RecorderState> StateChanged;

		public RecorderState State { get; private set; }

		private readonly List<Sample> samples = new List<Sample>();

		public float recordingStartTime
		{
			get
			{
				return samples.Count > 0 ? samples[0].time : 0f;
			}
		}

		public float recordingEndTime
		{
			get
			{
				return samples.Count > 0 ? samples[samples.Count - 1].time : 0f;
			}
		}

		void Start()
		{
			GameManager.Instance.GameStarted += StartRecording;
		}

		void OnDestroy()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.GameStarted -= StartRecording;
			}
		}

		void LateUpdate()
		{
			GameManager game = GameManager.Instance;
			if (State == RecorderState.Recording)
			{
				// One sample per step of game time, so a paused game records nothing new.
				if (game.Vehicle != null && (samples.Count == 0 || game.ElapsedTime > recordingEndTime))
				{
					Sample sample = new Sample();
					sample.time = game.ElapsedTime;
					sample.position = game.Vehicle.transform.position;
					sample.rotation = game.Vehicle.transform.rotation;
					sample.velocity = game.Vehicle.Rigidbody.velocity;
					sample.angularVelocity = game.Vehicle.Rigidbody.angularVelocity;
					samples.Add(sample);
				}
			}
			else if (State == RecorderState.BulletTime && PlayerInput.Instance.Throttle > 0f)
			{
				game.UnpauseBulletTime();
				StartRecording();
			}
		}

		public void StartRecording()
		{
			SetState(RecorderState.Recording);
		}

		public void StartRewind()
		{
			GameManager.Instance.PauseLevel(true);
			SetState(RecorderState.Rewinding);
		}

		/// <summary>
		/// Puts the vehicle where it was at time t, kept within the recording, and sets the game
		/// time to it.
		/// </summary>
		public void SetTime(float t)
		{
			if (samples.Count == 0)
			{
				return;
			}

			t = Mathf.Clamp(t, recordingStartTime, recordingEndTime);
			Sample sample = samples[0];
			foreach (Sample s in samples)
			{
				if (s.time <= t)
				{
					sample = s;
				}
			}

			GameManager game = GameManager.Instance;
			game.Vehicle.transform.position = sample.position;
			game.Vehicle.transform.rotation = sample.rotation;
			game.Vehicle.Rigidbody.velocity = sample.velocity;
			game.Vehicle.Rigidbody.angularVelocity = sample.angularVelocity;
			game.ElapsedTime = t;
		}

		public void StopRewind(StopRewindMethod method)
		{
			float time = GameManager.Instance.ElapsedTime;
			samples.RemoveAll(s => s.time > time);
			SetState(RecorderState.BulletTime);
		}

		private void SetState(RecorderState state)
		{
			State = state;
			if (StateChanged != null)
			{
				StateChanged(state);
			}
		}
	}
}
